/*
 * Models a compiled program as lists of VM objects plus a global scope and an optional entry
 * reference, and renders it as indented text. VMObject holds an instruction list and a local root
 * scope. ThreadObject, BlockObject and SubroutineDefinitionObject specialize it; the last records
 * which subroutine API its instructions implement. Program.ToString prints threads, then blocks,
 * then subroutines, each through ToString(indent). That method calls the shared AppendBody, so
 * subclasses change only the header line.
 */
using EV3Programs.Common;
using EV3Programs.Compiler.Subroutines;
using System.Collections.Generic;
using System.Text;

namespace EV3Programs.Compiler.SymbolicBytecode
{
    public class Program
    {
        public readonly List<ThreadObject> threadObjects;
        public readonly List<BlockObject> blockObjects;
        public readonly List<Subroutine> subroutines;
        public readonly GlobalVariableScope globalRootScope;

        /// <summary>
        /// May be null; ToString then leaves out the entry-point line.
        /// </summary>
        public readonly ObjectRef entry;

        public Program(List<ThreadObject> threadObjects, List<BlockObject> blockObjects, List<Subroutine> subroutines, GlobalVariableScope globalRootScope, ObjectRef entry)
        {
            this.threadObjects = threadObjects;
            this.blockObjects = blockObjects;
            this.subroutines = subroutines;
            this.globalRootScope = globalRootScope;
            this.entry = entry;
        }

        public override string ToString()
        {
            StringBuilder buf = new StringBuilder("program {\n");
            foreach (ThreadObject o in threadObjects)
            {
                // Objects are indented by four spaces, and AppendBody indents each instruction
                // line four more.
                buf.Append(o.ToString("    "));
                buf.Append("\n");
            }
            foreach (BlockObject o in blockObjects)
            {
                buf.Append(o.ToString("    "));
                buf.Append("\n");
            }
            foreach (Subroutine o in subroutines)
            {
                buf.Append(o.ToString("    "));
                buf.Append("\n");
            }
            if (entry != null)
            {
                buf.Append("    Entry-point: ").Append(entry).Append("\n");
            }
            buf.Append("}\n");
            return buf.ToString();
        }
    }
    public class VMObject : AddressableResource
    {
        public readonly List<Instruction> instructions;

        /// <summary>
        /// Null for every BlockObject, whose constructor passes null here.
        /// </summary>
        private readonly LocalVariableScope localRootScope;

        public VMObject(List<Instruction> instructions, LocalVariableScope localRootScope)
        {
            this.instructions = instructions;
            this.localRootScope = localRootScope;
        }

        public LocalVariableScope LocalRootScope()
        {
            return localRootScope;
        }

        public override string ToString()
        {
            return ToString(string.Empty);
        }

        public virtual string ToString(string indent)
        {
            StringBuilder buf = new StringBuilder();
            // The header names the runtime type and shows the hash code, which tells objects apart
            // in the dump.
            buf.Append(indent).Append(GetType().Name).Append("(" + GetHashCode() + ") ");
            AppendBody(buf, indent);
            return buf.ToString();
        }

        protected void AppendBody(StringBuilder buf, string indent)
        {
            buf.Append("{\n");
            // A null instruction list is printed as an alias marker instead of a body.
            if (instructions == null)
            {
                buf.Append("/* alias */");
            }
            else
            {
                foreach (Instruction inst in instructions)
                {
                    buf.Append(indent).Append("    ").Append(inst).Append("\n");
                }
            }
            buf.Append(indent).Append("}\n");
        }
    }

    public class ThreadID
    {
    }
    public class ThreadObject : VMObject
    {
        public ThreadObject(ThreadID id, List<Instruction> instructions, LocalVariableScope localRootScope)
            : base(instructions, localRootScope)
        {
        }
    }
    public class BlockObject : VMObject
    {
        public readonly int TriggerCount;

        /// <summary>
        /// Blocks get no local scope of their own, so LocalRootScope() returns null for them.
        /// </summary>
        public BlockObject(ThreadID id, List<Instruction> instructions, int triggerCount) : base(instructions, null)
        {
            this.TriggerCount = triggerCount;
        }

        public override string ToString(string indent)
        {
            StringBuilder buf = new StringBuilder();
            // Same layout as the base header, with the trigger count added.
            buf.Append(indent).Append(GetType().Name).Append("(" + GetHashCode() + ") (count=" + TriggerCount + ") ");
            AppendBody(buf, indent);
            return buf.ToString();
        }
    }
    public class SubroutineDefinitionObject : VMObject
    {
        /// <summary>
        /// The subroutine whose formal parameters this object's instructions implement.
        /// </summary>
        public readonly SubroutineBase api;

        public SubroutineDefinitionObject(SubroutineBase api, List<Instruction> instructions, LocalVariableScope localRootScope)
            : base(instructions, localRootScope)
        {
            this.api = api;
        }
    }
}
