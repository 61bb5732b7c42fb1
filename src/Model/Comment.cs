/*
 * Models a comment in a program, identified by an id, with text and a color. A comment either sits
 * loose on the programming canvas or belongs to a scope of an instruction. A change of parent goes
 * through InternalSetContainingScope, which detaches the comment from its old scope, stores the
 * new one and moves the view to match. Accommodation asks the owning block view to make room for
 * the comment unless it is suspended.
 */
using System;
using System.Reflection;
using Bluetooth;
using EV3Programs;
using EV3Programs.Representation;
using LEGO.WelraLor.Logger;
using UnityEngine;

namespace Model
    {
    public class Comment
        {
        public Comment (string id)
            {
            Id = id;
            }

		private static ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		public Views.CommentView View { get; set;}
		public string Text { get; set;}
		public CommentColor Color { get; set;}

        bool accommodatesAreSuspended = false;

        /// <summary>
        /// With no scope the view moves to the programming canvas. Otherwise it moves to the part
        /// of the owning instruction's view that belongs to this scope. The cast throws if that
        /// view is not a StretchableInstructionBlockView.
        /// </summary>
        private void OnPostParentChange ()
            {
            // Update if we have view
            if (View != null)
                {
                Transform transform;
                if (ContainingScope == null)
                    {
                    transform = Managers.AppManager.ProgrammingBlockCanvas;
                    }
                else
                    {
                    var instView = (Views.StretchableInstructionBlockView) ContainingScope.OwningInstruction.View;
                    transform = instView.ViewForScope(ContainingScope);
                    }
                View.SetParentTransform(transform);
                }
            }

            /// <summary>
            /// Load only copies the text and color and refreshes any view. It leaves the containing
            /// scope as it is.
            /// </summary>
            public void Load(Persistence.Comment spec)
            {
            Text = spec.text;
            Color = spec.color;

            if (View != null)
                {
                View.UpdateUI();
                }
            }

        /// <summary>
        /// Suspension is a single flag, not a count, so one EndSuspendingAccommodation cancels any
        /// number of starts.
        /// </summary>
        public void StartSuspendingAccommodation ()
            {
            accommodatesAreSuspended = true;
            }

        public void EndSuspendingAccommodation ()
            {
            if (accommodatesAreSuspended)
                {
                accommodatesAreSuspended = false;
                }
            }

        /// <summary>
        /// Nothing happens while accommodation is suspended, while the comment is loose, or when
        /// the owning view is not stretchable.
        /// </summary>
        public void AccommodateInParent ()
            {
           if (accommodatesAreSuspended)
                {
                return;
                }

            if (ContainingScope != null)
                {
                var instView = ContainingScope.OwningInstruction.View as Views.StretchableInstructionBlockView;
                if (instView != null)
                    {
                    instView.AccommodateComment(View);
                    }
                }
            }

        public string Id { get; private set; }

        public Scope ContainingScope { get; private set; }

        public void SetToLooseInnerOf (Scope scope)
            {
            if (Managers.AppManager.Instance.FeatureManager.FeatureIsEnabled(FeatureManager.Feature.DEBUG_MODEL))
                {
                logger.Debug("SetToLooseInnerOf - " + this + " - of " + scope.OwningInstruction);
                }

            // A null scope is rejected with an ArgumentException.
            if (scope == null)
                {
                throw new ArgumentException("scope=" + scope);
                }

            // += Scope adopts Comment...
            scope.InternalAdoptComment(this);
            }


        /// <summary>
        /// When the comment is already loose, the equality check in InternalSetContainingScope
        /// makes this a no-op.
        /// </summary>
        public void DisconnectFromContainingScope ()
            {
            // Do nothing if not connected
            InternalSetContainingScope(null);
            }

        public void InternalSetContainingScope (Scope scope)
            {
            // Setting the same scope again returns early, so there is no disown and no view move.
            if (ContainingScope == scope)
                {
                return;
                }

            // Check for nullity and disconnect from old parent
            if (ContainingScope != null)
                {
                // The old scope disowns the comment while ContainingScope still points to it. The
                // new scope is stored only after that, and the view is moved last.
                ContainingScope.InternalDisown(this);
                }

            ContainingScope = scope;
                        
            OnPostParentChange();
            }

        /// <summary>
        /// Returns null for a loose comment.
        /// </summary>
        public ScopeOwningInstruction ParentInstruction
            {
            get
                {
                return ContainingScope != null
                    ? ContainingScope.OwningInstruction
                    : null;
                }
            }


        }
    }
