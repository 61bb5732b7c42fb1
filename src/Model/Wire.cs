/*
 * Models a connection from one instruction to the next and keeps both ends' bookkeeping in step.
 * The target's PreviousWire points back to the wire. The origin's next-wire list also holds the
 * wire, unless the target sits in a scope owned by the origin (an inner wire). Construction
 * registers the wire with the WireManager. Moving either end re-registers the links, resets the
 * visual endpoints and schedules an update. InternalRemove detaches both ends, clears the drawing
 * and reports the removal.
 */
using System;


using UI;

using UnityEngine;

using Managers;

using Point = UnityEngine.Vector2;

using Object = System.Object;

namespace Model
{
    public abstract class AbstractWire
    {
        /// <summary>
        /// Endpoints used for drawing. Wire resets them to Origin and Target whenever an end moves,
        /// and ShouldBeVisible hides the wire when they coincide.
        /// </summary>
        public Instruction VisualOrigin;

        public Instruction VisualTarget;

        /// <summary>
        /// True iff wire should be rendered.
        /// </summary>
        public abstract bool ShouldBeVisible();

        public abstract void ResetVisualLinkPoints();

        /// <summary>
        /// One rendering object per wire for its whole lifetime; Hide clears it without detaching
        /// the wire.
        /// </summary>
        public readonly UI.WireUI WireUI = new UI.WireUI();

        public abstract Scope WireScope();


        protected AbstractWire()
        {
        }

        
        public void Hide() 
        {
            WireUI.Clear();
        }

        /// <summary>
        /// Hands this wire to the WireManager for a scheduled update instead of redrawing it here.
        /// </summary>
        public void ScheduleUpdate()
        {
            AppManager.Instance.WireManager.ScheduleUpdate(this);
        }
        
    }

    public class Wire : AbstractWire
    {
        private Instruction originInstruction;
        private Instruction targetInstruction;

        /// <summary>
        /// True when the target lies in a scope owned by the origin; such wires are kept out of the
        /// origin's next-wire list.
        /// </summary>
        public bool IsInnerWire;

        public Wire(Instruction origin, Instruction target)
        {
            // Both ends are dereferenced below, so a null end is rejected before any link is made.
            if (origin == null || target == null)
            {
                throw new ArgumentException("null origin or target: " + origin + "->" + target);
            }

            originInstruction = origin;
            targetInstruction = target;

            // Computed only after both fields are set, because CalcIsInnerWire reads them.
            IsInnerWire = CalcIsInnerWire();

            if (!IsInnerWire)
            {
                originInstruction.InternalAddToNextWires(this);
            }

            // The target holds a single previous wire, so a new wire to an already wired target
            // replaces that reference.
            targetInstruction.PreviousWire = this;

            OnPostAdded();
        }

        public override void ResetVisualLinkPoints() 
        {
            VisualOrigin = Origin;
            VisualTarget = Target;
        }

        public override Scope WireScope()
        {
            return Target.View.VisualScope();
        }

       

        public override bool ShouldBeVisible()
        {
            // wires between blocks in different scope don't exist *at the moment*
            // this may change in the future if entire scopes can be collapsed: then wires need to be rendered between origin and current scope
            if (Origin.View.ParentTransform() != Target.View.ParentTransform()
                && !IsInnerWire)
            {
                return false;
            }

            // Coinciding visual endpoints would give a zero-length wire.
            if (VisualOrigin == VisualTarget)
            {
                return false;
            }

            return true;
        }

     

        private void ClearUIPart()
        {
            WireUI.Clear();
        }

        private void OnPostAdded()
        {
            AppManager.Instance.WireManager.OnPostAdded(this);
        }

        private void OnPostRemoved()
        {
            ClearUIPart();
            AppManager.Instance.WireManager.OnPostRemoved(this);
        }

        private void OnPostMoved()
        {
            ResetVisualLinkPoints();
            ScheduleUpdate();
        }

        /// <summary>
        /// The old inner flag decides the removal because it decided the earlier registration. The
        /// flag is then recomputed for the new pair before re-registering.
        /// </summary>
        public Instruction Origin
        {
            get { return originInstruction; }
            set
            {
                if (!IsInnerWire)
                {
                    originInstruction.InternalRemoveFromNextWires(this);
                }

                originInstruction = value;

                IsInnerWire = CalcIsInnerWire();

                if (!IsInnerWire)
                {
                    originInstruction.InternalAddToNextWires(this);
                }

                OnPostMoved();
            }
        }

        public Instruction Target
        {
            get { return targetInstruction; }
            set
            {
                // The old target drops its back reference first. The origin entry is removed and
                // re-added even though the origin stays, because the inner flag can change with
                // the new target.
                targetInstruction.PreviousWire = null;

                if (!IsInnerWire)
                {
                    originInstruction.InternalRemoveFromNextWires(this);
                }

                targetInstruction = value;


                IsInnerWire = CalcIsInnerWire();

                if (!IsInnerWire)
                {
                    originInstruction.InternalAddToNextWires(this);
                }

                targetInstruction.PreviousWire = this;

                OnPostMoved();
            }
        }

        /// <summary>
        /// Example: a target whose ContainingScope is owned by the origin makes an inner wire,
        /// while a target with no containing scope never does.
        /// </summary>
        private bool CalcIsInnerWire()
        {
            return targetInstruction.ContainingScope != null &&
                   targetInstruction.ContainingScope.OwningInstruction == originInstruction;
        }

        /// <summary>
        /// Undoes the constructor's links. Afterwards both ends are null, so Origin, Target,
        /// WireScope and ShouldBeVisible can no longer be used on this wire.
        /// </summary>
        public void InternalRemove()
        {
            targetInstruction.PreviousWire = null;

            if (!IsInnerWire)
            {
                originInstruction.InternalRemoveFromNextWires(this);
            }

            targetInstruction = null;
            originInstruction = null;

            OnPostRemoved();
        }
    }
}
