/*
 * Base class for modi driven by ExclusiveState; every lifecycle hook does nothing by default, and
 * by default a modus is replaced rather than kept under a pushed child.
 */
namespace Modi
{
    /// <summary>
    /// Modus base object.
    /// </summary>
    public abstract class Modus
    {
        public virtual bool AcceptsModusChildren
        {
            get { return false; }
        }

        public virtual void OnPush() {}
        public virtual void OnEnter() {}
        public virtual void OnTransitionFrom(Modus m) {}
        public virtual void OnTransitionTo(Modus m) {}
        public virtual void OnLeave() {}
        public virtual void OnPop() {}

        public override string ToString()
        {
            return GetType().Name;
        }
    }
}
