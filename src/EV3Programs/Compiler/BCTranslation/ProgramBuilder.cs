/*
 * Holds the state that spans the whole program while bytecode translation runs: global variables,
 * thread and block objects, subroutines, post-initialization instructions, named threads and
 * assets in use. Call AllocateGlobals before any lookup through FindGlobalVariable, because that
 * lookup throws for a declaration it has not mapped. Block objects and subroutine definitions are
 * created lazily, once per key, through FindOrCreateBlockObject and SubroutineInstanceForThread.
 * Build then puts the collected lists and the global root scope together into a
 * SymbolicBytecode.Program.
 */
using EV3Programs.Common;
using System.Collections.Generic;
using EV3Programs.Compiler.Model3;
using EV3Programs.Compiler.SymbolicBytecode;
namespace EV3Programs.Compiler.BCTranslation
{
    internal class ProgramBuilder
    {
        /// <summary>
        /// SubroutineInstanceForThread calls this on the first request for a subroutine instance.
        /// It gets this builder so the translation can register objects and globals of its own.
        /// </summary>
        public delegate SubroutineDefinitionObject SubroutineTranslator(InstantiatedSubroutine m3Sub, ProgramBuilder prgBuilder);

        private readonly GlobalVariableScope globalRootScope;
        private readonly ProgramTraceMap programTraceMap;
        private readonly List<ThreadObject> threadObjects;
        private readonly List<BlockObject> blockObjects;
        /// <summary>
        /// Keys are compared by identity, so two declarations that happen to be equal still get
        /// separate bytecode variables.
        /// </summary>
        private readonly Dictionary<VariableDecl, Var> globalVariableMapping;
        private readonly Dictionary<SyncObject, BlockObject> syncObjectMapping;
		/// <summary>
		/// Keyed by identity, so each InstantiatedSubroutine object is translated once, no matter
		/// how many threads ask for it.
		/// </summary>
		internal readonly Dictionary<InstantiatedSubroutine, Subroutine> subroutines;
        private readonly List<Instruction> postInitializationCode;
        private readonly Dictionary<string, ThreadObject> namedThreads;
        /// <summary>
        /// Used as a set. The Void values carry nothing, and the indexer assignment in
        /// TranslationContext.RegisterAsset collapses Assets that compare equal.
        /// </summary>
        public readonly Dictionary<Asset, Void> usedAssets;

        public ProgramBuilder()
        {
            this.globalRootScope = new GlobalVariableScope(null);
            // Trace variables go in a child scope of the global root, not in the root itself.
            this.programTraceMap = new ProgramTraceMap(new GlobalVariableScope(globalRootScope));
            this.threadObjects = new List<ThreadObject>();
            this.blockObjects = new List<BlockObject>();
            this.globalVariableMapping = new Dictionary<VariableDecl, Var>(new IdentityEqualityComparer<VariableDecl>());
            this.syncObjectMapping = new Dictionary<SyncObject, BlockObject>();
            this.subroutines = new Dictionary<InstantiatedSubroutine, Subroutine>(new IdentityEqualityComparer<InstantiatedSubroutine>());
            this.postInitializationCode = new List<Instruction>();
            this.namedThreads = new Dictionary<string, ThreadObject>();
            this.usedAssets = new Dictionary<Asset, Void>();
        }

        public void AllocateGlobals(GlobalScope globalScope)
        {
            foreach (VariableDecl v in globalScope.decls)
            {
                // Alloc throws for an unsupported DataType. If the same declaration is processed
                // twice, the indexer overwrites the first mapping and leaves the earlier variable
                // allocated.
                Var bcVar = TranslationContext.Alloc(globalRootScope, v.type, v.name);
                globalVariableMapping[v] = bcVar;
            }
        }

        public ProgramTraceInfoBuilder GetTraceInfoBuilder()
        {
            return programTraceMap;
        }

        public SingleStartInfoBuilder GetSingleStartInfoBuilder(VariableDecl singleStartModeVar)
        {
            // The dictionary is passed by reference, so threads registered after this call still
            // appear when BuildSingleStartInfo runs. The mode variable must already be allocated,
            // or FindGlobalVariable throws here.
            return new MySingleStartInfoBuilder(FindGlobalVariable(singleStartModeVar), namedThreads);
        }

