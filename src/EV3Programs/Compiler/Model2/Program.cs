/*
 * Holds a program as a list of start sequences; ToString joins their texts with semicolons inside
 * program{...}.
 */
using System.Collections.Generic;
using EV3Programs.Compiler.Subroutines;

using EV3Programs.Common;
using EV3Programs.Compiler.Model1;

namespace EV3Programs.Compiler.Model2 {
	public class Program {
		public readonly List<StartSequence> startSeqs;
		public Program(List<StartSequence> startSeqs) {
			this.startSeqs = startSeqs;
		}

		public override string ToString ()
		{
			return "program{" + CompilerUtils.Join(";", startSeqs) + "}";
		}
	}
}
