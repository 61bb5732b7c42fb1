/*
 * Value type recording an instruction's place as the owning instruction's ID, the scope number,
 * and whether it opens that scope.
 */
using Model;

namespace Undo.Util
{
    /// <summary>
    ///     Stores just enough information about the scope containing
    ///     an instruction to find that position again later.
    /// </summary>
    public struct ScopeDescriptor
    {
        public readonly string owningInstructionId;
        public readonly int scopeNr;
        public readonly bool isFirstInner;

        public ScopeDescriptor(string owningInstructionId, int scopeNr, bool isFirstInner)
        {
            this.owningInstructionId = owningInstructionId;
            this.scopeNr = scopeNr;
            this.isFirstInner = isFirstInner;
        }

        /// <summary>
        /// Returns null for an instruction without a containing scope, so callers must handle the
        /// empty nullable.
        /// </summary>
        public static ScopeDescriptor? Capture(Instruction instruction)
        {
            Scope scope = instruction.ContainingScope;
            if (scope == null)
            {
                return null;
            }

            return new ScopeDescriptor(scope.OwningInstruction.Id, scope.ScopeNumber, scope.FirstInnerInstruction == instruction);
        }
    }
}
