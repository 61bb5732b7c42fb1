/*
 * Turns a program given as JSON text or as a byte bundle into assembled bytecode. Both routes
 * first build a Model1 program and a warning list, then share CompileModel, which runs a fixed
 * chain of stages: sequence analysis to Model2, step expansion to Model3, in-place optimization,
 * bytecode translation, and assembly into a byte array. Each stage needs the previous stage's
 * output and prints its result to the console. Bytecode translation also returns the used assets
 * and two builders, which are turned into trace and single-start info once assembly has finished.
 * AssembleDirectCommand skips the model stages and assembles a given instruction list directly.
 */
using System;
using System.Collections.Generic;
using EV3Programs.Parser;
using EV3Programs.Common;
using EV3Programs.Compiler.Constants;
using EV3Programs.Compiler.Model1;
using EV3Programs.Compiler.Model2;
using EV3Programs.Compiler.Model3;
using EV3Programs.Compiler.Optimization;
using EV3Programs.Compiler.Translation;
using EV3Programs.Compiler.Emitter;
using EV3Programs.Compiler.SymbolicBytecode;
using EV3Programs.Compiler.BCTranslation;
using EV3Programs.Representation;
using Void = EV3Programs.Common.Void;

namespace EV3Programs.Compiler
{
    public class CompilerAPI
    {
        public static CompilationResult CompileJson(string json, IResourceRenamer resourceRenamer)
        {
            List<CompilerWarning> warnings;
            // The static parser fills the warning list through the out parameter, and that list is
            // passed on unchanged into the result.
            Model1.Program prg1 = ModelProgramBuilder.Parse(json, resourceRenamer, out warnings);
            return CompileModel(prg1, warnings);
        }

        public static CompilationResult CompileEV3A(byte[] ev3aData, IResourceRenamer resourceRenamer)
        {
            List<CompilerWarning> warnings;
            // The bundle route uses the private Parse helper below instead of the static JSON
            // parser, but it also returns a Model1 program and a warning list.
            Model1.Program prg1 = Parse(ev3aData, resourceRenamer, out warnings);
            return CompileModel(prg1, warnings);
        }

        /// <summary>
        /// The bundle parser drives a ModelBundleBuilder that wraps the program builder. The
        /// warnings are not returned by the parse call itself and are instead read from the program
        /// builder afterwards.
        /// </summary>
        private static Model1.Program Parse(byte[] ev3aData, IResourceRenamer resourceRenamer, out List<CompilerWarning> warnings)
        {
            var programBuilder = new ModelProgramBuilder(resourceRenamer);
            var builder = new ModelBundleBuilder(programBuilder);
            var result = EV3ABundleParser.ParseBundle<Model1.Program>(ev3aData, builder);
            // This is read only after ParseBundle has returned, so it holds whatever the program
            // builder collected during the whole parse.
            warnings = programBuilder.Warnings;
            return result;
        }

        /// <summary>
        /// Each stage consumes the previous stage's output, so the order here cannot change. The
        /// warnings are not looked at by any stage and are only handed on to the result.
        /// </summary>
        private static CompilationResult CompileModel(Model1.Program prg1, List<CompilerWarning> warnings)
        {
            Model2.Program prg2 = SeqAnalysis.Translate(prg1);
            Console.WriteLine("After Sequence analysis: " + prg2);

            Model3.Program prg3 = StepExpansion.Translate(prg2);
            Console.WriteLine("After Step expansion: " + prg3);

            // Optimize returns nothing and changes prg3 in place, so the prg3 printed next and
            // passed to translation is the optimized program.
            Model3Optimizer.Optimize(prg3);
            Console.WriteLine("After Optimization: " + prg3);

            Dictionary<Asset, Void> usedAssets;
            ProgramTraceInfoBuilder traceInfoBuilder;
            SingleStartInfoBuilder singleStartInfoBuilder;
            // Besides the symbolic bytecode, translation reports through out parameters which
            // assets the program uses and two builders for the trace and single-start information.
            var bc = BytecodeTranslation.Translate(prg3, out usedAssets, out traceInfoBuilder, out singleStartInfoBuilder);
            Console.WriteLine("After Bytecode translation:\n" + bc);

            byte[] rbf = Assembler.Translate(bc);
            Console.WriteLine("After assembly:\n" + CompilerUtils.HexDump(rbf));

            // The two builders come out of translation, and only here are they turned into their
            // final info objects, after the bytes have been assembled.
            ProgramTraceInfo traceInfo = traceInfoBuilder.BuildTraceInfo();
            SingleStartInfo singleStartInfo = singleStartInfoBuilder.BuildSingleStartInfo();

            return new CompilationResult(warnings, rbf, usedAssets, traceInfo, singleStartInfo);
        }


