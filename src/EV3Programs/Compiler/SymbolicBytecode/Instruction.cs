namespace EV3Programs.Compiler.SymbolicBytecode
{
	/// <summary>
	/// <see cref="Instruction"/>s are collected in a <see cref="Subroutine"/>. When the VM is running, a
	/// a <see cref="Subroutine"/> is run instruction-by-instruction, depending on whether or not it
	/// is allowed to do so given the timing constraints (looking ahead for the next blocking command or
	/// until pausing is explicitly requested).
	/// </summary>
	public abstract class Instruction
	{
		/// <summary>
		/// Subclasses carry their own operands; the base holds no state.
		/// </summary>
		protected Instruction()
		{
		}
	}
}
