/*
 * Final program model: one entry sequence, the global variable declarations and a variable kept
 * for single start mode. GlobalScope hands out the declarations and records each one in decls.
 */
using System.Collections.Generic;
using EV3Programs.Compiler.Constants;
using EV3Programs.Compiler.Subroutines;

using EV3Programs.Representation;
using EV3Programs.Common;

namespace EV3Programs.Compiler.Model3 {
	public class Program {
		public readonly Sequence entrySeq;
		public readonly GlobalScope globalScope;
		public readonly VariableDecl singleStartModeVar;
		public Program(Sequence entrySeq, GlobalScope globalScope, VariableDecl singleStartModeVar) {
			this.entrySeq = entrySeq;
			this.globalScope = globalScope;
			this.singleStartModeVar = singleStartModeVar;
		}

		public override string ToString ()
		{
			return "program{" + entrySeq + "}";
		}
	}
	
	public class GlobalScope {
		public readonly List<VariableDecl> decls = new List<VariableDecl>();
		public GlobalScope() {}

		/// <summary>
		/// Each call appends a new VariableDecl, built with a null first argument, to decls. Names
		/// are not compared, so two calls with the same name give two declarations.
		/// </summary>
		public VariableDecl Allocate(DataType type, string name) {
			VariableDecl var = new VariableDecl(null, type, name);
			decls.Add(var);
			return var;
		}
	}
}
