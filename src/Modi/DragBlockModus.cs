/*
 * An edit mode that is active while one canvas view is dragged by one pointer. OnEnter calls
 * StartSuspending on each selected block's instruction, turns off the colliders of the selection
 * and turns on dragging colliders for every pivot in the dragged block's snap group. OnLeave
 * undoes this for the selection. Each pointer move reparents the whole selection to the canvas
 * under the pointer, unless the snap group contains a start block, and then promotes the best snap
 * candidate. When the ONLY_MASK_CANVASES_ON_DRAG feature is on, canvas masking follows the current
 * container.
 */
using LEGO.WelraLor.Logger;
using Managers;
using Messaging;
using Model;
using UI;
using UnityEngine;
using Views;

namespace Modi
{
    public class DragBlockModus : EditModus
    {
        /// <summary>
        /// Set only in OnEnter, and only when the dragged view is a BlockView. It stays null
        /// otherwise, and OnLeave relies on that to skip the selection cleanup.
        /// </summary>
        private Snap.SnapGroup snapGroup;
        /// <summary>
        /// Pointer that started this drag. ForPointerId compares incoming pointer ids against it.
        /// </summary>
        private int dragPointerID;
        private SelectionManager selectManager;
        /// <summary>
        /// True when the ONLY_MASK_CANVASES_ON_DRAG feature is on. It gates every
        /// EnableCanvasMasking call in this class.
        /// </summary>
        private bool disableMasks;
        
        private static readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);

        public CanvasView DraggedView { get; private set; }

        /// <summary>
        /// The selection manager and the feature flag are read once here, so a feature change
        /// during the drag does not affect this instance.
        /// </summary>
        public DragBlockModus(CanvasView draggedView, int dragPointerID)
        {
            selectManager = AppManager.Instance.SelectionManager;
            DraggedView = draggedView;
            this.dragPointerID = dragPointerID;
            disableMasks = AppManager.Instance.FeatureManager.FeatureIsEnabled(FeatureManager.Feature.ONLY_MASK_CANVASES_ON_DRAG);
        }

        /// <summary>
        /// True only for the pointer that started this drag.
        /// </summary>
        public bool ForPointerId(int pointerId)
        {
            return pointerId == dragPointerID;
        }

        public override void OnEnter()
        {
            // Collider and snap setup happens only for block views. Other canvas views go straight
            // to the masking step.
            BlockView b = DraggedView as BlockView;
            if (b != null)
            {
                logger.Debug("Enabling dragging collider for " + b);

                // Stop all suspended block from being evaluted while performing instruction on the brick.
                // Then disable the colliders for the block and all sub bricks in the selection.
                // This is done so we can find which container we are hovering over. 
                foreach (CanvasView c in selectManager.Selection)
                {
                    BlockView block = c as BlockView;
                    if (block != null)
                    {
                        block.Instruction.StartSuspending();
                        block.BlockViewContainer.DisableAllColiders();
                    }

                    // This cast is checked separately from the BlockView cast, so a view that
                    // matches both gets both treatments.
                    StretchableInstructionBlockView subBlock = c as StretchableInstructionBlockView;
                    if (subBlock != null)
                    {
                        subBlock.EnableInnerInstructionsColliders(false);
                    }
                }
                
                // PrepareSnapGroup runs before Group is read so the group is built for this drag.
                // Dragging colliders then go on for every pivot's container in it.
                b.Snap.PrepareSnapGroup();
                snapGroup = b.Snap.Group;
                foreach (Snap p in snapGroup.AllPivots)
                {
                    p.BlockView.BlockViewContainer.EnableDraggingCollider(true);
                }
            }

            // Enable masking for drag & drop
            if (disableMasks
                && DraggedView.ParentTransform().gameObject !=
                AppManager.Instance.GUIManager.ProgrammingCanvasContent)
            {
                // Skipped when the parent is the top-level programming canvas content. Otherwise
                // masking is turned on for the nearest StretchableInstructionBlockView on the
                // parent or above it.
                DraggedView.ParentTransform()
                    .GetComponentInParent<StretchableInstructionBlockView>()
                    .EnableCanvasMasking(true);
            }
        }

