/*
 * Draws a loop block whose body scope is laid out on an InnerCanvas between an upper and a lower
 * frame. Awake loads the frame sprites; Initialize hands the inner canvas, ghost and wire parents
 * to the body scope view and tags the canvas with its Scope. Each collider update places the five
 * snap colliders the factory created for loops relative to the container's main box collider, and
 * the inner canvas is resized to the span of its content. Masking of the inner canvas is toggled
 * by adding or destroying a Mask component.
 */
using Model;
using UnityEngine;
using Managers;
using Utils;

namespace Views{
	public class LoopInstructionBlockView : StretchableInstructionBlockView {
		private RectTransform upperLoopGhostRT; // Used to set the size of the ghost between LoopScopeView and LoopInstructionBlockView
		private RectTransform middleLowerLoopGhostRT; // Used to set the size of the ghost between LoopScopeView and LoopInstructionBlockView
		public RectTransform InnerCanvas;
		public RectTransform GhostParent;
		public RectTransform WireParent;

		/// Defines the legit width of the part of the loop which is in front. The imageborders include visual breathing space
		public override float FrontBlockWidth {
			// Fixed width of the front part, used in MinWidth and as the loop's front extent.
			get { return 80f; }
		}

		public override float BackBlockWidth {
			get { return this.BaseVisualSizeX; }
		}

		public override Vector4 Border () {
			return new Vector4 (35f, 18f, 35f, 25f);
		}
		public override Vector4 BorderOffset () {
			return new Vector4 (20f, 0f, 20f, 0f);
		}

		public Model.LoopInstruction LoopInstruction {
			get { return (Model.LoopInstruction)this.Instruction; }
		}

		public ScopeView BodyScopeView {
			get { return this.LoopInstruction.LoopScope.View; }
		}
			
		public override ScopeView ActiveScopeView {
			get { return this.BodyScopeView; }
		}

		public override RectTransform ViewForScope(Model.Scope scope) {
			return this.InnerCanvas;
		}

		protected override void Awake () {
			base.Awake ();
			SpriteManager manager = AppManager.Instance.SpriteManager;
			this.upperArrowNormal = manager.Load("LoopUpperFrame", BaseSpriteManager.use4x);
			this.upperArrowHightlight = manager.Load("LoopUpperFrameHighlight", BaseSpriteManager.use4x);
			this.upperArrowDisabled = manager.Load("LoopUpperFrameDisabled", BaseSpriteManager.use4x);
			this.upperArrowHightlightDisabled = manager.Load("LoopUpperFrameHighlightDisabled", BaseSpriteManager.use4x);

			this.lowerArrowNormal = manager.Load("LoopLowerFrame", BaseSpriteManager.use4x);
			this.lowerArrowHightlight = manager.Load("LoopLowerFrameHighlight", BaseSpriteManager.use4x);
			this.lowerArrowDisabled = manager.Load ("LoopLowerFrameDisabled", BaseSpriteManager.use4x);
			this.lowerArrowHightlightDisabled = manager.Load("LoopLowerFrameHighlightDisabled", BaseSpriteManager.use4x);
		}

		public override void Initialize (BlockViewContainer blockViewContainer, Model.Instruction instruction) {
			// base.Initialize runs with MinWidth 80 + 220 + 220 = 520; afterwards MinWidth is
			// recomputed as 300 plus BackBlockWidth, which reads BaseVisualSizeX.
			this.MinWidth = FrontBlockWidth + 220f + 220f;
			base.Initialize (blockViewContainer, instruction);
			this.MinWidth = FrontBlockWidth + 220f + this.BackBlockWidth;
            // BodyScopeView comes from LoopInstruction.LoopScope.View, so the instruction must be
            // a LoopInstruction whose loop scope already has a view when Initialize is called.
            BodyScopeView.InnerCanvas = this.InnerCanvas;
            BodyScopeView.GhostParent = this.GhostParent;
            BodyScopeView.WireParent = this.WireParent;
            BodyScopeView.ScopeClickHandler = this.InnerCanvas.GetComponent<ScopeClickHandler>();
			// The InnerCanvas component is given the body scope so the canvas object can be mapped
			// back to its Scope.
			this.InnerCanvas.gameObject.AddComponent<InnerCanvas>();
			this.InnerCanvas.gameObject.GetComponent<InnerCanvas>().Scope = this.BodyScopeView.Scope;
		}

