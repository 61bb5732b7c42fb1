// Stand-in for UnityEngine.AsyncOperation (Unity engine): an operation a coroutine can wait for.
namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        private readonly bool m_IsDone;

        internal AsyncOperation(bool done)
        {
            m_IsDone = done;
        }

        public bool isDone
        {
            get { return m_IsDone; }
        }
    }
}
