using System.Collections.Generic;
using EV3Programs.Compiler.SymbolicBytecode;
using EV3Programs.Common;


namespace EV3Programs.Compiler.SymbolicBytecode{
	/// <summary>
	/// Used to compose several <see cref="Instruction"/>s to one. This is used to compose
	/// several instructions to one, e.g., within the body of a struct.
	/// </summary>
	public class CompositeInstruction: Instruction{

		public readonly List<Instruction> instructions;

		/// <summary>
		/// The list is stored, not copied, so later changes by the caller show up in this
		/// instruction.
		/// </summary>
		public CompositeInstruction(List<Instruction> instructions){this.instructions = instructions;}

		public override string ToString(){
			return "Composite {\n\t\t" + CompilerUtils.Join ("\n\t\t", instructions) + "\n" + "\t}";
		}
	}
}
