/*
 * Receives highlight and unhighlight calls, each keyed by a step's string ID.
 */
namespace ExecutionHighlight {
    public interface TraceObserver {
        void Highlight(string stepID);
        void UnHighlight(string stepID);
    }
}
