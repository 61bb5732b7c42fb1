namespace EV3Programs.Compiler.SymbolicBytecode
{
	/// <summary>
	/// Used to label a specific position in a subroutine (jump marker). Unlike other instructions,
	/// a <see cref="LabelInstruction"/> is never run by the interpreter. It just marks the spot
	/// that other instructions jump to.
	/// </summary>
	public class LabelInstruction : Instruction
	{
		/// <summary>
		/// Several instructions may refer to this label as a jump target; it owns no position of
		/// its own.
		/// </summary>
		public readonly Label label;

		public LabelInstruction (Label label)
		{
			this.label = label;
		}

		public override string ToString (){
			return "@" + label;
		}
	}
}
