/*
 * Inverts model diffs and moves programs between source text, bundle bytes and other bundle
 * formats. ModelDiffReverser builds a fresh diff from an existing one, keeping every key but
 * swapping the before and after values in each change it copies. PersistenceUtil pairs a parser or
 * importer with a builder, and the builder decides what comes out: a scope, a program or bytes in
 * another format. Serialization runs the other way: instructions and comments are wrapped in a
 * UIProgramSource, which replays them into a SerializingProgramBuilder to produce text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using EV3Programs.Parser;
using EV3Programs.Representation;
using EV3Programs.Unparser;
using LEGO.WelraLor.Logger;
using Model;
using ProgramConversion;

namespace Persistence
{
    public static class ModelDiffReverser
    {
        /// <summary>
        /// Takes and returns the same type, so each converter must map a change to its inverse of
        /// the same kind.
        /// </summary>
        private delegate T Converter<T>(T input);

        /// <summary>
        /// The input diff is left untouched and a new one is filled. Each copied map keeps its
        /// keys, and each value is rebuilt with New passed where Old went. A position change from A
        /// to B thus becomes one from B to A.
        /// </summary>
        public static ModelDiff Reverse(ModelDiff diff)
        {
            ModelDiff reversedDiff = new ModelDiff();
            // ReverseDict uses Add, which throws on a repeated key, so this relies on the new
            // ModelDiff starting with empty maps.
            ReverseDict(diff.Blocks, reversedDiff.Blocks, ReverseBlockChange);
            ReverseDict(diff.Wires, reversedDiff.Wires, ReverseWireChange);
            ReverseDict(diff.Tabs, reversedDiff.Tabs, ReverseTabChanges);
            ReverseDict(diff.Predecessors, reversedDiff.Predecessors, ReversePrevChange);
            ReverseDict(diff.Parents, reversedDiff.Parents, ReverseParentChange);
            ReverseDict(diff.Positions, reversedDiff.Positions, ReversePositionChange);
            ReverseDict(diff.Sizes, reversedDiff.Sizes, ReverseSizeChange);
            ReverseDict(diff.Comments, reversedDiff.Comments, ReverseCommentChange);
            // Comment parents reuse the block parent reverser because both maps hold ParentChange
            // values.
            ReverseDict(diff.CommentParents, reversedDiff.CommentParents, ReverseParentChange);
            ReverseDict(diff.MainStreets, reversedDiff.MainStreets, ReverseStreetEnds);
            return reversedDiff;
        }

        private static BlockChange ReverseBlockChange(BlockChange org)
        {
            return new BlockChange(org.New, org.Old);
        }

        private static WireChange ReverseWireChange(WireChange org)
        {
            return new WireChange(org.NewID, org.OldID);
        }

        private static PrevChange ReversePrevChange(PrevChange org)
        {
            return new PrevChange(org.NewID, org.OldID);
        }

        private static ParentChange ReverseParentChange(ParentChange org)
        {
            return new ParentChange(org.New, org.Old);
        }

        private static PositionChange ReversePositionChange(PositionChange org)
        {
            return new PositionChange(org.New, org.Old);
        }

        private static SizeChange ReverseSizeChange(SizeChange org)
        {
            return new SizeChange(org.New, org.Old);
        }

        private static CommentChange ReverseCommentChange(CommentChange org)
        {
            return new CommentChange(org.New, org.Old);
        }

        /// <summary>
        /// Tab changes keep their list order; only the values inside each entry are swapped.
        /// </summary>
        private static List<TabChange> ReverseTabChanges(List<TabChange> org)
        {
            var reversedTabChanges = new List<TabChange>();
            ReverseList(org, reversedTabChanges, ReverseTabChange);
            return reversedTabChanges;
        }

        private static TabChange ReverseTabChange(TabChange org)
        {
            // Dispatch is by runtime type, and each branch rebuilds the same subtype.
            if (org is TabValueChange)
            {
                TabValueChange tvc = (TabValueChange)org;
                // Nr is copied unchanged; only New and Old trade places.
                return new TabValueChange(tvc.Nr, tvc.New, tvc.Old);
            }
            if (org is TabsetChange)
            {
                TabsetChange tvc = (TabsetChange)org;
                // Default and Selected may each be null on their own. A missing part is passed as
                // null for both of its values, so it stays missing in the result.
                return new TabsetChange(
                    tvc.Default == null ? (int?)null : tvc.Default.New,
                    tvc.Default == null ? (int?)null : tvc.Default.Old,
                    tvc.Selected == null ? (int?)null : tvc.Selected.New,
                    tvc.Selected == null ? (int?)null : tvc.Selected.Old);
            }
            // Any other TabChange subtype ends up here, so a new subtype needs its own branch
            // above.
            throw new ArgumentException(org.GetType().Name);
        }

        private static List<MainStreetChange> ReverseStreetEnds(List<MainStreetChange> org)
        {
            var reversedStreetEnds = new List<MainStreetChange>();
            ReverseList(org, reversedStreetEnds, ReverseStreetEnd);
            return reversedStreetEnds;
        }

        private static MainStreetChange ReverseStreetEnd(MainStreetChange org)
        {
            // ScopeNr stays as it is; only the two ids swap.
            return new MainStreetChange(org.ScopeNr, org.NewID, org.OldID);
        }

        private static void ReverseDict<T>(Dictionary<string, T> src, Dictionary<string, T> dest, Converter<T> converter)
        {
            foreach (var kv in src)
            {
                dest.Add(kv.Key, converter(kv.Value));
            }
        }

        private static void ReverseList<T>(List<T> src, List<T> dest, Converter<T> converter)
        {
            foreach (var element in src)
            {
                dest.Add(converter(element));
            }
        }
    }

    public static class PersistenceUtil
    {
        /// <summary>
        /// Parse and ParseAndRename share one parser and differ only in the builder that turns the
        /// parse into a Scope.
        /// </summary>
        public static Scope Parse(string sourceCode)
        {
            var builder = new UnityModelProgramBuilder();
            return ParserAPI.Parse(sourceCode, builder);
        }

        public static Scope ParseAndRename(string sourceCode)
        {
            var builder = new RenamingModelProgramBuilder();
            return ParserAPI.Parse(sourceCode, builder);
        }

        /// <summary>
        /// The bundle builder decides how the stream's contents become a Program.
        /// </summary>
        public static Program ParseEV3A(Stream ev3aStream)
        {
            var builder = new UnityModelBundleBuilder();
            return EV3ABundleParser.ParseBundle(ev3aStream, builder);
        }

        /// <summary>
        /// The importer reads the stream and the EV3A builder produces the resulting bundle bytes.
        /// </summary>
        public static byte[] ConvertEV3MToEV3A(Stream ev3mStream)
        {
            var ev3aBuilder = new EV3ABundleBuilder();
            return Import.ImportDoc(ev3mStream, ev3aBuilder);
        }

        public static byte[] ConvertEV3AToEV3M(UserProgram userProgram)
        {
            // AndroidResourceReader is passed as a method group, so the builder can load text
            // resources by file name while it converts.
            var ev3mBuilder = new EV3MBundleBuilder(AndroidResourceReader);
            return EV3ABundleParser.ParseBundle(userProgram.Bytes, ev3mBuilder);
        }

        public static byte[] ConvertEV3AToEV3(UserProgram userProgram)
        {
            // This conversion also gets the program's name along with the resource reader.
            var ev3Builder = new EV3BundleBuilder(userProgram.Name, AndroidResourceReader);
            return EV3ABundleParser.ParseBundle(userProgram.Bytes, ev3Builder);
        }

        public static string AndroidResourceReader(string fileName)
        {
            return BuildConfigurationManager.GetTextForStreamingAssetsPath(fileName);
        }

        /// <summary>
        /// Copies the stream from its current position to its end and does not close it.
        /// </summary>
        public static byte[] ReadFully(Stream input)
        {
            byte[] buffer = new byte[16 * 1024];
            using (MemoryStream ms = new MemoryStream())
            {
                int read;
                // Read returns 0 only at end of stream and may return fewer bytes than requested.
                // A 40 KB stream could arrive as 16 KB, 16 KB, 8 KB and then 0.
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }
                return ms.ToArray();
            }
        }

        public static string PutInstructionIntoEmptyRoot(Instruction instruction)
        {
            var serializer = new ProgramBuilderProgramSerializer();
            return serializer.SerializeSingleInstruction(instruction);
        }
    }

    public class ProgramBuilderProgramSerializer : IProgramSerializer
    {
        /// <summary>
        /// This overload has no instruction set, so the source gets null and serializes everything
        /// reachable from the given sequences.
        /// </summary>
        public string SerializeProgram(IEnumerable<Instruction> sequences, IEnumerable<Model.Comment> comments)
        {
            var programSource = new UIProgramSource(sequences, comments);
            return programSource.RunThroughBuilder(new SerializingProgramBuilder());
        }

        public string SerializeProgram(IEnumerable<Instruction> sequences, IEnumerable<Model.Comment> comments, Dictionary<Instruction, bool> instructionSet)
        {
            var programSource = new UIProgramSource(sequences, comments, instructionSet);
            return programSource.RunThroughBuilder(new SerializingProgramBuilder());
        }

        public string SerializeSingleInstruction(Instruction instruction)
        {
            // A single instruction is treated as a one-sequence program with no comments.
            var sequences = new List<Instruction>(1);
            var comments = new List<Model.Comment>(1);
            sequences.Add(instruction);
            return SerializeProgram(sequences, comments);
        }

        /// <summary>
        /// The instructions are enumerated twice, so the sequence must give the same items on each
        /// pass. Duplicate instructions make the dictionary's Add throw.
        /// </summary>
        public string SerializeProgramPart(IEnumerable<Instruction> instructions, IEnumerable<Model.Comment> comments)
        {
            var instructionSet = new Dictionary<Instruction, bool>();
            foreach (var instruction in instructions)
            {
                instructionSet.Add(instruction, true);
            }

            var rootInstructions = new List<Instruction>();
            foreach (var instruction in instructions)
            {
                var predecessor = instruction.PreviousInstruction;
                // An instruction starts a root sequence when it has no predecessor or its
                // predecessor lies outside the selection. If B and C are picked from a chain
                // A→B→C, B is a root because A is excluded, and C is not because B is included.
                if (predecessor == null || !instructionSet.ContainsKey(predecessor))
                {
                    rootInstructions.Add(instruction);
                }
            }

            // The set is passed along with the roots so the serializer can tell which instructions
            // belong to the selected part.
            return SerializeProgram(rootInstructions, comments, instructionSet);
        }
    }

    public class UIProgramSource : ProgramSource
    {
        public static ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private readonly IEnumerable<Instruction> sequences;
        private readonly IEnumerable<Model.Comment> comments;
        /// <summary>
        /// Null when a whole program is serialized rather than a selected part.
        /// </summary>
        private readonly Dictionary<Instruction, bool> instructionSet;

        public UIProgramSource(IEnumerable<Instruction> sequences, IEnumerable<Model.Comment> comments, Dictionary<Instruction, bool> instructionSet = null)
        {
            this.sequences = sequences;
            this.comments = comments;
            this.instructionSet = instructionSet;
        }

        /// <summary>
        /// Works with any builder type by handing it to a helper with the same type parameters. The
        /// helper walks the stored sequences, comments and optional instruction set and returns
        /// whatever the builder produces.
        /// </summary>
        public TProgram RunThroughBuilder<TConnectedScope, TScope, TSeq, TStep, TMotorDur, TCond, TMultiWayBranch, TAnalogSrc, TDiscreteSrc, TProgram>(ProgramBuilder<TConnectedScope, TScope, TSeq, TStep, TMotorDur, TCond, TMultiWayBranch, TAnalogSrc, TDiscreteSrc, TProgram> builder)
            where TSeq : class
            where TMotorDur : struct
        {
            var uiProgramSourceHelper = new UIProgramSourceHelper<TConnectedScope, TScope, TSeq, TStep, TMotorDur, TCond, TMultiWayBranch, TAnalogSrc, TDiscreteSrc, TProgram>(builder);
            return uiProgramSourceHelper.DoProgram(sequences, comments, instructionSet);
        }
    }
}
