namespace Undo
{
    /// <summary>
    /// Base class of the undoable actions. Execute and UnExecute hand over to the subclass's
    /// ExecuteCore and UnExecuteCore.
    /// </summary>
    public abstract class AbstractAction : IAction
    {
        public void Execute()
        {
            ExecuteCore();
        }

        public void UnExecute()
        {
            UnExecuteCore();
        }

        /// <summary>
        /// Does the work of the action; called on recording and on every redo.
        /// </summary>
        protected abstract void ExecuteCore();

        /// <summary>
        /// Reverts the work of ExecuteCore; called on every undo.
        /// </summary>
        protected abstract void UnExecuteCore();

        /// <summary>
        /// By default an action never absorbs the one that follows it.
        /// </summary>
        public virtual bool TryToMerge(IAction followingAction)
        {
            return false;
        }
    }
}