        private class MySingleStartInfoBuilder : SingleStartInfoBuilder
        {
            public readonly Var singleStartModeVar;
            public readonly Dictionary<string, ThreadObject> namedThreads;

            public MySingleStartInfoBuilder(Var singleStartModeVar, Dictionary<string, ThreadObject> namedThreads)
            {
                this.singleStartModeVar = singleStartModeVar;
                this.namedThreads = namedThreads;
            }

            public SingleStartInfo BuildSingleStartInfo()
            {
                // Reads the addresses when this method is called, so the addresses must be
                // assigned by then.
                int singleStartModeVarAddress = this.singleStartModeVar.address.GetAddress();
                Dictionary<string, int> threadAddresses = new Dictionary<string, int>();
                foreach (var kv in this.namedThreads) threadAddresses.Add(kv.Key, kv.Value.GetAddress());
                return new SingleStartInfo(singleStartModeVarAddress, threadAddresses);
            }
        }

        public Var FindGlobalVariable(VariableDecl v)
        {
            // A declaration that AllocateGlobals never mapped is treated as a compiler bug.
            if (globalVariableMapping.ContainsKey(v)) return globalVariableMapping[v];
            throw new InternalCompilerException("Unresolvable variable: " + v);
        }

        public SeqTraceMap AddSeqTraceMap()
        {
            return this.programTraceMap.AddSeqTraceMap();
        }

        public void AddThreadObject(ThreadObject obj)
        {
            threadObjects.Add(obj);
        }

        public void AddBlockObject(BlockObject obj)
        {
            blockObjects.Add(obj);
        }

        public BlockObject FindOrCreateBlockObject(SyncObject syncObj)
        {
            BlockObject normalObject;
            if (!syncObjectMapping.TryGetValue(syncObj, out normalObject))
            {
                // Add lazily
                BlockObject newObj = BytecodeTranslation.CreateBlockObject(this, syncObj.TriggerCount);
                syncObjectMapping.Add(syncObj, normalObject = newObj); 
            }

            return normalObject;
        }


        /// <summary>
        /// Given an M3 InstantiatedSubroutine and a fork-ThreadObject which wants to refer to it as a
        /// SubroutineAliasObject, this function does the following:
        ///   (1) If the M3 InstantiatedSubroutine was not processed yet: BCTranslate it into a SubroutineDefinitionObject,
        ///       encapsulate that into a Subroutine object, store it in this.subroutines, and
        ///   (2) translate that Subroutine object into the given thread: Possibly create a new SubroutineAliasObject
        ///       whose corefObject field points at the global SubroutineDefinitionObject (whose mil and BC translation
        ///       is then done exactly once).
        /// </summary>
        public SubroutineAliasObject SubroutineInstanceForThread(InstantiatedSubroutine m3Sub, ThreadID threadID, SubroutineTranslator translator)
        {
            Subroutine subroutine;
            if (!subroutines.TryGetValue(m3Sub, out subroutine))
            {
                // Translate subroutines to bytecode trees on demand:
                SubroutineDefinitionObject refObj = translator(m3Sub, this);
                subroutine = new Subroutine(m3Sub.template.name, refObj);
                subroutines.Add(m3Sub, subroutine);
            }
            // The shared Subroutine decides whether the thread gets a new alias object or an
            // existing one.
            return subroutine.InstanceForThread(threadID);
        }

        public CompositeInstruction GetPostInitializationCode()
        {
            // Gathers every instruction passed to EmitPostInitializationCode, in the order it was
            // emitted.
            return new CompositeInstruction(postInitializationCode);
        }

        public void EmitPostInitializationCode(Instruction instruction)
        {
            postInitializationCode.Add(instruction);
        }

        public void RegisterThread(string id, ThreadObject threadObj)
        {
            // Dictionary.Add throws if a thread id is registered twice.
            namedThreads.Add(id, threadObj);
        }

        public SymbolicBytecode.Program Build(ThreadObject entryObj)
        {
            // The entry object is only referenced here. Build does not add it to threadObjects
            // itself, and the subroutine order follows the dictionary's enumeration.
            return new SymbolicBytecode.Program(threadObjects, blockObjects, new List<Subroutine>(subroutines.Values), globalRootScope, new ObjectRef(entryObj));
        }
    }
}
