/*
 * Pairs an Opcode with the parameter array it was given, which is kept as passed and not copied,
 * and exposes it by count and zero-based index. The text form is opcode(p1, p2), and an index
 * outside the array throws.
 */
using EV3Programs.Compiler.Constants;
using EV3Programs.Common;

namespace EV3Programs.Compiler.SymbolicBytecode
{
	public class NormalInstruction : Instruction
	{
		public readonly Opcode opcode;
		private readonly Param[] parameters;

		public NormalInstruction(Opcode opcode, params Param[] parameters){
			this.opcode = opcode;
			this.parameters = parameters;
		}

		public int ParamCount()
		{
			return parameters.Length;
		}

		public Param Parameter(int nr){
			return parameters [nr];
		}

		public override string ToString()
		{
			return opcode + "(" + CompilerUtils.Join (", ", parameters) + ")";
		}
	}
}
