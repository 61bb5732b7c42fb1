/*
 * Carries the state for translating one code object into its ThreadBuilder. Emit overloads append
 * instructions, and paired stacks hold nested context: local scopes, trace maps, fork target
 * lists, and output and input port mappings. Callers must push and pop in nested order, because
 * lookups read the innermost entry first. Variable lookup tries the local mappings first and then
 * falls back to the program's globals through ProgramBuilder.
 */
using System.Collections.Generic;
using EV3Programs.Common;
using EV3Programs.Compiler.Constants;
using EV3Programs.Compiler.Model3;
using EV3Programs.Compiler.SymbolicBytecode;
using EV3Programs.Compiler.Subroutines;
using EV3Programs.Representation;

namespace EV3Programs.Compiler.BCTranslation
{
    internal class TranslationContext
    {
        protected readonly ProgramBuilder prgBuilder;
        private readonly ThreadBuilder builder;

        internal readonly Stack<List<ThreadObject>> forkeeLists;
        internal readonly Stack<SeqTraceMap> seqTraceMaps;

        internal readonly Stack<OutputPortMapping> outputPortMappings;
        /// <summary>
        /// Ties an output port, or a pair of ports, to the variables that hold its layer, bitfield
        /// and inverted values at runtime.
        /// </summary>
        internal struct OutputPortMapping
        {
            public readonly OutputPort port1;
            public readonly OutputPort? port2;

            public OutputPortMapping(OutputPort port1, OutputPort? port2, Var layerVar, Var bitfieldVar, Var invertedVar)
            {
                this.port1 = port1;
                this.port2 = port2;
                this.layerVar = layerVar;
                this.bitfieldVar = bitfieldVar;
                this.invertedVar = invertedVar;
            }

            public readonly Var layerVar;
            public readonly Var bitfieldVar;
            public readonly Var invertedVar;
        }

        internal readonly Stack<InputPortMapping> inputPortMappings;
        /// <summary>
        /// Ties an input port to the variables that hold its layer and port number at runtime.
        /// </summary>
        internal struct InputPortMapping
        {
            public readonly InputPort port;

            public InputPortMapping(InputPort port, Var layerVar, Var portNrVar)
            {
                this.port = port;
                this.layerVar = layerVar;
                this.portNrVar = portNrVar;
            }

            public readonly Var layerVar;
            public readonly Var portNrVar;
        }

        internal readonly Stack<LocalVariableScope> localVariableScopes;
        /// <summary>
        /// Compared by identity, so it matches only the exact declaration object that was added.
        /// </summary>
        internal readonly Dictionary<VariableDecl, Var> variableMapping;
        internal readonly Dictionary<LabelingScope, Label> labelMappings;

        public TranslationContext(ProgramBuilder prgBuilder, ThreadBuilder builder)
        {
            this.prgBuilder = prgBuilder;
            this.builder = builder;
            this.seqTraceMaps = new Stack<SeqTraceMap>(1);
            this.forkeeLists = new Stack<List<ThreadObject>>();
            this.outputPortMappings = new Stack<OutputPortMapping>();
            this.inputPortMappings = new Stack<InputPortMapping>();
            this.localVariableScopes = new Stack<LocalVariableScope>();
            this.variableMapping = new Dictionary<VariableDecl, Var>(new IdentityEqualityComparer<VariableDecl>());
            this.labelMappings = new Dictionary<LabelingScope, Label>(new IdentityEqualityComparer<LabelingScope>());
            // The thread's root scope is pushed first, so CurrentLocals works before any
            // PushLocals call. It may be null when the thread builder disallows locals.
            this.localVariableScopes.Push(builder.GetLocalRootScope());
        }

        public ThreadID ThreadID => builder.threadID;

        // ------------------------------------------------------------------------

        public void Emit(Label label)
        {
            builder.Add(new LabelInstruction(label));
        }

        public void Emit(Opcode opcode, params Param[] parameters)
        {
            builder.Add(new NormalInstruction(opcode, parameters));
        }

        public void Emit(SubOpcode subopcode, params Param[] parameters)
        {
            builder.Add(new SubInstruction(subopcode, parameters));
        }

        public void Emit(CompositeInstruction composite)
        {
            builder.Add(composite);
        }


        public LocalVariableScope PushLocals()
        {
            // The new scope is parented to the current one, which lets nested blocks see outer
            // locals.
            LocalVariableScope scope = new LocalVariableScope(CurrentLocals());
            localVariableScopes.Push(scope);
            return scope;
        }

        public LocalVariableScope CurrentLocals()
        {
            return localVariableScopes.Peek();
        }

