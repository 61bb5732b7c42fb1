/*
 * Keeps pending loading work as a last-in-first-out stack of WorkStep delegates, which LoaderUtil
 * fills and drains one step at a time.
 */
using System.Collections.Generic;

namespace Persistence
{
    public class WorkState
    {
        private LinkedList<WorkStep> workStack = new LinkedList<WorkStep>();

        public void AddWorkItem(WorkStep item)
        {
            LoaderUtil.logger.Debug("Adding work: " + item);
            workStack.AddFirst(item);
        }

        public bool HasWork
        {
            get { return workStack.Count > 0; }
        }

        public void PerformWorkStep()
        {
            // On an empty state First is null, so callers check HasWork before each step.
            WorkStep item = workStack.First.Value;
            workStack.RemoveFirst();
            item(this);
        }

        public void CompleteWork()
        {
            while (HasWork) { PerformWorkStep(); }
        }
    }
}
