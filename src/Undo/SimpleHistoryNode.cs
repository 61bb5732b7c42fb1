using System;
using System.Linq;
using System.Text;


namespace Undo
{
    /// <summary>
    /// A linked list with additional properties (nodes) that point to
    /// the next and to the previous action in history.
    /// The actual actions are also kept in the node.
    /// Simple History just keeps the list in sync with
    /// the current state (redoStackActionCount) and deletes
    /// redo actions when necessary.
    /// </summary>
    class SimpleHistoryNode
    {
        /// <summary>
        /// This is the state reached by running lastExistingAction from lastExistingState.
        /// NextAction and NextNode stay null until another action follows.
        /// </summary>
        public SimpleHistoryNode(IAction lastExistingAction, SimpleHistoryNode lastExistingState)
        {
            this.PreviousAction = lastExistingAction;
            this.PreviousNode = lastExistingState;
        }

        public SimpleHistoryNode()
        {
        }

        public IAction PreviousAction { get; set; }

        public IAction NextAction { get; set; }

        public SimpleHistoryNode PreviousNode { get; set; }

        public SimpleHistoryNode NextNode { get; set; }



        public override String ToString()
        {
            return "SimpleHistoryNode[PreviousAction=" + PreviousAction + ", NextAction=" + NextAction + "]";
        }

        /// <summary>
        /// Appends this node and every following node, ending with "(none)". The recursion depth
        /// equals the number of nodes after this one.
        /// </summary>
        public void ToStringWithTail(StringBuilder buf)
        {
            buf.Append ("Node[NextAction=");
            buf.Append(NextAction);
            buf.Append ("] -> ");
            if (NextNode != null) {
                NextNode.ToStringWithTail(buf);
            } else {
                buf.Append ("(none)");
            }
        }
    }
}
