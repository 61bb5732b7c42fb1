/*
 * Keeps a stack of modi whose top is the active one, and runs each modus's lifecycle callbacks
 * whenever that top changes. PushModus stacks the new modus over the current one if the current
 * one accepts children, and otherwise swaps it out. ReplaceTopModus always swaps the top. PopModus
 * returns to the modus below and pushes an IdleEditModus when the stack would otherwise be empty.
 * AddModusAuto asks ModiTransitions whether to push or replace, and passing an IdleEditModus to
 * push or replace pops instead. After Shutdown empties the stack, Modus returns null and push, pop
 * and replace throw InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using LEGO.WelraLor.Logger;

namespace Modi
{
    /// <summary>
    /// Exclusive system of multiple modi.
    /// Transition methods must be called in correct order, e.g.
    /// - push upper modus
    /// - lower modus
    /// - pop upper modus
    /// to restore state back to original state.
    /// </summary>
    public class ExclusiveState<T> where T : Modus
    {
        /// <summary>
        /// The top is the active modus, and lower entries are parents that accepted a child and are
        /// waiting to be re-entered.
        /// </summary>
        private Stack<T> modusStack;

        private ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public T[] InternalModusStack
        {
            // Stack<T>.ToArray copies the stack in pop order, so index 0 is the active modus and
            // changing the array leaves the stack untouched.
            get { return modusStack.ToArray(); }
        }

        public T Modus
        {
            get
            {
                if (modusStack.Count == 0)
                {
                    return null;
                }

                return modusStack.Peek();
            }
        }

        public ExclusiveState(T initialValue)
        {
            ModiTransitions.InitPossibleTransitions();

            modusStack = new Stack<T>();
            var m = initialValue;
            // The first modus gets only OnPush and OnEnter, because there is no previous modus to
            // transition from.
            modusStack.Push(initialValue);
            m.OnPush();
            m.OnEnter();
        }

        public void AddModusAuto(T value)
        {
            if (ModiTransitions.CanPushOntoModus(Modus, value))
            {
                PushModus(value);
            }
            else
            {
                ReplaceTopModus(value);
            }
        }

        public void PushModus(T value)
        {
            if (value.GetType() == typeof(IdleEditModus))
            {
                PopModus();
                return;
            }

            if (modusStack.Count == 0)
            {
                throw new InvalidOperationException("UIModus was shut down");
            }

            var oldModus = modusStack.Peek();
            oldModus.OnLeave();
            // A parent that accepts children stays below the new modus and gets OnLeave but not
            // OnPop; a later PopModus only calls its OnEnter again, without OnPush.
            if (!oldModus.AcceptsModusChildren)
            {
                modusStack.Pop();
                oldModus.OnPop();
            }
            oldModus.OnTransitionTo(value);
            value.OnTransitionFrom(oldModus);
            modusStack.Push(value);
            value.OnPush();
            value.OnEnter();
        }

        public void PopModus()
        {
            if (modusStack.Count == 0)
            {
                throw new InvalidOperationException("UIModus was shut down");
            }

            // Popping comes first, so the count check below sees whether anything is left to
            // return to.
            var oldModus = modusStack.Pop();

            // Preserve state
            if (modusStack.Count == 0)
            {
                modusStack.Push(new IdleEditModus() as T);
            }

            var newModus = modusStack.Peek();
            oldModus.OnLeave();
            oldModus.OnPop();
            oldModus.OnTransitionTo(newModus);
            newModus.OnTransitionFrom(oldModus);
            newModus.OnEnter();
        }

        public void ReplaceTopModus(T value)
        {
            if (value.GetType() == typeof(IdleEditModus))
            {
                PopModus();
                return;
            }

            if (modusStack.Count == 0)
            {
                throw new InvalidOperationException("UIModus was shut down");
            }

            if (value == null)
            {
                throw new NullReferenceException("modus");
            }

            var oldModus = modusStack.Pop();

            logger.Info("Changing state from " + oldModus + " to " + value);

            // Callbacks follow the same order as PushModus: leave, pop, transition to, transition
            // from, push, enter.
            oldModus.OnLeave();
            oldModus.OnPop();
            oldModus.OnTransitionTo(value);
            value.OnTransitionFrom(oldModus);
            modusStack.Push(value);
            value.OnPush();
            value.OnEnter();
        }

        public bool ContainsModus(Type modusType)
        {
            // Only the exact runtime type matches, so a subclass of modusType does not count; the
            // search runs from the top of the stack down.
            foreach (var modus in modusStack)
            {
                if (modus.GetType() == modusType)
                {
                    return true;
                }
            }
            return false;
        }

        public void Shutdown()
        {
            // Unlike PopModus, no transition or OnEnter callbacks run and no IdleEditModus is
            // inserted, so the stack ends up empty.
            while (modusStack.Count > 0)
            {
                var modus = modusStack.Pop();
                modus.OnLeave();
                modus.OnPop();
            }
        }
    }
}
