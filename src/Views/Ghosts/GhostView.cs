/*
 * A drop preview for a block (a ghost) is placed to the left of, over, to the right of, or inside
 * a target block view. PlaceGhost records the target and the side, moves the transform according
 * to that side, and then reparents the ghost into the ghost container of the matching scope.
 * PlaceRelativeTo copies another ghost's target and side and adds a world-space offset. SetVisible
 * switches every Image captured at Awake. Both becoming visible and being placed while visible ask
 * the owning block view to recompute its wiring.
 */
using System;
using System.Linq;

using Managers;

using UnityEngine;
using UnityEngine.UI;

namespace Views.Ghosts
{
    public class GhostView : MonoBehaviour
    {
        // ViewBlock that owns this ghost
        public BlockView OwnerBlockView { get; set; }

        // All descendants Images of the game object
        // Used to temporarily disable the ghost when creating feedback
        public Image[] GhostImages { get; private set; }

        // Sprites of the underlying ghost
        // Used to check if we have to shut off the ghost of we are trying to overlap a brick just like it
        public Sprite[] GhostSprites { get; private set; }

        // View block that this ghost is a drop-in for
        public BlockView Target { get; private set; }

        // Through a certain side of given View block
        public GhostSide Side { get; private set; }

        // If this is the ghost that might be visible
        public bool IsVisible { get; private set; }

        // Bounds of the ghost's visual state
        public Rect VisualBounds
        {
            get
            {
                // The rect starts at the lower-left corner of the transform in world space, uses
                // the local width and height, and is shifted up by HTop for stretchable owners.
                var rt = transform as RectTransform;

                // position of the actual game object
                var pos = rt.TransformPoint(rt.rect.min);
                if (OwnerBlockView is StretchableInstructionBlockView)
                {
                    pos.y += (OwnerBlockView as StretchableInstructionBlockView).HTop;
                }

                return new Rect(pos.x, pos.y, rt.rect.width, rt.rect.height);
            }
        }

        private void Awake()
        {
            GhostImages = GetComponentsInChildren<Image>();
            // Sprites are snapshotted once at Awake, in the same order as GhostImages.
            GhostSprites = GhostImages.Select(gi => gi.sprite).ToArray();
        }

        // Make this ghost visible to the user
        public void SetVisible(bool visible)
        {
            // This early return stops repeated calls from raising extra rewiring requests.
            if (visible == IsVisible)
            {
                return;
            }

            IsVisible = visible;

            foreach (var image in GhostImages)
            {
                image.enabled = visible;
            }

            if (visible)
            {
                OwnerBlockView.MarkAsDirtyForWiring();
            }
        }

        public void PlaceGhost(BlockView target, GhostSide side)
        {
            Target = target;
            Side = side;

            switch (Side)
            {
                case GhostSide.Left:
                    HandleLeft();
                    break;
                case GhostSide.Replace:
                    HandleReplace();
                    break;
                case GhostSide.Right:
                    HandleRight();
                    break;
                case GhostSide.FirstInner:
                    HandleFirstInner();
                    break;
                case GhostSide.ScopeExit:
                    HandleScopeExit();
                    break;
                default:
                    // An unknown side throws after Target and Side have already been assigned but
                    // before any move or reparent.
                    throw new ArgumentOutOfRangeException();
            }

            // The ghost is reparented after it is positioned. SetParent keeps the world position
            // by default, so the placement survives the change of parent.
            SetCorrectGhostViewParent();

            if (IsVisible)
            {
                OwnerBlockView.MarkAsDirtyForWiring();
            }
        }

        public void PlaceRelativeTo(GhostView other, Vector3 delta)
        {
            Target = other.Target;
            Side = other.Side;

            // The offset is in world space, and unlike PlaceGhost this method does not ask the
            // owner to rewire.
            transform.position = other.transform.position + delta;
            SetCorrectGhostViewParent();
        }

        private void HandleLeft()
        {
            var noviPos = Target.Position();
            // The ghost is placed one owner width to the left of the target. For example, a target
            // at x 500 with VisualSizeX 120 gives x 380.
            noviPos.x -= OwnerBlockView.VisualSizeX;
            transform.position = noviPos;
        }

        private void HandleReplace()
        {
            transform.position = Target.Position();
        }

        private void HandleRight()
        {
            transform.position = Target.RightAttachPoint.position;
        }

        private void HandleFirstInner()
        {
            // FirstInner and ScopeExit require a StretchableInstructionBlockView target. With any
            // other target the `as` cast yields null, and the next line throws.
            var scopeBlockView = Target as StretchableInstructionBlockView;
            transform.position = scopeBlockView.InnerAttachPoint.position;
        }

        private void HandleScopeExit()
        {
            var scopeBlockView = Target as StretchableInstructionBlockView;
            var noviPos = scopeBlockView.InnerAttachPoint.position;
            // The ghost sits just inside the scope's closing part. For example, MaxX 900,
            // BackBlockWidth 60 and VisualSizeX 120 give x 720, while y comes from the inner
            // attach point.
            noviPos.x = scopeBlockView.MaxX - scopeBlockView.BackBlockWidth - OwnerBlockView.VisualSizeX;
            transform.position = noviPos;
        }

        protected void SetCorrectGhostViewParent()
        {
            if (Side == GhostSide.FirstInner || Side == GhostSide.ScopeExit)
            {
                var ProgramBlockView = Target as StretchableInstructionBlockView;
                transform.SetParent(ProgramBlockView.ActiveScopeView.GhostParent);
            }
            else
            {
                // Top-level instructions with no containing scope put their ghost under the
                // canvas-wide ghost parent. Otherwise the ghost goes into the active scope view of
                // the enclosing block.
                var scope = Target.Instruction.ContainingScope;
                if (scope == null)
                {
                    transform.SetParent(AppManager.Instance.CanvasContentSizeManager.CanvasGhostParent);
                }
                else
                {
                    var scopeSiv = (StretchableInstructionBlockView)scope.OwningInstruction.View;
                    transform.SetParent(scopeSiv.ActiveScopeView.GhostParent);
                }
            }

            // Making the ghost the last sibling draws it above the other children of its new
            // parent.
            transform.SetAsLastSibling();
        }
    }
}
