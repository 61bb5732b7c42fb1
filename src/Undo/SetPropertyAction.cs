using System;

namespace Undo
{
    /// <summary>
    /// This Action can be used for simple cases of set-only properties.
    /// Example usage:
    ///
    /// action = new SetPropertyAction (arm, "flex", 8)
    /// manager.ExecuteNowAndAddToHistory(action);
    ///
    /// Known Problems:
    ///
    /// You may not use this action in a macro. Its not supported by
    /// the macro recording method, yet.
    /// </summary>
    [Obsolete]
    public class SetPropertyAction : AbstractAction
    {
        #region Constructors

        /// <summary>
        /// Create a new SetPropertyAction.
        /// 
        /// Example usage:
        /// 
        /// action = new SetPropertyAction (arm, "flex", 8)
        /// manager.ExecuteNowAndAddToHistory(action);
        /// </summary>
        public SetPropertyAction(object parentObject, string propertyName, object value)
        {
            this.ParentObject = parentObject;
            // The lookup uses the runtime type of parentObject and finds only public properties.
            // An unknown name leaves Property null.
            this.Property = parentObject.GetType().GetProperty(propertyName);
            this.Value = value;
        }

        #endregion

        #region Properties

        public object ParentObject
        {
            get;
            set;
        }

        public System.Reflection.PropertyInfo Property
        {
            get;
            set;
        }

        public object Value
        {
            get;
            set;
        }

        public object OldValue
        {
            get;
            set;
        }

        #endregion

        #region Methods

        protected override void ExecuteCore()
        {
            // The old value is read at execute time, not at construction, so undo restores
            // whatever the property held just before this execute.
            this.OldValue = this.Property.GetValue(this.ParentObject, null);
            this.Property.SetValue(this.ParentObject, this.Value, null);
        }

        protected override void UnExecuteCore()
        {
            this.Property.SetValue(this.ParentObject, this.OldValue, null);
        }

        public override bool TryToMerge(IAction followingAction)
        {
           SetPropertyAction setPropertyAction = followingAction as SetPropertyAction;
            if (setPropertyAction != null &&
                (setPropertyAction.ParentObject == this.ParentObject) &&
                 (setPropertyAction.Property == this.Property))
            {
                // The later value replaces this one, but OldValue from the first execute stays. A
                // single undo of the merged action therefore returns to the value held before the
                // first change.
                this.Value = setPropertyAction.Value;
                // The merged value is applied to the object immediately.
                this.Property.SetValue(this.ParentObject, this.Value, null);
                return true;
            }
            else
            {
                return false;
            }
        }

        #endregion
    }
}