		protected override void UpdateCollidersInternal (float sizeX, float sizeY) {
			base.UpdateCollidersInternal (sizeX, sizeY);
			// The container's first Collider2D is expected to be a BoxCollider2D; the cast throws
			// otherwise.
			BoxCollider2D collider = (BoxCollider2D)this.BlockViewContainer.GetComponent<Collider2D> ();
			
			float loopingWidth = collider.size.x;
			float halfSizeX = collider.size.x * 0.5f;

			float colliderWidth = 87.5f;

			float frontAndBottomHeight;
			frontAndBottomHeight = this.UpperArrowContainer.sizeDelta.y + this.SecondaryContainerTransform.sizeDelta.y + this.LowerArrowContainer.sizeDelta.y;
			// Example: upper 40, secondary 30 and lower 50 give a total of 120 and a vertical
			// offset of 40 - 60 = -20, shared by the left, right and outer-left colliders.
			float firstAreaDelta = this.UpperArrowContainer.sizeDelta.y - frontAndBottomHeight * 0.5f;  

			BoxCollider2D leftSnapCollider = this.BlockViewContainer.GetSnapCollider (BlockViewContainer.ColliderDesignation.Left) as BoxCollider2D;
			// Example with main collider width 600, offset 0 and secondary width 100: the left
			// collider is centred at x = -(300 + 50) = -350 and is 140 wide.
			leftSnapCollider.offset = new Vector2 (
				collider.offset.x - (halfSizeX + (this.SecondaryContainerTransform.sizeDelta.x * 0.5f)),
				firstAreaDelta
			);
			leftSnapCollider.size = new Vector2 (140f, frontAndBottomHeight);

			BoxCollider2D rightSnapCollider = this.BlockViewContainer.GetSnapCollider (BlockViewContainer.ColliderDesignation.Right) as BoxCollider2D;
			// With the same numbers the right collider is centred at x = 70 + 50 = 120 and is 600
			// + 140 - 100 = 640 wide.
			rightSnapCollider.offset = new Vector2 (
				collider.offset.x + 70f + (this.SecondaryContainerTransform.sizeDelta.x * 0.5f),
				firstAreaDelta
			);
			rightSnapCollider.size = new Vector2 (loopingWidth + 140f - this.SecondaryContainerTransform.sizeDelta.x, frontAndBottomHeight);
			
			BoxCollider2D insideLeftSnapCollider = this.BlockViewContainer.GetSnapCollider (BlockViewContainer.ColliderDesignation.InsideLeft) as BoxCollider2D;
			// Both inside colliders are centred at half the main collider's height below its
			// offset and span its full height; with the same numbers inside-left sits at x = -(300
			// - 100) = -200 and inside-right at x = 300 - 201.25 = 98.75.
			insideLeftSnapCollider.offset = new Vector2 (
				collider.offset.x - (halfSizeX - this.SecondaryContainerTransform.sizeDelta.x),
				-collider.size.y * 0.5f
			);
			insideLeftSnapCollider.size = new Vector2 (colliderWidth, collider.size.y);

			BoxCollider2D insideRightSnapCollider = this.BlockViewContainer.GetSnapCollider (BlockViewContainer.ColliderDesignation.InsideRight) as BoxCollider2D;
			insideRightSnapCollider.offset = new Vector2 (
				collider.offset.x + (halfSizeX - 201.25f),
				-collider.size.y * 0.5f
			);
			insideRightSnapCollider.size = new Vector2 (175f, collider.size.y);

			BoxCollider2D outerLeftSnapCollider = this.BlockViewContainer.GetSnapCollider (BlockViewContainer.ColliderDesignation.OuterLeft) as BoxCollider2D;
			// Size is set before offset because the offset uses the new width to align the
			// collider's left edge with the main collider's left edge.
			outerLeftSnapCollider.size = new Vector2 (this.VisualSizeX - 140f, this.VisualSizeY);
			outerLeftSnapCollider.offset = new Vector2 (
			    collider.offset.x - halfSizeX + (outerLeftSnapCollider.size.x * 0.5f),
			    firstAreaDelta
			    );

			// new: mask canvases only while dragging
			if (AppManager.Instance.FeatureManager.FeatureIsEnabled(FeatureManager.Feature.ONLY_MASK_CANVASES_ON_DRAG))
			{
				// With the feature on, every collider update turns masking off for the inner
				// canvas.
				this.EnableCanvasMasking(false);
			}
		}
		protected override void ConfigureGhostSize() {
			this.ghostRectTransform.sizeDelta = new Vector2 (this.VisualSizeX, this.VisualSizeY);
			// The ghost needs children named "Upper" and "MiddleLower"; they are looked up once
			// and cached.
			if (upperLoopGhostRT == null) this.upperLoopGhostRT = ghostRectTransform.FindChild("Upper") as RectTransform;
			if (middleLowerLoopGhostRT == null) this.middleLowerLoopGhostRT = this.ghostRectTransform.FindChild("MiddleLower") as RectTransform;
			this.upperLoopGhostRT.sizeDelta = new Vector2(0, this.UpperArrowContainer.sizeDelta.y);
			this.middleLowerLoopGhostRT.sizeDelta = new Vector2(0, this.SecondaryContainerTransform.sizeDelta.y + this.LowerArrowContainer.sizeDelta.y);
		}

