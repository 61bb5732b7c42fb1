using UnityEngine;
using System;

using Messaging;
using Managers;
using UI;


using MonoBehaviour = UnityEngine.MonoBehaviour;

using Object = System.Object;

namespace Modi
{
    /// <summary>
    /// An extension to EditModus that is aware that
    /// one of its subclasses is the the DragModus.
    /// Then notification events are set off that a resize of the
    /// canvas can be performed by the CanvasContentSizeManager, so 
    /// that the boundaries of the work-area are adaptive to the content in
    /// the work-space.
    /// </summary>
    public abstract class DragBaseEditModus : EditModus
    {
        protected readonly CanvasContentSizeManager CanvasContentSizeManager;

        public DragBaseEditModus(CanvasContentSizeManager canvasContentSizeManager) : base()
        {
            this.CanvasContentSizeManager = canvasContentSizeManager;
        }

        /// <summary>
        /// Panning start is only announced when coming from a non-drag mode, so moves between drag
        /// modes don't re-fire it.
        /// </summary>
        public override void OnTransitionFrom(Modus prev) 
        {
            if (!(prev is DragBaseEditModus))
            {
                NotificationCenter.Instance.OnCanvasDidStartPanning(EventArgs.Empty);
            }
        }

        /// <summary>
        /// On leaving for a non-drag mode, overscroll is corrected before the panning-end notice so
        /// listeners see the final canvas.
        /// </summary>
        public override void OnTransitionTo(Modus next) 
        {
            if (!(next is DragBaseEditModus))
            {
                this.CanvasContentSizeManager.AdjustOverdragAndOverscroll();
                NotificationCenter.Instance.OnCanvasDidEndPanning(EventArgs.Empty);
            }
        }
    }
}
