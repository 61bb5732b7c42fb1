/*
 * Gathers the instructions for one code object and then finishes it as a thread, block or
 * subroutine object. Each finishing method appends its own terminator and hands over the same
 * instruction list and thread id. Only the thread and subroutine forms carry the local variable
 * scope.
 */
using EV3Programs.Compiler.Constants;
using EV3Programs.Compiler.SymbolicBytecode;
using EV3Programs.Compiler.Subroutines;
using System.Collections.Generic;

namespace EV3Programs.Compiler.BCTranslation
{
    internal class ThreadBuilder
    {
        public readonly ThreadID threadID;
        private readonly LocalVariableScope localRootScope;

        public ThreadBuilder(ProgramBuilder prgBuilder) : this(prgBuilder, new ThreadID()) { }

        private readonly List<Instruction> instructions = new List<Instruction>();

        /// <summary>
        /// When allowLocals is false the root scope is null. TranslationContext still pushes it, so
        /// CurrentLocals then returns null.
        /// </summary>
        public ThreadBuilder(ProgramBuilder prgBuilder, ThreadID threadID, bool allowLocals = true)
        {
            this.threadID = threadID;
            this.localRootScope = allowLocals ? new LocalVariableScope(null) : null;
        }

        public void Add(Instruction ins)
        {
            instructions.Add(ins);
        }

        public LocalVariableScope GetLocalRootScope()
        {
            return this.localRootScope;
        }

        public ThreadObject BuildAsThreadObject()
        {
            Add(new NormalInstruction(Opcode.OBJECT_END));
            return new ThreadObject(this.threadID, this.instructions, this.localRootScope);
        }

        public BlockObject BuildAsBlockObject(int triggerCount)
        {
            Add(new NormalInstruction(Opcode.OBJECT_END));
            // Blocks get no local scope, so any locals they use must come from somewhere else.
            return new BlockObject(this.threadID, this.instructions, triggerCount);
        }

        public SubroutineDefinitionObject BuildAsSubroutineObject(SubroutineBase subroutine)
        {
            // RETURN comes before OBJECT_END, so running off the end of the body returns to the
            // caller.
            Add(new NormalInstruction(Opcode.RETURN));
            Add(new NormalInstruction(Opcode.OBJECT_END));
            return new SubroutineDefinitionObject(subroutine, this.instructions, this.localRootScope);
        }
    }
}