        public void PopLocals()
        {
            // Popping the root scope empties the stack, and any later CurrentLocals call then
            // throws.
            localVariableScopes.Pop();
        }

        /// <summary>
        /// Static, so ProgramBuilder.AllocateGlobals can allocate into the global scope with it.
        /// For example, DataType.INT16 goes to scope.AllocINT16(name).
        /// </summary>
        public static Var Alloc(SymbolicBytecode.VariableScope scope, DataType type, string name)
        {
            switch (type)
            {
                case DataType.INT8: return scope.AllocINT8(name);
                case DataType.INT16: return scope.AllocINT16(name);
                case DataType.INT32: return scope.AllocINT32(name);
                case DataType.FLOAT: return scope.AllocFloat(name);
                default: throw new InternalCompilerException("Alloc:Bad datatype: " + type);
            }
        }

        public void AddVariableMapping(VariableDecl v, Var bcVar)
        {
            // Dictionary.Add throws if the declaration is already mapped. Call
            // RemoveVariableMapping before mapping it again.
            variableMapping.Add(v, bcVar);
        }

        public void RemoveVariableMapping(VariableDecl v)
        {
            variableMapping.Remove(v);
        }

        public Var FindVariable(VariableDecl v)
        {
            // Locals shadow globals. A declaration found in neither place throws
            // InternalCompilerException.
            if (variableMapping.ContainsKey(v)) return variableMapping[v];
            return prgBuilder.FindGlobalVariable(v);
        }


        public void PushTraceMap(SeqTraceMap traceMap)
        {
            seqTraceMaps.Push(traceMap);
        }

        public SeqTraceMap CurrentTraceMap()
        {
            // Returns null while a null trace map is on top, so callers must handle a missing
            // trace. Peek throws when the stack is empty.
            return seqTraceMaps.Peek();
        }

        public void PopTraceMap()
        {
            seqTraceMaps.Pop();
        }

        public void PushNullTraceMap()
        {
            // A null entry marks a region without tracing and hides any outer trace map.
            seqTraceMaps.Push(null);
        }


        public void PushForkeeList(List<ThreadObject> forkeeList)
        {
            forkeeLists.Push(forkeeList);
        }

        public List<ThreadObject> CurrentForkeeList()
        {
            return forkeeLists.Peek();
        }

        public void PopForkeeList()
        {
            forkeeLists.Pop();
        }

        public void PushOutputPortMapping(OutputPortMapping mapping)
        {
            outputPortMappings.Push(mapping);
        }

        public OutputPortMapping FindOutputPortMapping(OutputPort port)
        {
            return FindOutputPortMapping(port, null);
        }

        public OutputPortMapping FindOutputPortMapping(OutputPort port1, OutputPort? port2)
        {
            // Stack enumeration runs from the top down, so the innermost matching mapping wins.
            foreach (OutputPortMapping m in outputPortMappings)
            {
                // A null port2 matches only a null port2. FindOutputPortMapping(A) finds (A, null)
                // but not (A, B).
                if (m.port1 == port1 && m.port2 == port2) return m;
            }

            throw new InternalCompilerException("Output port mapping not in scope: " + port1 + "/" + port2);
        }

        public void PopOutputPortMapping()
        {
            outputPortMappings.Pop();
        }

        public void PushInputPortMapping(InputPortMapping mapping)
        {
            inputPortMappings.Push(mapping);
        }

        public InputPortMapping FindInputPortMapping(InputPort port)
        {
            // Searches from the innermost mapping outward.
            foreach (InputPortMapping m in inputPortMappings)
            {
                if (m.port == port) return m;
            }
            throw new InternalCompilerException("Input port mapping not in scope: " + port);
        }

        public void PopInputPortMapping()
        {
            inputPortMappings.Pop();
        }

        public void PushLabel(LabelingScope jumpScope, Label label)
        {
            // A dictionary, not a stack: it holds one label per scope, and Add throws if a label
            // is already set for that scope.
            labelMappings.Add(jumpScope, label);
        }

        public Label FindLabel(LabelingScope jumpScope)
        {
            // The dictionary indexer throws KeyNotFoundException when no label is registered for
            // the scope.
            return labelMappings[jumpScope];
        }

        public void PopLabel(LabelingScope jumpScope)
        {
            labelMappings.Remove(jumpScope);
        }

        public void RegisterAsset(AssetType type, string fileName)
        {
            Asset asset = new Asset(type, fileName);
            // Uses the indexer rather than Add, so registering an Asset that compares equal again
            // does not throw.
            prgBuilder.usedAssets[asset] = Void.Instance;
        }
    }
}