        public override void OnLeave()
        {
            BlockView b = DraggedView as BlockView;
            if (b != null)
            {
                logger.Debug("Disabling dragging collider for " + b);
            }

            // The snap group is non-null only if OnEnter took the block branch, so a non-block
            // drag leaves colliders and suspension untouched.
            if (snapGroup != null)
            {
                // Disable dragging colliders
                foreach (CanvasView c in selectManager.Selection)
                {
                    StretchableInstructionBlockView stretchableBlockView = c as StretchableInstructionBlockView;
                    if (stretchableBlockView != null)
                    {
                        // Re-enable colliders for stretchable blocks
                        stretchableBlockView.EnableInnerInstructionsColliders(true);
                    }

                    BlockView block = c as BlockView;
                    if (block != null)
                    {
                        block.BlockViewContainer.EnableDraggingCollider(false);
                        // Pairs with StartSuspending in OnEnter for the same selection.
                        block.Instruction.EndSuspending();
                    }
                }
            }

            // Disable masking for drag & drop
            if (disableMasks
                && DraggedView.ParentTransform().gameObject !=
                AppManager.Instance.GUIManager.ProgrammingCanvasContent)
            {
                // Uses the parent at the time of leaving, which the pointer handler may have
                // changed since OnEnter.
                DraggedView.ParentTransform()
                    .GetComponentInParent<StretchableInstructionBlockView>()
                    .EnableCanvasMasking(false);
            }
        }

        public override EditModus HandlePointerDownEvent(int touchCount, Vector2 p1, Vector2 p2)
        {
            return this; // no-op during drag
        }

        public override EditModus HandlePointerEvent(int touchCount, Vector2 p1, Vector2 p2)
        {
            BlockView b = DraggedView as BlockView;
            Instruction instruction = b != null ? b.Instruction : null;
            // For a non-block view, b == null short-circuits, so snapGroup, which is null then, is
            // never read.
            if (b == null || !snapGroup.ContainsStart) // Blocks in a snap group with a starting block are not moved
            {
                GameObject newPossibleContainer =
                    AppManager.Instance.GUIManager.GetCanvasAtPosition(p1, instruction);
                // Reparenting and moving the mask happen only when the container under the pointer
                // differs from the current parent.
                if (DraggedView.ParentTransform() != newPossibleContainer.transform)
                {
                    // Remove masking from the old container
                    if (disableMasks 
                        && DraggedView.ParentTransform().gameObject != AppManager.Instance.GUIManager.ProgrammingCanvasContent)
                    {
                        // Masking is turned off on the old parent's stretchable ancestor before
                        // the views move.
                        DraggedView.ParentTransform()
                            .GetComponentInParent<StretchableInstructionBlockView>()
                            .EnableCanvasMasking(false);
                    }

                    // Add masking to the new container
                    if (disableMasks
                        && newPossibleContainer != AppManager.Instance.GUIManager.ProgrammingCanvasContent)
                    {
                        newPossibleContainer.GetComponentInParent<StretchableInstructionBlockView>()
                            .EnableCanvasMasking(true);
                    }

                    // Every selected view is reparented, not only the dragged one, so the
                    // selection moves as a group.
                    foreach (CanvasView view in AppManager.Instance.SelectionManager.Selection)
                    {
                        view.SetParentTransform(newPossibleContainer.transform);
                    }
                }
            }

            if (b != null)
            {
                // Runs on every move, even when a start-block group is not reparented.
                b.Snap.PromoteBestCandidateToSnapTarget(true);
            }
            return this;
        }

        public override EditModus HandlePointerUpEvent(int touchCount, Vector2 p1, Vector2 p2)
        {
            // Returning this keeps the mode active after release, so OnLeave's cleanup runs only
            // when this mode is replaced.
            return this; // have to wait for more to happen (animation of bounding)
        }
    }
}