		public override void SetDisabledOverlay(bool isVisible) {
			base.SetDisabledOverlay(isVisible);
			// Besides this view, only the first inner instruction of the visible scope gets the
			// overlay change here.
			Scope scope = ScopeOwningInstruction.VisibleScope;
			if (scope.FirstInnerInstruction != null && scope.FirstInnerInstruction.View != null )
			{
				scope.FirstInnerInstruction.View.SetDisabledOverlay( isVisible );
			}
		}

		protected override void UpdateInnerCanvas(float minY, float maxY) {
			// Example: minY 0, maxY 500, BaseVisualSizeY 200 and shrink 20 give a canvas 280 high,
			// centred at world y 250.
			float canvasVerticalSize = maxY - minY - this.BaseVisualSizeY - this.shrinkInnerCanvasBy;

            this.InnerCanvas.sizeDelta = new Vector2(this.InnerCanvas.sizeDelta.x, canvasVerticalSize);
            this.InnerCanvas.position = new Vector2(this.InnerCanvas.position.x, (maxY + minY) * 0.5f);
            // Assigning a Vector2 to position sets world z to 0, so local z is reset afterwards.
            InnerCanvas.AdjustLocalPositionZ(0);
        }

		protected override void GetActiveCanvasWorldCorners (out Vector3[] worldCorners) {
			// GetWorldCorners fills a four-element array.
			worldCorners = new Vector3[4];
			this.InnerCanvas.GetWorldCorners(worldCorners);
		}

		/// <summary>
		/// The flag makes repeated calls with the same value no-ops, so a Mask is added only after
		/// masking was off and destroyed only after it was on; Destroy removes the component at the
		/// end of the frame.
		/// </summary>
		bool maskingIsEnabled = true;
		public override void EnableCanvasMasking (bool isEnabled) {
			if (maskingIsEnabled == isEnabled) return;
			maskingIsEnabled = isEnabled;

			if (isEnabled) {
				this.InnerCanvas.gameObject.AddComponent<UnityEngine.UI.Mask>();
				var mask = this.InnerCanvas.GetComponent<UnityEngine.UI.Mask>();
				mask.showMaskGraphic = true;
			} else {
				GameObject.Destroy(this.InnerCanvas.gameObject.GetComponent<UnityEngine.UI.Mask>());
			}
		}
	}
}
