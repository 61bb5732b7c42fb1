using System;

namespace Undo
{
    /// <summary>
    /// Keeps the undo history of the program being edited. Every edit is recorded as an action,
    /// which is executed once on recording; Undo and Redo move back and forth through the history.
    /// CollectionChanged is raised after every change to the history.
    /// Lazily created singleton; this getter has no locking.
    /// </summary>
    public class ActionManager
    {
        private static ActionManager instance;

        private readonly SimpleHistory history = new SimpleHistory();

        private ActionManager()
        {
        }

        public static ActionManager Instance
        {
            get
            {
                return instance ?? (instance = new ActionManager());
            }
        }

        /// <summary>
        /// Raised after an action was recorded, undone or redone and after the history was cleared.
        /// </summary>
        public event EventHandler CollectionChanged;

        public bool CanUndo
        {
            get { return history.CanMoveBack; }
        }

        public bool CanRedo
        {
            get { return history.CanMoveForward; }
        }

        /// <summary>
        /// The last executed action, the one Undo would revert; null when there is none.
        /// A ProgramDiffAction takes its program state as the baseline of the next diff.
        /// </summary>
        public IAction TopActionInStack
        {
            get { return history.CurrentState.PreviousAction; }
        }

        /// <summary>
        /// Records the program changes made since the last recorded action.
        /// </summary>
        public void RecordAction()
        {
            RecordAction(ProgramDiffAction.Get());
        }

        /// <summary>
        /// Adds the action to the history, drops the actions that could be redone and executes it
        /// once. Null (an edit that changed nothing) is ignored.
        /// </summary>
        public void RecordAction(IAction action)
        {
            if (action == null)
            {
                return;
            }
            if (history.AppendAction(action))
            {
                history.MoveForward();
            }
            RaiseCollectionChanged();
        }

        /// <summary>
        /// Reverts the last executed action.
        /// </summary>
        public void Undo()
        {
            if (!CanUndo)
            {
                return;
            }
            history.MoveBack();
            RaiseCollectionChanged();
        }

        /// <summary>
        /// Executes the last undone action again.
        /// </summary>
        public void Redo()
        {
            if (!CanRedo)
            {
                return;
            }
            history.MoveForward();
            RaiseCollectionChanged();
        }

        /// <summary>
        /// Forgets the whole history. Without a top action the next diff is taken against the
        /// persistence manager's saved reference, so whoever clears the history while a program
        /// stays open refreshes that reference too.
        /// </summary>
        public void Clear()
        {
            history.Clear();
            RaiseCollectionChanged();
        }

        /// <summary>
        /// Forgets the actions that could be redone; the executed ones stay undoable.
        /// </summary>
        public void ClearRedoStack()
        {
            history.ClearRedo();
            RaiseCollectionChanged();
        }

        private void RaiseCollectionChanged()
        {
            var handler = CollectionChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
