namespace Undo
{
    /// <summary>
    /// Linear undo history made of SimpleHistoryNode states. CurrentState is the state the
    /// program is in now: its PreviousAction is the action to undo, its NextAction the action to
    /// redo. Appending an action replaces whatever followed the current state, so the redo
    /// actions are dropped.
    /// </summary>
    class SimpleHistory
    {
        public SimpleHistory()
        {
            Clear();
        }

        public SimpleHistoryNode CurrentState { get; private set; }

        /// <summary>
        /// True when there is an executed action to undo.
        /// </summary>
        public bool CanMoveBack
        {
            get { return CurrentState.PreviousAction != null && CurrentState.PreviousNode != null; }
        }

        /// <summary>
        /// True when there is an undone action to redo.
        /// </summary>
        public bool CanMoveForward
        {
            get { return CurrentState.NextAction != null && CurrentState.NextNode != null; }
        }

        /// <summary>
        /// Adds the action after the current state, dropping the redo actions. When the last
        /// executed action merges the new one, nothing is added and false is returned; otherwise
        /// true, and the caller moves forward to execute it.
        /// </summary>
        public bool AppendAction(IAction newAction)
        {
            if (CurrentState.PreviousAction != null && CurrentState.PreviousAction.TryToMerge(newAction))
            {
                return false;
            }
            CurrentState.NextAction = newAction;
            CurrentState.NextNode = new SimpleHistoryNode(newAction, CurrentState);
            return true;
        }

        /// <summary>
        /// Executes the next action and makes the state after it current.
        /// </summary>
        public void MoveForward()
        {
            CurrentState.NextAction.Execute();
            CurrentState = CurrentState.NextNode;
        }

        /// <summary>
        /// Reverts the last executed action and makes the state before it current.
        /// </summary>
        public void MoveBack()
        {
            CurrentState.PreviousAction.UnExecute();
            CurrentState = CurrentState.PreviousNode;
        }

        /// <summary>
        /// Drops the actions that could be redone.
        /// </summary>
        public void ClearRedo()
        {
            CurrentState.NextAction = null;
            CurrentState.NextNode = null;
        }

        /// <summary>
        /// Forgets all actions; the current state becomes the first one.
        /// </summary>
        public void Clear()
        {
            CurrentState = new SimpleHistoryNode();
        }
    }
}
