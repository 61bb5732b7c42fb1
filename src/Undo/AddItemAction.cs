/*
 * An undoable action that calls Adder on the stored Item when executed and Remover on that same
 * Item when undone.
 */
using System;

namespace Undo
{
    [Obsolete]
    public class AddItemAction<T> : AbstractAction
    {
        public AddItemAction(Action<T> adder, Action<T> remover, T item)
        {
            Adder = adder;
            Remover = remover;
            Item = item;
        }

        public Action<T> Adder { get; set; }

        public Action<T> Remover { get; set; }

        public T Item { get; set; }

        /// <summary>
        /// Executes the adder action.
        /// </summary>
        protected override void ExecuteCore()
        {
            Adder(Item);
        }

        /// <summary>
        /// Executes the remover action.
        /// </summary>
        protected override void UnExecuteCore()
        {
            // Undo passes the same Item that Adder received, so Remover gets exactly that
            // instance.
            Remover(Item);
        }
    }
}