        /// <summary>
        /// Forwards to the assembler's direct-command path with the caller's variable scopes. It
        /// returns the bytes and, through out parameters, the sizes of the global and local areas.
        /// </summary>
        public static byte[] AssembleDirectCommand(List<SymbolicBytecode.Instruction> instructions,
                                                   GlobalVariableScope globalVarScope, LocalVariableScope localVarScope,
                                                   out int globalAreaSize, out int localAreaSize)
        {
            return Assembler.TranslateDirectCommand(instructions, globalVarScope, localVarScope,
                                                    out globalAreaSize, out localAreaSize);
        }
    }

    /// <summary>
    /// A struct with readonly fields. Copying it copies only the references, so copies share the
    /// same warning list, byte array and asset dictionary.
    /// </summary>
    public struct CompilationResult
    {
        public readonly List<CompilerWarning> warnings;
        public readonly byte[] rbf;
        /// <summary>
        /// The dictionary's values are of type Void, so only its keys carry information and it
        /// serves as a set of assets.
        /// </summary>
        public readonly Dictionary<Asset, Void> usedAssets;
        public readonly ProgramTraceInfo traceInfo;
        public readonly SingleStartInfo singleStartInfo;
        public CompilationResult(List<CompilerWarning> warnings, byte[] rbf, Dictionary<Asset, Void> usedAssets,
                                 ProgramTraceInfo traceInfo, SingleStartInfo singleStartInfo)
        {
            this.warnings = warnings;
            this.rbf = rbf;
            this.usedAssets = usedAssets;
            this.traceInfo = traceInfo;
            this.singleStartInfo = singleStartInfo;
        }
    }

    /// <summary>
    /// Holds the trace-variable list exactly as it is handed in; the constructor does not copy it.
    /// </summary>
    public class ProgramTraceInfo
    {
        public readonly List<TraceVarInfo> TraceVarInfos;

        public ProgramTraceInfo(List<TraceVarInfo> traceVarInfos)
        {
            TraceVarInfos = traceVarInfos;
        }
    }

    public struct TraceVarInfo
    {
        public readonly int TraceVarOffset;
        /// <summary>
        /// Names the interpretation object for this trace variable; several entries may share one
        /// instance because only the reference is stored.
        /// </summary>
        public readonly TraceVarInterpretation Interpretation;

        public TraceVarInfo(int traceVarOffset, TraceVarInterpretation interpretation)
        {
            TraceVarOffset = traceVarOffset;
            Interpretation = interpretation;
        }
    }

    public class TraceVarInterpretation
    {
        /// <summary>
        /// The constructor stores this array reference as given, so later changes to the array show
        /// through this field.
        /// </summary>
        public readonly string[] StepIDByStepValue;
        public readonly int StepIDBits;

        public TraceVarInterpretation(string[] stepIDByStepValue, int stepIDBits)
        {
            StepIDByStepValue = stepIDByStepValue;
            StepIDBits = stepIDBits;
        }
    }

    public class SingleStartInfo
    {
        public readonly int SingleStartModeFlagOffset;
        /// <summary>
        /// Keyed by start block ID string with an int value. The dictionary is kept by reference,
        /// not copied.
        /// </summary>
        public readonly Dictionary<string,int> ThreadIDsByStartBlockID;

        public SingleStartInfo(int modeFlagOffset, Dictionary<string,int> threadIDsByStartBlockID)
        {
            SingleStartModeFlagOffset = modeFlagOffset;
            ThreadIDsByStartBlockID = threadIDsByStartBlockID;
        }
    }
}
