namespace Undo
{
    /// <summary>
    /// One undoable step. The action manager executes it when it is recorded, undoes it with
    /// UnExecute and redoes it with Execute.
    /// </summary>
    public interface IAction
    {
        /// <summary>
        /// Runs the action forward: on recording and on every redo.
        /// </summary>
        void Execute();

        /// <summary>
        /// Reverts what the last Execute did.
        /// </summary>
        void UnExecute();

        /// <summary>
        /// Asks this action, the last one in history, to absorb the action recorded right after
        /// it. Returns true when it did, in which case the following action is not kept.
        /// </summary>
        bool TryToMerge(IAction followingAction);
    }
}
