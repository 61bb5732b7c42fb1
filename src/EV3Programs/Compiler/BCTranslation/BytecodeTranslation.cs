/*
 * Turns a Model3 program into a symbolic bytecode program. Globals are allocated on one shared
 * ProgramBuilder, the entry sequence becomes a thread object, and the builder then returns the
 * program along with asset, trace and single-start information. Each helper makes a new
 * ThreadBuilder on that same ProgramBuilder, so threads, block objects and subroutine bodies are
 * built separately against the one program.
 */
using System.Collections.Generic;
using EV3Programs.Common;
using EV3Programs.Compiler.Constants;
using EV3Programs.Compiler.Model3;
using EV3Programs.Compiler.Subroutines;
using EV3Programs.Compiler.SymbolicBytecode;

namespace EV3Programs.Compiler.BCTranslation {
	public class BytecodeTranslation {
		public static SymbolicBytecode.Program Translate(Model3.Program program, 
		                                out Dictionary<Asset,Void> usedAssets,
		                                out ProgramTraceInfoBuilder traceInfoBuilder,
		                                out SingleStartInfoBuilder singleStartInfoBuilder) 
		{
			ProgramBuilder prgBuilder = new ProgramBuilder();

			// Globals are allocated on the builder before the entry sequence is visited.
			prgBuilder.AllocateGlobals(program.globalScope);
			ThreadObject entryThread = DoThread(program.entrySeq, prgBuilder);

			usedAssets = prgBuilder.usedAssets;
			SymbolicBytecode.Program p = prgBuilder.Build(entryThread);
			traceInfoBuilder = prgBuilder.GetTraceInfoBuilder();

			singleStartInfoBuilder = prgBuilder.GetSingleStartInfoBuilder(program.singleStartModeVar);


			return p;
		}

		internal static ThreadObject DoThread(Model3.Sequence seq, ProgramBuilder prgBuilder) 
		{
			ThreadBuilder thrBuilder = new ThreadBuilder(prgBuilder);
			TranslationVisitor visitor = new TranslationVisitor(prgBuilder, thrBuilder);
			visitor.DoSequence(seq);
			ThreadObject thread = thrBuilder.BuildAsThreadObject();
			// Registering the thread with the program builder is the only step here that adds it
			// to the program's thread objects.
			prgBuilder.AddThreadObject(thread);
			return thread;
		}

		internal static BlockObject CreateBlockObject(ProgramBuilder prgBuilder, int triggerCount) 
		{
			ThreadBuilder thrBuilder = new ThreadBuilder(prgBuilder);
			// No instructions are emitted through this ThreadBuilder here, so the block object
			// carries only its trigger count when it is registered.
			BlockObject b = thrBuilder.BuildAsBlockObject(triggerCount);
			prgBuilder.AddBlockObject(b);
			return b;
		}

		internal static SubroutineDefinitionObject TranslateSubroutine(Model3.InstantiatedSubroutine subroutine, ProgramBuilder prgBuilder) 
		{
			ThreadBuilder thrBuilder = new ThreadBuilder(prgBuilder);
			TranslationVisitor visitor = new TranslationVisitor(prgBuilder, thrBuilder);
			visitor.DoStep(subroutine.implementation);

			// Unlike DoThread, this does not add the result to prgBuilder; the caller is left to
			// place the subroutine object.
			return thrBuilder.BuildAsSubroutineObject(subroutine.template);
		}
	}
}
