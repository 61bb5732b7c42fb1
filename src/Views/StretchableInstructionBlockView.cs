/*
 * Sizes and places a block view made of an outer shell and an inner canvas that stretches to hold
 * other blocks. It keeps two sets of bounds, both measured from the block's position: committed
 * ones (Width, HTop, HBot) and visual ones that change live during a resize. Only
 * CommitVisualResize copies the visual values into the committed ones, and ResetVisualResize rolls
 * the view back to them. DoVisualResize does the work: it clamps the requested rect to the inner
 * blocks and the minimum container heights, resizes the arrow containers and the inner canvas,
 * shifts the inner instructions, and can push nearby blocks, comments and enclosing scopes out of
 * the way. Push state is held per direction in four arrays indexed by PushDir. The Accommodate
 * methods build a rect around instructions, ghosts or comments plus margins and send it down the
 * same resize path.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Model;
using Managers;
using Utils;
using Object = UnityEngine.Object;

namespace Views
{
	/// <summary>
	/// Corresponds most closely to a sensor-style instruction (such as repeats). These have an outside surface
	/// which is present at all zooms, and a secondary container which expands to allow more blocks to fit in. 
	/// </summary>
	public abstract partial class StretchableInstructionBlockView : InstructionBlockView, IResizable
	{
	    /// <summary>
	    /// Inner children are positioned relative to this point (see ToRelativePositionForChild and
	    /// ToAbsolutePositionForChild).
	    /// </summary>
	    public RectTransform InnerAttachPoint;                  // The point where the front of the inner wire is positioned
        public WireStart InnerStartWireTerminal;
        public WireEnd InnerEndWireTerminal;

        public RectTransform MainContainerTransform;
        public RectTransform SecondaryContainerTransform;
        public RectTransform UpperArrowContainer;
        public RectTransform LowerArrowContainer;
        public Image SecondaryDisabledOverlay;
        /// <summary>
        /// Set in Initialize from this transform. Its sizeDelta.y is the height of the shell strip
        /// below the position line, which DoVisualResize uses as the top of the lower arrow
        /// container.
        /// </summary>
        protected RectTransform rectTransform;
	    public RectTransform DotStripAnimationSmallRectTransform;

        /// <summary>
        /// Arrow images and the four sprites for each arrow. SetHighlight and SetDisabledOverlay
        /// choose among them by the highlight × disabled combination.
        /// </summary>
        protected Image upperArrowImage;
        protected Sprite upperArrowNormal;
        protected Sprite upperArrowHightlight;
        protected Sprite upperArrowDisabled;
        protected Sprite upperArrowHightlightDisabled;

        protected Image lowerArrowImage;
        protected Sprite lowerArrowNormal;
        protected Sprite lowerArrowHightlight;
        protected Sprite lowerArrowDisabled;
        protected Sprite lowerArrowHightlightDisabled;
        /// <summary>
        /// Set at the end of Initialize. Until then the MinWidth setter only stores the value and
        /// does not resize.
        /// </summary>
        private bool initDone;
        private float minWidth;
        private int layerMask;
        /// <summary>
        /// Created and destroyed by EnableResizeButtons, so it is non-null only while the block is
        /// highlighted.
        /// </summary>
        protected BlockResizer resizer;
        /// <summary>
        /// Null means stale. InnerBlocksBounds fills it lazily, and every resize or child removal
        /// clears it so the next read recalculates.
        /// </summary>
        private Rect? innerBlocksBoundsCache;

        // COMPUTED PROPERTIES

        public Vector3 InnerAttachPosition() { return InnerAttachPoint.position; }

        /// <summary>
        /// Null when the instruction is not a ScopeOwningInstruction.
        /// </summary>
        public ScopeOwningInstruction ScopeOwningInstruction => Instruction as ScopeOwningInstruction;

	    /// <summary>
	    /// The base class sizes, which cover only the front shell. This class overrides VisualSizeX
	    /// and VisualSizeY to mean the whole stretched width and height.
	    /// </summary>
	    public float BaseVisualSizeX => base.VisualSizeX;
        public float BaseVisualSizeY => base.VisualSizeY;

	    public abstract float FrontBlockWidth { get; }
		public abstract float BackBlockWidth { get; }

		/// <summary>
		/// Per-side grab margins for HitCorrect, which doubles them. There x is left, y is bottom,
		/// z is right and w is top.
		/// </summary>
		public virtual Vector4 Border() { return Vector4.one; }
	    public virtual Vector4 BorderOffset() { return Vector4.zero; }

		public abstract ScopeView ActiveScopeView { get; }

		public abstract RectTransform ViewForScope(Scope scope);

        /// <summary>
        /// DoVisualResize never lets the upper container shrink below UpperContainerMinHeight above
        /// the position line, nor the lower one below LowerContainerMinHeight under the shell
        /// strip.
        /// </summary>
        public virtual float UpperContainerMinHeight => 106.0f;
        public virtual float LowerContainerMinHeight => 46.0f;

        public virtual float UpperContainerInset => 0.0f;
        public virtual float LowerContainerInset => 2.0f;

        /// <summary>
        /// Margins kept between the inner canvas edge and inner blocks. They shape the inner
        /// collider and pad every rect in the Accommodate path.
        /// </summary>
        public virtual float InnerCanvasMarginTop => 20.0f;
        public virtual float InnerCanvasMarginBot => 8.0f;
        public virtual float InnerCanvasMarginLeft => 40.0f;
        public virtual float InnerCanvasMarginRight => 40.0f;

	    public float MinWidth
	    {
		    get { return minWidth; }
		    // Raising the minimum above the current committed width grows and commits at once,
		    // with pushing. Example: width 200 and MinWidth set to 250 gives a resize to
		    // MinX..MinX+250. A lower minimum never shrinks the block.
		    protected set
		    {
				minWidth = value;
			    if (initDone && MinWidth > MaxX - MinX)
			    {
				    DoVisualResize(Rect.MinMaxRect(MinX, MinY, MinX + MinWidth, MaxY), true, false);
				    CommitVisualResize();
			    }
		    }
	    }

		public float MinHeight => 0.0f;

	    public override float VisualSizeX => VisualWidth;
	    public override float VisualSizeY => VisualHeight;
	    public override Rect Bounds => Rect.MinMaxRect(MinX, MinY, MaxX, MaxY);
	    public override Rect VisualBounds => Rect.MinMaxRect(VisualMinX, VisualMinY, VisualMaxX, VisualMaxY);

        /// <summary>
        /// Committed bounds. Position() is the main-street line: HTop extends above it and HBot
        /// below it. Example: position y 100, HTop 106, HBot 80 gives MinY 20 and MaxY 206.
        /// </summary>
        public float MinX { get { return Position().x; } protected set { } }
	    public float MinY { get { return Position().y - HBot; } protected set { } }
	    public float MaxX { get { return Position().x + Width; } protected set { } }
        public float MaxY { get { return Position().y + HTop; } protected set { } }
	    /// <summary>
	    /// The same layout, read from VisualPosition and the live visual sizes.
	    /// </summary>
	    public float VisualMinX { get { return VisualPosition().x; } protected set { } }
	    public float VisualMinY { get { return VisualPosition().y - VisualHBot; } protected set { } }
	    public float VisualMaxX { get { return VisualPosition().x + VisualWidth; } protected set { } }
	    public float VisualMaxY { get { return VisualPosition().y + VisualHTop; } protected set { } }

        public float Height => HTop + HBot;
        public float Width { get; private set; }
        public float HTop { get; private set; }
        public float HBot { get; private set; }

        public float VisualHeight => VisualHTop + VisualHBot;
        public float VisualWidth { get; private set; }
        public float VisualHTop { get; private set; }
        public float VisualHBot { get; private set; }

        /// <summary>
        /// VisualMinY + VisualHBot equals VisualPosition().y, so each shell block spans
        /// BaseVisualSizeY downward from the position line. The front block is flush with the left
        /// edge and the back block with the right edge.
        /// </summary>
        public Rect FrontBlockVisualBounds => new Rect(VisualMinX, VisualMinY + VisualHBot - BaseVisualSizeY, FrontBlockWidth, BaseVisualSizeY);
	    public Rect BackBlockVisualBounds => new Rect(VisualMaxX - BackBlockWidth, VisualMinY + VisualHBot - BaseVisualSizeY, BackBlockWidth, BaseVisualSizeY);

	    /// <summary>
	    /// Each array has one slot per PushDir. CurrentPushing holds the views being offset.
	    /// PushingCreatedAWire holds instructions whose previous link became a wire.
	    /// CurrentResizing holds enclosing views being stretched. PushHitCoordinate holds the edge
	    /// value where pushing began.
	    /// </summary>
	    private List<CanvasView>[] CurrentPushing = new List<CanvasView>[4];
	    private List<Instruction>[] PushingCreatedAWire = new List<Instruction>[4];
	    private List<StretchablePush>[] CurrentResizing = new List<StretchablePush>[4];
	    private float[] PushHitCoordinate = new float[4];

	    protected readonly float shrinkInnerCanvasBy = 10;

	    // METHODS
	    public Vector3 ToRelativePositionForChild(Vector3 absolutePos)
	    {
		    return absolutePos - InnerAttachPoint.position;
	    }

        public Vector3 ToAbsolutePositionForChild(Vector3 relativePos)
		{
			return relativePos + InnerAttachPoint.position;
		}

		/// <summary>
		/// Handles on a left corner (negative x) sit 18 units further left; all others sit 18 units
		/// further right.
		/// </summary>
		public virtual Vector3 ResizeButtonOffset(Vector2 corner) {
			return new Vector3(corner.x < 0 ? -18.0f : 18.0f, 0, 0);
		}

        // ABSTRACT METHODS
        protected abstract void UpdateInnerCanvas(float minY, float maxY);
        protected virtual void UpdateOutline() { }
	    /// <summary>
	    /// The default fills fixed zero and one corners. Subclasses replace this with real canvas
	    /// corners.
	    /// </summary>
	    protected virtual void GetActiveCanvasWorldCorners(out Vector3[] worldCorners)
	    {
		    worldCorners = new Vector3[4] {Vector3.zero, Vector3.zero, Vector3.one, Vector3.one};
	    }

        // PUSHING ENUM
        private enum PushDir
        {
            Right = 0,
            Left = 1,
            Up = 2,
            Down = 3
        }

		/// <summary>
		/// One enclosing stretchable being stretched by a push. It records whether its Y should
		/// follow the push, and its Y when the push began so that offsets and resets can work out
		/// yDelta.
		/// </summary>
		private class StretchablePush
		{
			public StretchableInstructionBlockView View;
			public bool AlsoMoveY;
			public float StartY;

			public StretchablePush(StretchableInstructionBlockView View, bool AlsoMoveY, float y)
			{
				this.View = View;
				this.AlsoMoveY = AlsoMoveY;
				StartY = y;
			}
		}

        // PUSHING FLAG CHECKER
	    private bool IsPushing(PushDir dir) { return CurrentPushing[(int) dir].Count != 0 || CurrentResizing[(int) dir].Count != 0; }

        // LIFE CYCLE
        protected virtual void Awake()
        {
            // Each arrow's image is the first Image found under its container.
            upperArrowImage = UpperArrowContainer.GetComponentInChildren<Image>();
            lowerArrowImage = LowerArrowContainer.GetComponentInChildren<Image>();
        }

        protected override void Start()
        {
            // Bit mask of the "InstructionShape" layer, built from that layer's index.
            layerMask = 1 << LayerMask.NameToLayer("InstructionShape");
            base.Start();

            // Measuring runs after base.Start, and the main container is then reset to the mode
            // width and the background sprite's height.
            UpdateMinMaxFromUnityObjects();
            MainContainerTransform.sizeDelta = new Vector2(this.BlockModeView.BlockModeWidth, SpriteManager.SpriteHeight(BackgroundImage.sprite));
            UpdateColliders();
        }

        public override void Initialize(BlockViewContainer instructionView, Instruction instruction)
		{
			// The per-direction lists are allocated here, so IsPushing and every push method need
			// Initialize to have run first.
			for (int i = 0; i < 4; i++)
			{
				CurrentPushing[i] = new List<CanvasView>();
				PushingCreatedAWire[i] = new List<Instruction>();
				CurrentResizing[i] = new List<StretchablePush>();
			}

            rectTransform = transform as RectTransform;
			EnableResizeButtons(false);

			base.Initialize(instructionView, instruction);

            // Arrow containers start at their minimum heights before UpdateMinMaxFromUnityObjects
            // measures them. Width is then forced to MinWidth.
            UpperArrowContainer.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, UpperContainerMinHeight);
            LowerArrowContainer.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, LowerContainerMinHeight);
            
            UpdateMinMaxFromUnityObjects();
            UpdateInnerCanvas(VisualMinY, VisualMaxY);
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, MinWidth);
            
            Width = MinWidth;
            VisualWidth = MinWidth;

            initDone = true;
        }

        public override void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
        {
            // Clicks that miss the shell and its border bands fall through to the active scope's
            // click handler.
            if (!HitCorrect(eventData))
            {
                ActiveScopeView.ScopeClickHandler.OnPointerClick(eventData);
            }
            else
            {
                base.OnPointerClick(eventData);
            }
        }

        public override void InstructionDidBeginExecution(Instruction instruction)
        {
            base.InstructionDidBeginExecution(instruction);
	        DotStripAnimationSmallRectTransform.gameObject.SetActive(true);
        }

		public override void InstructionDidEndExecution(Instruction instruction)
        {
            base.InstructionDidEndExecution(instruction);
			DotStripAnimationSmallRectTransform.gameObject.SetActive(false);
        }

        /// <summary>
        /// True inside the main or secondary container. Otherwise, true inside a grab band along
        /// any edge of the stretched outline. Example: default Border gives bands 2 wide. With
        /// position (0,0), HTop 106, HBot 80 and width 300, the top band covers y 104..108 for x
        /// -2..302.
        /// </summary>
        public override bool HitCorrect(Vector2 position)
        {
            bool rval = false;

            rval = RectTransformUtility.RectangleContainsScreenPoint(MainContainerTransform, position, Camera.main) || RectTransformUtility.RectangleContainsScreenPoint(SecondaryContainerTransform, position, Camera.main);

            if (!rval)
            {
                Vector3 pos = Camera.main.ScreenToWorldPoint(position);
                Vector3 posInCoords = Position();

                Vector4 resizeArea = Border() * 2;
                Vector4 borderOffset = BorderOffset();

                // Edges of the outline in world units. Top and left are pulled in by BorderOffset
                // w and x, and right by z.
                float sensorTop = posInCoords.y + HTop - borderOffset.w;
                float sensorBot = posInCoords.y - HBot;
                float sensorLeft = posInCoords.x + borderOffset.x;
                float sensorRight = posInCoords.x + VisualSizeX - borderOffset.z; 

                // Horizontal bands along the top and bottom edges, spanning the full width plus
                // side margins.
                if ((pos.y >= sensorTop - resizeArea.w && pos.y <= sensorTop + resizeArea.w) 
                         || (pos.y >= sensorBot - resizeArea.y && pos.y <= sensorBot + resizeArea.y))
                {
                    if (pos.x >= sensorLeft - resizeArea.x && pos.x <= sensorRight + resizeArea.z)
                    {
                        rval = true;
                    }
                }

                // Vertical bands along the left and right edges, spanning the full height plus
                // margins.
                if (pos.y <= sensorTop + resizeArea.w && pos.y >= sensorBot - resizeArea.y)
                {
                    if (pos.x >= sensorLeft - resizeArea.x && pos.x <= sensorLeft + resizeArea.x || pos.x >= sensorRight - resizeArea.z && pos.x <= sensorRight + resizeArea.z)
                    {
                        rval = true;
                    }
                }
            }

            return rval;
        }

        protected override void UpdateColliders()

        {
            // The block collider gets the full visual width but only the base height, so it covers
            // the shell strip. The inner canvas has its own collider.
            UpdateCollidersInternal(VisualSizeX, base.VisualSizeY);
            BlockViewContainer.UpdateShapeCollider();
            UpdateInnerCanvasShapeCollider();
        }

        /// <summary>
        /// Sizes the inner canvas collider to the visual bounds minus the margins, centred on the
        /// bounds and moved by half the margin difference. Example: 300×186 with margins 40/40/20/8
        /// gives 220×158, with y offset (8−20)/2 = −6.
        /// </summary>
        protected void UpdateInnerCanvasShapeCollider()
        {
	        var innerCollider = BlockViewContainer.InnerCanvasShapeCollider;
	        float marginLeft = InnerCanvasMarginLeft;
	        float marginRight = InnerCanvasMarginRight;
	        float marginTop = InnerCanvasMarginTop;
	        float marginBot = InnerCanvasMarginBot;
	        innerCollider.size = new Vector2(VisualWidth - marginLeft - marginRight, VisualHeight - marginTop - marginBot);
			var innerCollPos = transform.InverseTransformPoint(VisualBounds.center);
			innerCollPos.z = 0;
			innerCollider.offset = new Vector2(innerCollPos.x + (marginLeft - marginRight) / 2, innerCollPos.y + (marginBot - marginTop) / 2);
        }

        public override void SetBackgroundSize()
        {
            // The root rect spans the whole stretched width at base height, while the main
            // container keeps the base size.
            rectTransform.sizeDelta = new Vector2(VisualSizeX, base.VisualSizeY);

            MainContainerTransform.sizeDelta = new Vector2(base.VisualSizeX, base.VisualSizeY);
        }

        public override void SetHighlight(bool enable)
        {
            base.SetHighlight(enable);

            // Set the arrows
            if (IsDisabledOverlay)
            {
                upperArrowImage.sprite = enable ? upperArrowHightlightDisabled : upperArrowDisabled;
                lowerArrowImage.sprite = enable ? lowerArrowHightlightDisabled : lowerArrowDisabled;
            }
            else
            {
                upperArrowImage.sprite = enable ? upperArrowHightlight : upperArrowNormal;
                lowerArrowImage.sprite = enable ? lowerArrowHightlight : lowerArrowNormal;
            }

            // When highlighted, each arrow image grows 6 units outward on its free sides. The
            // container insets are kept in both states.
            if (enable)
            {
                upperArrowImage.rectTransform.offsetMin = new Vector2(-6, - UpperContainerInset);
                upperArrowImage.rectTransform.offsetMax = new Vector2(6, 6);
                lowerArrowImage.rectTransform.offsetMin = new Vector2(-6, -6);
                lowerArrowImage.rectTransform.offsetMax = new Vector2(6, LowerContainerInset);
            }
            else
            {
                upperArrowImage.rectTransform.offsetMin = new Vector2(0, -UpperContainerInset);
                upperArrowImage.rectTransform.offsetMax = Vector2.zero;
                lowerArrowImage.rectTransform.offsetMin = Vector2.zero;
                lowerArrowImage.rectTransform.offsetMax = new Vector2(0, LowerContainerInset);
            }

			EnableResizeButtons(enable);
        }

		public void EnableResizeButtons(bool enable)
		{
            // Resize handles exist only while highlighted. Destroy is deferred until the end of
            // the frame, so the reference is cleared here: enabling again in the same frame
            // creates a new resizer.
            if (!enable && resizer != null)
			{
                Object.Destroy(resizer.gameObject);
                resizer = null;
			}
			else if (enable && resizer == null)
			{
                resizer = AppManager.Instance.InstructionBlockViewFactory.CreateBlockResizer(this);
			}
		}

	    public override string ModeIconFileName()
	    {
		    // Stretchable blocks show the sensor icon of the active mode.
		    return Instruction.ActiveMode.Definition.SensorIconFileName();
	    }

	    public override void SetDisabledOverlay(bool isVisible)
	    {
		    base.SetDisabledOverlay(isVisible);

		    SecondaryDisabledOverlay.gameObject.SetActive(isVisible);

		    // The same sprite table as SetHighlight, but keyed on the current highlight with the
		    // new disabled state.
		    if (IsHighlight)
		    {
			    upperArrowImage.sprite = isVisible ? upperArrowHightlightDisabled : upperArrowHightlight;
			    lowerArrowImage.sprite = isVisible ? lowerArrowHightlightDisabled : lowerArrowHightlight;
		    }
		    else
		    {
			    upperArrowImage.sprite = isVisible ? upperArrowDisabled : upperArrowNormal;
			    lowerArrowImage.sprite = isVisible ? lowerArrowDisabled : lowerArrowNormal;
		    }
	    }

	    public override void SetLocalOffsetsAcrossInnerWires(Vector3 offset)
	    {
		    // Only inner sequences entered through an inner wire are offset. Other inner
		    // instructions are left in place.
		    ReadOnlyCollection<Instruction> innerInstructions = ActiveScopeView.Scope.InnerSequences;

		    for (int i = 0; i < innerInstructions.Count; i++)
		    {
			    var instruction = innerInstructions[i];
			    if (instruction.PreviousWire == null || !instruction.PreviousWire.IsInnerWire)
			    {
				    continue;
			    }

			    instruction.View.SetLocalOffset(UPDATE_MODE_ALL, offset);
		    }

		    // We can't do them in the same loop, because although we're not changing the set of instructions, we're changing the 
		    // wires that the instructions face as we go around the loop, and that breaks things.
		    for (int i = 0; i < innerInstructions.Count; i++)
		    {
			    var instruction = innerInstructions[i];
			    if (instruction.PreviousWire == null || !instruction.PreviousWire.IsInnerWire)
			    {
				    continue;
			    }

			    var wire = instruction.PreviousWire;
			    AppManager.Instance.WireManager.ResetWireTerminals(wire);
		    }
	    }

	    public override void UpdateUIForMode()
	    {
		    // Width and bounds are captured before the base call, which may change the mode
		    // sprite. The width change is then added to the right edge. Example: mode width 120
		    // becoming 150 moves xMax 30 to the right.
		    var initialWidth = this.BlockModeView.BlockModeWidth;
		    var initialBounds = VisualBounds;

		    base.UpdateUIForMode();

		    // If the width has changed due to setting the sprite, adjust the bounds accordingly.
		    var difference = this.BlockModeView.BlockModeWidth - initialWidth;
		    initialBounds.xMax += difference;

		    IconImage.sprite = AppManager.Instance.SpriteManager.Load(ModeIconFileName());

		    // SwitchInstructionBlockView skips the inner-blocks check, so its bounds are not
		    // widened to cover its inner blocks here.
		    DoVisualResize(initialBounds, pushingEnabled: true, handleSequenceViaOffset: true, checkInnerCanvasOverlap: !(this is SwitchInstructionBlockView));
		    CommitVisualResize();
		    OnPostModeSizeChanged();
	    }

        public void SetSizeFromDeserialization(float width, float hTop, float hBot)
        {
            // Measures the Unity objects first so Position and MinWidth are current. The width is
            // then clamped to at least MinWidth, and the resize is committed with no pushing.
            UpdateMinMaxFromUnityObjects();

            float xMin = Position().x;
            float xMax = xMin + Mathf.Max(width, MinWidth);
            float yMin = Position().y - hBot;
            float yMax = Position().y + hTop;
            Rect rect = Rect.MinMaxRect(xMin, yMin, xMax, yMax);

            DoVisualResize(rect, false, false, false);
            CommitVisualResize();

			ClearInnerBlocksBoundsCache();

			// The following instruction is snapped to the new right attach point, since no offset
			// path was used.
			if (Instruction.NextInstruction != null)
			{
				Instruction.NextInstruction.View.SetPosition(UPDATE_MODE_ALL, RightAttachPoint.transform.position);
			}
		}

		/// <summary>
		/// Turns the links on both sides into wires before the resize. The result is left
		/// uncommitted: callers must follow with CommitVisualResize or ResetVisualResize.
		/// </summary>
		public void SetVisualSizeFromResizeHandle(Rect newBounds)
		{
			CreateWiresForNeighbours();
            DoVisualResize(newBounds, true, false);
        }

        private void DoVisualResize(Rect newBounds, bool pushingEnabled, bool handleSequenceViaOffset, bool checkInnerCanvasOverlap = true, float yDelta = 0)
        {
	        // Captured before any change. The push pass compares against it to find which edges
	        // moved outward, and the inner shift uses it.
	        Rect oldBounds = Rect.MinMaxRect(VisualMinX, VisualMinY, VisualMaxX, VisualMaxY);

			ClearInnerBlocksBoundsCache();
			// Widens the requested rect so it still covers every inner block and comment with
			// margins.
			if (checkInnerCanvasOverlap)
			{
				PositionHelper.ExpandRectToAccommodateRect(ref newBounds, InnerBlocksBounds);
			}

            // Do Vertical Resize

            // If Y max is too small
            if (VisualPosition().y + UpperContainerMinHeight > newBounds.yMax)
            {
				newBounds.yMax = VisualPosition().y + UpperContainerMinHeight;
            }

            // If Y min is too small
            float arrowBounds = VisualPosition().y - rectTransform.sizeDelta.y;

            if (arrowBounds - LowerContainerMinHeight < newBounds.yMin)
            {
                newBounds.yMin = arrowBounds - LowerContainerMinHeight;
            }

            // Do Horizontal Resize

			float newSizeX = newBounds.xMax - newBounds.xMin;
			rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, newSizeX);

            // The Y position has been changed in layout for this call, but the update to the actual position has not yet happened. We need to update it manually here.
            if (yDelta != 0)
            {
                Vector3 movedPosition = VisualPosition();
                movedPosition.y += yDelta;
                SetVisualPosition(movedPosition);
                // arrowBounds is recalculated because the position just moved.
                arrowBounds = VisualPosition().y - rectTransform.sizeDelta.y;
            }

            // Upper arrow height is measured from the position line; lower arrow height from the
            // shell strip's bottom.
            UpperArrowContainer.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, newBounds.yMax - VisualPosition().y);
			LowerArrowContainer.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, arrowBounds - newBounds.yMin);

			UpdateInnerCanvas(newBounds.yMin, newBounds.yMax);

			// Adjustment / change for inner children
			float xDiff = oldBounds.xMin - newBounds.xMin;
			float yDiff = oldBounds.yMax - newBounds.yMax;

			AdjustInstructionsInScopes(xDiff, yDiff);

		    // Only a moved left edge moves the transform. A moved right edge changes only the
		    // width.
		    if (xDiff != 0)
			{
                SetVisualX(newBounds.xMin);
            }

			VisualWidth = newBounds.xMax - newBounds.xMin;
			VisualHTop = newBounds.yMax - VisualPosition().y;
			VisualHBot = VisualPosition().y - newBounds.yMin;

            if (pushingEnabled)
            {
                // Runs after the visual sizes are set, because the pushing methods read
                // VisualPosition and the new bounds.
                DoBlockPushing(oldBounds, newBounds, handleSequenceViaOffset);
            }

            // Set the position for the child if it exists
            if (handleSequenceViaOffset)
            {
                var offset = new Vector3((newBounds.xMax) - MaxX, 0, 0);
                Instruction.View.SetLocalOffset(UPDATE_MODE_ALL_AFTER, offset);
            }

            UpdateOutline();
            ConfigureGhostSize();
	        MarkAsDirtyForWiring(false);
	        MarkInternalAsDirtyForWiring();
			AppManager.Instance.WireManager.UpdateWires();
        }

	    public void CommitVisualResize()
	    {
		    // The committed sizes are set before the pushes are committed and colliders rebuilt,
		    // so Bounds already match the visual state.
		    Width = VisualWidth;
		    HTop = VisualHTop;
		    HBot = VisualHBot;

			CommitBlockPushing();

			AcceptVisualPosition(UPDATE_MODE_ALL);

			UpdateColliders();
	    }

	    public void ResetVisualResize(bool resetY = false, float resetYCoord = 0)
	    {
		    // Example: resetYCoord 200 with the current visual y at 230 gives yDelta −30, moving
		    // the block back to 200.
		    float yDelta = !resetY ? 0 : resetYCoord - VisualPosition().y;

		    // The resize runs only when the visual bounds differ from the committed ones. Pushes
		    // are undone either way.
		    if (MinX != VisualMinX || MinY != VisualMinY || MaxX != VisualMaxX || MaxY != VisualMaxY)
		    {
			    DoVisualResize(Bounds, false, false, false, yDelta);
		    }

		    ResetAllBlockPushing();
			ConfigureGhostSize();
			UpdateButtonsBackgroundSize();
	    }

        /// <summary>
        /// Adds the world-space x difference to the local position.
        /// </summary>
        private void SetVisualX(float x)
        {
            float diff = x - transform.position.x;
            var localPos = transform.localPosition;
            localPos.x += diff;
            transform.localPosition = localPos;
        }

        // OUTSIDE STREET LOGIC
	    private void DoBlockPushing(Rect oldBounds, Rect newBounds, bool handleSequenceViaOffset = true)
	    {
			TempPushCandidateCache.Clear();

		    for (int i = 0; i < (int) PushDir.Down + 1; i++)
		    {
			    var dir = (PushDir) i;

				// A direction starts only when it is idle and its edge has moved outward.
				if (!IsPushing(dir) && ShouldBePushing(oldBounds, newBounds, dir))
			    {
				    bool doPushing = false;

				    // The strip between the old and new edge. See PushOverlapForDir.
				    Rect overlap = PushOverlapForDir(oldBounds, newBounds, dir);

				    Rect overlapWithArrow;
					// The hit coordinate is the near side of the overlapped outer block: yMin when
					// pushing up, xMax when pushing left, and so on.
					if (DoesResizeOverlapOuterBlocks(overlap, out overlapWithArrow, dir, handleSequenceViaOffset))
				    {
						// stop pushing when all blocks are at least again this far away from the edge of the inner canvas.
					    switch (dir)
					    {
						    case PushDir.Up:
							    PushHitCoordinate[i] = overlapWithArrow.yMin;
							    break;
						    case PushDir.Down:
							    PushHitCoordinate[i] = overlapWithArrow.yMax;
							    break;
						    case PushDir.Left:
							    PushHitCoordinate[i] = overlapWithArrow.xMax;
							    break;
						    case PushDir.Right:
							    PushHitCoordinate[i] = overlapWithArrow.xMin;
							    break;
					    }

					    doPushing = true;
				    }

				    //checking if the scope is enclosed by its parent's copy of this scope.
				    if (!doPushing && Instruction.ParentInstruction != null && !handleSequenceViaOffset)
				    {
					    var parentInnerCanvas = (StretchableInstructionBlockView) Instruction.ParentInstruction.View;
					    // Expands by this block's margins inside the parent, then turns the breach
					    // back into an edge of newBounds. Example pushing up: parent yMax 300,
					    // margin-expanded yMax 320, newBounds yMax 300 gives a hit coordinate of
					    // 280.
					    Rect parentInnerBounds = parentInnerCanvas.Bounds;
					    Rect newBoundsWithMargin = newBounds;
					    ExpandRectToAccommodateInstructionPlusMargins(ref newBoundsWithMargin, newBounds, Instruction.ParentInstruction, parentInnerCanvas.IsOnMainStreetLevel(Instruction));

					    switch (dir)
					    {
						    case PushDir.Up:
							    if (newBoundsWithMargin.yMax > parentInnerBounds.yMax)
							    {
								    PushHitCoordinate[i] = parentInnerBounds.yMax - newBoundsWithMargin.yMax + newBounds.yMax;
								    doPushing = true;
							    }
							    break;
						    case PushDir.Down:
							    if (newBoundsWithMargin.yMin < parentInnerBounds.yMin)
							    {
								    PushHitCoordinate[i] = parentInnerBounds.yMin - newBoundsWithMargin.yMin + newBounds.yMin;
								    doPushing = true;
							    }
							    break;
						    case PushDir.Left:
							    if (newBoundsWithMargin.xMin < parentInnerBounds.xMin)
							    {
								    PushHitCoordinate[i] = parentInnerBounds.xMin - newBoundsWithMargin.xMin + newBounds.xMin;
								    doPushing = true;
							    }
							    break;
						    case PushDir.Right:
							    if (newBoundsWithMargin.xMax > parentInnerBounds.xMax)
							    {
								    PushHitCoordinate[i] = parentInnerBounds.xMax - newBoundsWithMargin.xMax + newBounds.xMax;
								    doPushing = true;
							    }
							    break;
					    }
				    }

				    if (doPushing)
				    {
						// Candidates come from every block and comment in the scene.
						// MatchesPushCriteria filters them.
						var blockViews = AppManager.Instance.InstructionManager.GetBlockViewsInScene();
					    for (int j = 0; j < blockViews.Count; j++)
					    {
						    AddPushCandidateBlockView(blockViews[j], ref CurrentPushing[i], dir, handleSequenceViaOffset);
					    }

					    var commentViews = AppManager.Instance.InstructionManager.GetCommentViewsInScene();
					    for (int j = 0; j < commentViews.Count; j++)
					    {
						    AddPushCandidateCommentView(commentViews[j], ref CurrentPushing[i], dir);
					    }

					    // Every enclosing ancestor, not only the direct parent, is stretched along
					    // with the push.
					    for (var parent = Instruction.ParentInstruction; parent != null; parent = parent.ParentInstruction)
					    {
						    var pView = (StretchableInstructionBlockView) parent.View;

						    // moveY is true when the hit lies below the ancestor's shell bottom
						    // (Up) or above its position line (Down), allowing 2 units. The
						    // ancestor's Y then follows the push.
						    float parentYMin = pView.VisualPosition().y - pView.rectTransform.sizeDelta.y;
						    bool moveY = (dir == PushDir.Up && parentYMin + 2 > PushHitCoordinate[i]) ||
						                 (dir == PushDir.Down && pView.VisualPosition().y - 2 < PushHitCoordinate[i]);

						    CurrentResizing[i].Add(new StretchablePush(pView, moveY, pView.VisualPosition().y));
						}
				    }
				}
			}

		    // We Check the Hit Coordinate for when we should end pushing
		    for (int i = 0; i < (int) PushDir.Down + 1; i++)
		    {
			    var dir = (PushDir) i;

				// Stopping restores the pushed views, resets the ancestors and rejoins the wires
				// this push created.
				if (IsPushing(dir) && ShouldStopPushing(newBounds, dir))
			    {
				    ResetPushedBlocks(ref CurrentPushing[i]);
					ResetOtherResizedStretchables(ref CurrentResizing[i]);
					CollapseWiresAsAPushReset(ref PushingCreatedAWire[i]);
				}
			}

		    // We Do the Transformation for When we are Pushing
		    for (int i = 0; i < (int) PushDir.Down + 1; i++)
		    {
			    var dir = (PushDir) i;
				if (IsPushing(dir))
			    {
				    // Applied on every call while a direction is active, so the pushed views track
				    // the edge as it moves.
				    float offset = GetOffsetForPushDir(newBounds, dir);
				    UpdatePushedBlocksVisualOffset(ref CurrentPushing[i], offset, dir);
				    UpdateResizedParentsOffset(ref CurrentResizing[i], offset, dir, handleSequenceViaOffset);
			    }
		    }
	    }

	    /// <summary>
	    /// How far the edge has gone past the hit coordinate. Example for Up: yMax 250 with hit 230
	    /// gives 20, so pushed views are offset 20 upward.
	    /// </summary>
	    private float GetOffsetForPushDir(Rect newBounds, PushDir dir)
	    {
		    float hitCoord = PushHitCoordinate[(int) dir];
		    switch (dir)
		    {
			    case PushDir.Up:
				    return newBounds.yMax - hitCoord;
			    case PushDir.Down:
				    return newBounds.yMin - hitCoord;
			    case PushDir.Left:
				    return newBounds.xMin - hitCoord;
			    case PushDir.Right:
				    return newBounds.xMax - hitCoord;
			    default:
				    return 0;
		    }
	    }

	    // PUSHING CHECKS
	    private bool ShouldBePushing(Rect oldBounds, Rect newBounds, PushDir dir)
	    {
		    switch (dir)
		    {
                case PushDir.Up:
				    return newBounds.yMax > oldBounds.yMax;
			    case PushDir.Down:
				    return newBounds.yMin < oldBounds.yMin;
			    case PushDir.Left:
				    return newBounds.xMin < oldBounds.xMin;
			    case PushDir.Right:
				    return newBounds.xMax > oldBounds.xMax;
				default:
				    return false;
		    }
	    }

	    /// <summary>
	    /// True once the edge has retreated back past the hit coordinate.
	    /// </summary>
	    private bool ShouldStopPushing(Rect newBounds, PushDir dir)
	    {
		    float hitCoord = PushHitCoordinate[(int) dir];
		    switch (dir)
		    {
			    case PushDir.Up:
				    return newBounds.yMax < hitCoord;
			    case PushDir.Down:
				    return newBounds.yMin > hitCoord;
			    case PushDir.Left:
				    return newBounds.xMin > hitCoord;
			    case PushDir.Right:
				    return newBounds.xMax < hitCoord;
			    default:
				    return false;
		    }
	    }

	    /// <summary>
	    /// The band between the old and new edge, inset 10 at each end of the other axis. Example
	    /// for Right: old xMax 300, new 340, y 0..200 gives (300,10)-(340,190).
	    /// </summary>
	    private Rect PushOverlapForDir(Rect oldBounds, Rect newBounds, PushDir dir)
        {
            var overlapRect = new Rect(0, 0, 0, 0);

            switch (dir)
            {
                case PushDir.Up:
                    overlapRect = Rect.MinMaxRect(newBounds.xMin + 10, oldBounds.yMax, newBounds.xMax - 10,
                        newBounds.yMax);
                    break;
                case PushDir.Down:
                    overlapRect = Rect.MinMaxRect(newBounds.xMin + 10, oldBounds.yMin, newBounds.xMax - 10, newBounds.yMin);
                    break;
                case PushDir.Left:
                    overlapRect = Rect.MinMaxRect(newBounds.xMin, newBounds.yMin + 10, oldBounds.xMin, newBounds.yMax - 10);
                    break;
                case PushDir.Right:
                    overlapRect = Rect.MinMaxRect(oldBounds.xMax, newBounds.yMin + 10, newBounds.xMax, newBounds.yMax - 10);
                    break;
            }

            return overlapRect;
        }

        private bool MatchesPushCriteria(CanvasView other, PushDir dir)
        {
            // Excludes suspended blocks, this block, its descendants, and blocks whose parent is
            // not an ancestor of this block.
            BlockView asBlockView = other as BlockView;
	        if (asBlockView != null)
	        {
                if (asBlockView.Instruction.IsSuspended)
                {
                    return false;
                }

                if (asBlockView == this || asBlockView.Instruction.IsDescendantOf(Instruction))
                {
                    return false;
                }
				
				Instruction otherIns = asBlockView.Instruction;

                if (otherIns.ParentInstruction != null && !Instruction.IsDescendantOf(otherIns.ParentInstruction))
                {
                    return false;
                }
            }

            CommentView asCommentView = other as CommentView;
            if (asCommentView != null && asCommentView.Comment.ParentInstruction != null && !Instruction.IsDescendantOf(asCommentView.Comment.ParentInstruction))
            {
                return false;
            }

            // Position test with 2 units of tolerance. For Up, the other view's bottom must be no
            // more than 2 below the hit coordinate.
            float hitCoord = PushHitCoordinate[(int) dir];
            switch (dir)
            {
                case PushDir.Up:
                    var rect = other.Bounds;
                    if (rect.yMin + 2 < hitCoord)
                        return false;
                    break;
                case PushDir.Down:
                    var otherRect = other.Bounds;
                    if (otherRect.yMax - 2 > hitCoord)
                        return false;
                    break;
                case PushDir.Left:
                    var otherRect3 = other.Bounds;
                    if (otherRect3.xMax - 2 > hitCoord)
                        return false;
                    break;
                case PushDir.Right:
                    var otherRect4 = other.Bounds;
                    if (otherRect4.xMin + 2 < hitCoord)
                        return false;
                    break;
            }

            return true;
        }

		private List<CanvasView> TempPushCandidateCache = new List<CanvasView>();
		private void AddPushCandidateBlockView(BlockView other, ref List<CanvasView> container, PushDir dir, bool handleSequenceViaOffset = true)
        {
            if (!MatchesPushCriteria(other, dir))
            {
                return;
            }

			// When the sequence moves by offset, instructions already carried that way, by wire or
			// as predecessors, are skipped.
			Instruction addIns = other.Instruction;
	        if (handleSequenceViaOffset)
	        {
		        if (Instruction.IsConnectedMagicallyForPushingViaWire(addIns) || addIns.IsTransitivePredecessorOf(Instruction))
		        {
			        return;
		        }
	        }

			List<Instruction> createdWires = PushingCreatedAWire[(int) dir];

			// A link to a neighbour that is not itself pushed becomes a wire. The instruction is
			// recorded so a reset can rejoin it, unless the neighbour is this block.
			if (addIns.PreviousInstruction != null && !MatchesPushCriteria(addIns.PreviousInstruction.View, dir))
			{
				if (addIns.PreviousInstruction != Instruction)
				{
					createdWires.Add(addIns);
				}
				addIns.ReplacePrevInstructionWithWire();
			}

            if (addIns.NextInstruction != null && !MatchesPushCriteria(addIns.NextInstruction.View, dir))
            {
	            if (addIns.NextInstruction != Instruction)
	            {
		            createdWires.Add(addIns.NextInstruction);
	            }
                addIns.NextInstruction.ReplacePrevInstructionWithWire();
            }
			
			container.Add(other);
			// The collider stays off while the view is pushed. Reset turns it back on; the commit
			// pass does so through ResetPushedBlocks.
			other.BlockViewContainer.ShapeCollider.enabled = false;
        }

	    private void AddPushCandidateCommentView(CommentView other, ref List<CanvasView> container, PushDir dir)
	    {
		    if (!MatchesPushCriteria(other, dir))
		    {
			    return;
		    }

			container.Add(other);
		    other.ShapeCollider.enabled = false;
	    }

        /// <summary>
        /// Detaches this block from its previous and next links. When it is the first inner
        /// instruction of a scope, that link is replaced as well.
        /// </summary>
        private void CreateWiresForNeighbours()
		{
		    if (Instruction.PreviousInstruction != null)
		    {
			    Instruction.ReplacePrevInstructionWithWire();
		    }

		    if (Instruction.NextInstruction != null)
		    {
			    Instruction.NextInstruction.ReplacePrevInstructionWithWire();
		    }

		    if (Instruction.IsFirstInnerOfScope)
		    {
			    Instruction.ReplacePrevInstructionWithWire();
		    }
		}

		/// <summary>
		/// Each ancestor returns to its committed size and, if it moved with the push, to its
		/// starting Y.
		/// </summary>
		private void ResetOtherResizedStretchables(ref List<StretchablePush> container)
        {
	        for (int i = 0; i < container.Count; i++)
	        {
		        StretchableInstructionBlockView view = container[i].View;
		        view.ResetVisualResize(container[i].AlsoMoveY, container[i].StartY);
	        }
	        container.Clear();
        }

        /// <summary>
        /// Undoes the offsets and re-enables the colliders that were turned off when the views were
        /// added.
        /// </summary>
        private void ResetPushedBlocks(ref List<CanvasView> container)
        {
	        for (var i = 0; i < container.Count; i++)
	        {
				var blockView = container[i] as BlockView;
		        if (blockView != null)
		        {
			        blockView.ResetLocalOffset(UPDATE_MODE_SELF);
			        blockView.BlockViewContainer.ShapeCollider.enabled = true;
		        }

				var commentView = container[i] as CommentView;
				if (commentView != null)
				{
					commentView.ResetLocalOffset();
					commentView.ShapeCollider.enabled = true;
				}
			}

            container.Clear();
        }

        /// <summary>
        /// Rejoins each recorded instruction to the origin of the wire that replaced its link.
        /// </summary>
        private void CollapseWiresAsAPushReset(ref List<Instruction> container)
        {
	        for (int i = 0; i < container.Count; i++)
	        {
				Instruction clpsIns = container[i];
				if (clpsIns.PreviousWire != null)
				{
					clpsIns.SetToNextOf(clpsIns.PreviousWire.Origin);
				}
			}
	        container.Clear();
        }

		/// <summary>
		/// Only the axis of this direction is overwritten, so a view pushed both up and right keeps
		/// both offsets.
		/// </summary>
		private void UpdatePushedBlocksVisualOffset(ref List<CanvasView> container, float offset, PushDir dir)
        {
            for (int i = 0; i < container.Count; i++)
            {
                CanvasView element = container[i];

                Vector3 offsetVector = element.GetLocalOffset();
                if (dir == PushDir.Up || dir == PushDir.Down)
                {
                    offsetVector.y = offset;
                }
                else
                {
                    offsetVector.x = offset;
                }

                var asBlockView = element as BlockView;
                if (asBlockView != null)
                {
                    asBlockView.SetLocalOffset(UPDATE_MODE_SELF, offsetVector);
                }

                var asCommentView = element as CommentView;
                if (asCommentView != null)
                {
                    asCommentView.SetLocalOffset(offsetVector);
                }
            }
        }

        private void UpdateResizedParentsOffset(ref List<StretchablePush> container, float offset, PushDir dir, bool handleSequenceViaOffset = false)
        {
	        // Starts from the ancestor's committed bounds plus the offset, so repeated calls set
	        // the offset rather than adding to it. Example: StartY 100, offset 20, current y 110
	        // gives yDelta 10.
	        for (int i = 0; i < container.Count; i++)
            {
                var svParent = container[i].View;
                Rect newRect = svParent.VisualBounds;
                Rect oldRect = svParent.Bounds;
                switch (dir)
                {
                    case PushDir.Up:
                        newRect.yMax = oldRect.yMax + offset;
                        break;
                    case PushDir.Down:
                        newRect.yMin = oldRect.yMin + offset;
                        break;
                    case PushDir.Left:
                        newRect.xMin = oldRect.xMin + offset;
                        break;
                    case PushDir.Right:
                        newRect.xMax = oldRect.xMax + offset;
                        break;
                }

				float yDelta = !container[i].AlsoMoveY ? 0 : container[i].StartY + offset - svParent.VisualPosition().y;

                svParent.DoVisualResize(newRect, false, handleSequenceViaOffset, false, yDelta);
            }
        }

		/// <summary>
		/// Wires are rejoined only after every direction's views and ancestors have been reset.
		/// </summary>
		private void ResetAllBlockPushing()
        {
	        for (int i = 0; i < 4; i++)
	        {
		        ResetPushedBlocks(ref CurrentPushing[i]);
		        ResetOtherResizedStretchables(ref CurrentResizing[i]);
	        }

	        for (int i = 0; i < 4; i++)
	        {
		        CollapseWiresAsAPushReset(ref PushingCreatedAWire[i]);
	        }
        }

	    public void CommitBlockPushing()
	    {
            // Remembers the containing scope's main-street end so it can be restored after
            // relinking, unless that end is the parent itself.
            Instruction lastInstruction = Instruction.ContainingScope != null ? Instruction.ContainingScope.MainStreetEnd : null;
            if (lastInstruction == Instruction.ParentInstruction)
            {
                lastInstruction = null;
            }

		    for (int i = 0; i < 4; i++)
		    {
			    for (int j = 0; j < CurrentPushing[i].Count; j++)
			    {
				    var blockView = CurrentPushing[i][j] as BlockView;
				    if (blockView != null)
				    {
					    blockView.AcceptVisualPosition(UPDATE_MODE_SELF);
				    }

				    var commentView = CurrentPushing[i][j] as CommentView;
				    if (commentView != null)
				    {
					    commentView.AcceptVisualPosition();
				    }
			    }

			    for (int j = 0; j < CurrentResizing[i].Count; j++)
			    {
				    CurrentResizing[i][j].View.CommitVisualResize();
			    }
		    }

		    // The lists are cleared without rejoining wires, so wires created by a committed push
		    // remain.
		    for (int i = 0; i < 4; i++)
		    {
			    ResetPushedBlocks(ref CurrentPushing[i]);
			    CurrentResizing[i].Clear();
			    PushingCreatedAWire[i].Clear();
		    }

			// Performing a resize, replacing the ghost etc can create a new wire. This wire can be considered the last
			// instruction of the previous scopeView (when bottom - right). This can lead to a a corrupt state, so the fix
			// is to remove that last wire, and put in the scopeView's wire.
		    if (Instruction.PreviousWire != null)
		    {
			    Instruction prevIns = Instruction.PreviousWire.Origin;

				// When the previous wire starts at the parent and this block sits at the parent's
				// inner attach point, it becomes that scope's first inner instruction again.
				if (prevIns == Instruction.ParentInstruction && MathUtil.Approximately(VisualPosition(), ((StretchableInstructionBlockView)prevIns.View).InnerAttachPosition()))
				{
					Instruction.SetToFirstInnerOf(Instruction.ContainingScope);
				}

				if (MathUtil.Approximately(VisualPosition(), prevIns.View.RightAttachPoint.position))
				{
					Instruction.SetToNextOf(prevIns);	
				}
			}

			// A single outgoing wire to a block sitting exactly at the right attach point becomes
			// a direct link.
			if (Instruction.NextWires.Count == 1 && MathUtil.Approximately(RightAttachPoint.position, Instruction.NextWires[0].Target.View.Position()))
			{
				Instruction.NextWires[0].Target.SetToNextOf(Instruction);
			}

			if (lastInstruction != null)
            {
                lastInstruction.SetAsMainStreetEnd();
            }

			// Finally the parent stretches to fit this block's strip, unless accommodation is
			// suspended.
			if (Instruction.ParentInstruction != null && !Instruction.AccommodatesAreSuspended)
			{
				((StretchableInstructionBlockView) Instruction.ParentInstruction.View).AccommodateRestOfStrip(Instruction, false);
			}
		}

		/// <summary>
		/// Axis-aligned world bounds of the transform's four world corners, which also covers
		/// rotated transforms.
		/// </summary>
		private static Rect MinMaxRect(RectTransform pRectTransform)
        {
            Vector3[] corners = new Vector3[4];
            pRectTransform.GetWorldCorners(corners);
            float xMin = float.MaxValue, yMin = float.MaxValue, xMax = float.MinValue, yMax = float.MinValue;

            foreach (Vector3 corner in corners)
            {
                if (corner.x < xMin)
                {
                    xMin = corner.x;
                }
                if (corner.y < yMin)
                {
                    yMin = corner.y;
                }
                if (corner.x > xMax)
                {
                    xMax = corner.x;
                }
                if (corner.y > yMax)
                {
                    yMax = corner.y;
                }
            }

            return Rect.MinMaxRect(xMin, yMin, xMax, yMax);
        }

        private void UpdateMinMaxFromUnityObjects()
        {
            // Width runs from the position to the farther right edge of the two containers. HTop
            // is the upper arrow's height, and HBot is the lower arrow plus the main container.
            // Committed and visual values are set alike.
            Rect mainContainerBounds = MinMaxRect(MainContainerTransform);
            Rect secondaryContainerBounds = MinMaxRect(SecondaryContainerTransform);
	        Rect botArrowBounds = MinMaxRect(LowerArrowContainer);
	        Rect topArrowBounds = MinMaxRect(UpperArrowContainer);

            float containerMaxX = Mathf.Max(mainContainerBounds.xMax, secondaryContainerBounds.xMax);

            float tempWidth = containerMaxX - Position().x;
            Width = tempWidth;
            VisualWidth = tempWidth;

            float tempHTop = topArrowBounds.height;
            HTop = tempHTop;
            VisualHTop = tempHTop;

            var tempHBot = botArrowBounds.height + mainContainerBounds.height;
            HBot = tempHBot;
            VisualHBot = tempHBot;
        }

        protected void AdjustInstructionsInScopes(float xDiff, float yDiff)
	    {
		    if (!IsInitialized)
		    {
			    return;
		    }

			// This method adjusts the position of the inner instructions so that as the inner canvas
			// get resized (whether due to block resizing or a mode change) the inner instructions
			// don't appear to be floating in midair.
		    if (xDiff == 0 && yDiff == 0)
		    {
			    return;
		    }

		    var soi = Instruction as ScopeOwningInstruction;
		    if (soi != null)
		    {
			    foreach (var scope in soi.Scopes)
			    {
				    foreach (var ins in scope.InnerSequences)
				    {
					    Vector3 originalPosition = ins.View.Position();
					    ins.View.InternalSetStripPositionMaintainOffsets(new Vector3(originalPosition.x + xDiff, originalPosition.y + yDiff, originalPosition.z));
				    }

				    // The first inner instruction is moved separately. When the left edge moved
				    // left (xDiff > 0), its link is also turned into a wire.
				    if (scope.FirstInnerInstruction != null)
				    {
					    Vector3 originalPosition = scope.FirstInnerInstruction.View.Position();
					    scope.FirstInnerInstruction.View.InternalSetStripPositionMaintainOffsets(new Vector3(originalPosition.x + xDiff, originalPosition.y + yDiff, originalPosition.z));

					    if (xDiff > 0)
					    {
						    scope.FirstInnerInstruction.ReplacePrevInstructionWithWire();
					    }
				    }

				    foreach (var comment in scope.InnerComments)
				    {
					    Vector3 originalPosition = comment.View.Position();
					    comment.View.SetPositionMaintainOffset(new Vector3(originalPosition.x + xDiff, originalPosition.y + yDiff, originalPosition.z));
				    }
			    }
		    }
	    }

	    public override void EnableInnerInstructionsColliders(bool enable)
	    {
		    var vScope = ((ScopeOwningInstruction) Instruction).VisibleScope;
		    if (vScope.FirstInnerInstruction != null)
		    {
			    // Walks the visible scope's first strip only when its first block's snap collider
			    // state differs from the requested one.
			    if (vScope.FirstInnerInstruction.View.BlockViewContainer.SnapCollidersEnabled() != enable)
			    {
				    for (var i = vScope.FirstInnerInstruction; i != null; i = i.NextInstruction)
				    {
					    i.View.BlockViewContainer.EnableSnapColliders(enable);
				    }
			    }
		    }
	    }

	    /// <summary>
	    /// Resets this block, re-places the following strip without offsets, then repeats up
	    /// through every ancestor.
	    /// </summary>
	    public void RestoreRememberedSize()
	    {
			ResetVisualResize();
            UpdateInnerCanvasShapeCollider();

            if (Instruction.NextInstruction != null)
            {
                Instruction.NextInstruction.View.InternalSetStripPositionMaintainOffsets(RightAttachPoint.transform.position);
            }

            Instruction.View.ResetLocalOffset(UPDATE_MODE_ALL_AFTER);
            if (Instruction.ParentInstruction != null)
            {
                var parentView = (StretchableInstructionBlockView) Instruction.ParentInstruction.View;
                parentView.RestoreRememberedSize();
            }
        }

		public void ShrinkAtStartOfDrag(float offset)
		{
			// Shrinks from the right by offset, but never below MinWidth. Example: MinX 0, MaxX
			// 400, offset 150, MinWidth 280 gives a width of 280.
			DoVisualResize(Rect.MinMaxRect(MinX, MinY, Mathf.Max(MaxX - offset, MinX + MinWidth), MaxY), false, false, false);
			CommitVisualResize();
		}

		public void AccommodateForNow(Instruction toBeInserted, Instruction strip)
        {
            if (toBeInserted == null)
            {
                return;
            } 

			// The ghost's position is saved before the resize and put back after it.
			var originalGhostPosition = toBeInserted.View.Ghost.transform.position;

	        bool onMainStreetLevel;
	        if (strip != null)
	        {
				// Strips off the main street are ignored. With no strip, the ghost is treated as
				// being on the main-street level.
				if (!strip.IsOnMainStreet)
		        {
			        return;
		        }
		        onMainStreetLevel = IsOnMainStreetLevel(strip);
			}
	        else
	        {
		        onMainStreetLevel = true;
	        }

			Rect boundingRect = toBeInserted.View.Ghost.VisualBounds;

			Rect ghostBounds = toBeInserted.View.Ghost.VisualBounds;
			ExpandRectToAccommodateInstructionPlusMargins(ref boundingRect, ghostBounds, toBeInserted, onMainStreetLevel);

			if (strip != null)
			{
				Instruction lastInnerIns = strip.RightMostInstruction;
				Rect lastInnerBounds = lastInnerIns.View.Bounds;
				ExpandRectToAccommodateInstructionPlusMargins(ref boundingRect, lastInnerBounds, toBeInserted, onMainStreetLevel);
			}

		    // Height is pinned to the committed bounds, so only the width can grow here.
		    boundingRect.yMin = MinY;
		    boundingRect.yMax = MaxY;

            AccommodateRect(boundingRect, true);

			toBeInserted.View.Ghost.transform.position = originalGhostPosition;

			// Climbs ancestors while the current instruction is on a main street. Each ancestor
			// stretches to fit its scope's main-street end plus margins.
			Instruction currentIns = Instruction;
			while (currentIns != null && currentIns.ContainingScope != null && currentIns.IsOnMainStreet)
			{
				var scopeView = (StretchableInstructionBlockView) currentIns.ParentInstruction.View;
				Instruction end = currentIns.ContainingScope.MainStreetEnd;
				if (end != null)
				{
					Rect endRect = end.View.VisualBounds;
					ExpandRectToAccommodateInstructionPlusMargins(ref endRect, endRect, end, end.IsOnMainStreet);
					scopeView.AccommodateRect(endRect, true);
					currentIns = currentIns.ParentInstruction;
				}
				else
				{
					currentIns = null;
				}
			}
		}

		/// <summary>
		/// Accommodate a strip of instructions which are to the right of a given instruction.
		/// i.e. stretch beyond the end of this instruction if needed to accommodate all of the specified strip.
		/// This enables stretchable blocks to push away all of their own strip or surrounding situations which
		/// they are involved in.
		/// </summary>
		/// <param name="startIns"></param>
		/// <param name="duringDrag"></param>
		public void AccommodateRestOfStrip(Instruction startIns, bool duringDrag = false)
		{
			if (startIns.View == null)
			{
				return; // Occurs when it's an inner instruction and the scope view is closed (collapsed)
			}

			Rect startInstructionRect = startIns.View.VisualBounds;
			for (var ins = startIns; ins != null; ins = ins.NextInstruction)
			{
				ExpandRectToAccommodateInstructionPlusMargins(ref startInstructionRect, ins);
			}
            AccommodateRect(startInstructionRect, duringDrag);
        }

	    /// <summary>
	    /// Starts from the committed bounds, so the block only grows. Instructions without views
	    /// are skipped.
	    /// </summary>
	    public void AccommodateInstructionList(IEnumerable<Instruction> insList, bool duringDrag = false)
	    {
		    float minX = MinX;
		    float minY = MinY;
		    float maxX = MaxX;
		    float maxY = MaxY;

		    var boundingRect = Rect.MinMaxRect(minX, minY, maxX, maxY);
		    foreach (var ins in insList)
		    {
			    if (ins.View == null)
			    {
				    continue;
			    }

			    ExpandRectToAccommodateInstructionPlusMargins(ref boundingRect, ins);
		    }

			AccommodateRect(boundingRect, duringDrag);
		}

	    public void AccommodateComment(CommentView view)
	    {
		    if (view == null)
		    {
			    return;
		    }

			// Comments get the plain inner-canvas margins on all four sides.
			var boundingRect = view.VisualBounds;
			AddSimpleMarginsToRect(ref boundingRect);
			AccommodateRect(boundingRect);
		}

	    private void AccommodateRect(Rect blockRect, bool duringDrag = false)
	    {
			float minX = MinX;
		    float minY = MinY;
		    float maxX = MaxX;
		    float maxY = MaxY;

		    var boundingRect = Rect.MinMaxRect(minX, minY, maxX, maxY);
		    PositionHelper.ExpandRectToAccommodateRect(ref boundingRect, blockRect);

		    // During a drag the rect is shifted so the left edge stays at MinX. Example: MinX 0
		    // and a rect from −40 to 300 give 0 to 340. The result stays uncommitted, with the
		    // following strip moved by offset.
		    if (duringDrag)
		    {
				float xDiff = MinX - boundingRect.xMin;
			    boundingRect.xMin += xDiff;
				boundingRect.xMax += xDiff;
				DoVisualResize(boundingRect, true, true);
				UpdateInnerCanvasShapeCollider();
		    }
		    else
		    {
			    DoVisualResize(boundingRect, true, false);
			    CommitVisualResize();
			}

			ClearInnerBlocksBoundsCache();
		}

	    public void OnPreLoseChild(Instruction oldChild, Scope lostFromScope)
	    {
			// A child leaving changes the inner bounds, so the cache is dropped.
			ClearInnerBlocksBoundsCache();
		}
		#region InnerBounds

			private Rect InnerBlocksBounds
			{
				get
				{
					Rect result;
					if (innerBlocksBoundsCache != null)
					{
						return (Rect)innerBlocksBoundsCache;
					}

					result = RecalculateInnerBlocksBounds();
					innerBlocksBoundsCache = result;
					return result;
				}
			}

			private void ClearInnerBlocksBoundsCache()
			{
				innerBlocksBoundsCache = null;
			}

	        private Rect RecalculateInnerBlocksBounds()
	        {
				// Initialize at the opposite extremes so that these are overwritten by the first element
		        var boundingRect = new Rect(float.MaxValue / 2, float.MaxValue / 2, float.MinValue, float.MinValue);

		        // Walks every scope, not only the visible one. Suspended strips are skipped, and
		        // each strip is followed to its end through NextInstruction.
		        ScopeOwningInstruction i = (ScopeOwningInstruction) Instruction;
		        foreach (Scope scope in i.Scopes)
		        {
			        if (scope.FirstInnerInstruction != null && !scope.FirstInnerInstruction.IsSuspended)
			        {
				        ExpandRectToAccommodateStrip(ref boundingRect, scope.FirstInnerInstruction);
				    }

					foreach (Instruction ins in scope.InnerSequences)
					{
						if (ins.IsSuspended)
						{
							continue;
						}
						ExpandRectToAccommodateStrip(ref boundingRect, ins);
					}

					foreach (Comment comment in scope.InnerComments)
					{
						ExpandRectToAccommodateComment(ref boundingRect, comment);
					}
                }

                return boundingRect;
	        }

			private void ExpandRectToAccommodateStrip(ref Rect bounds, Instruction strip)
	        {
                // Views that are null are skipped, while the walk continues to the next
                // instruction.
                for (Instruction ins = strip; ins != null; ins = ins.NextInstruction)
		        {
			        if (ins.View == null)
					{
						continue;
					}

			        ExpandRectToAccommodateInstructionPlusMargins(ref bounds, ins);
		        }
	        }

	        private void ExpandRectToAccommodateComment(ref Rect bounds, Comment comment)
	        {
				if (comment.View == null)
				{
					return;
				}

				Rect viewBounds = comment.View.VisualBounds;
				AddSimpleMarginsToRect(ref viewBounds);
				PositionHelper.ExpandRectToAccommodateRect(ref bounds, viewBounds);
	        }

	        /// <summary>
	        /// Grows the rect by the four inner-canvas margins.
	        /// </summary>
	        private void AddSimpleMarginsToRect(ref Rect viewBounds)
	        {
		        viewBounds.yMin -= InnerCanvasMarginBot;
		        viewBounds.yMax += InnerCanvasMarginTop;
		        viewBounds.xMin -= InnerCanvasMarginLeft;
		        viewBounds.xMax += InnerCanvasMarginRight;
	        }

			private void ExpandRectToAccommodateInstructionPlusMargins(ref Rect bounds, Instruction ins)
		    {
				bool onMainStreetLevel = IsOnMainStreetLevel(ins);

			    Rect viewBounds = ins.View.VisualBounds;

				ExpandRectToAccommodateInstructionPlusMargins(ref bounds, viewBounds, ins, onMainStreetLevel);
			}

			/// <summary>
			/// Within 2 units vertically of this block's position line.
			/// </summary>
			private bool IsOnMainStreetLevel(Instruction ins)
			{
				Vector3 insPos = ins.View.Position();
				return Mathf.Abs(insPos.y - Position().y) < 2;
			}

			private void ExpandRectToAccommodateInstructionPlusMargins(ref Rect bounds, Rect toInclude, Instruction instruction, bool onMainStreetLevel)
			{
				// The extra margins for the left / right side tell us how much space to leave around blocks which are placed on the main street.
				// This opens up more of an "escape" area for the block, so that it can be dragged away (or mode changed) - since it's currently closely hugging
				// the original block due to the heavy-handed wire placement, this gives us a chance to make it easier to reverse dragging operations and avoid pitfalls.
				var viewBounds = toInclude;

				// Nested stretchables use GetStretchableMarginY. Other blocks use the plain top
				// and bottom margins.
				if (instruction is ScopeOwningInstruction)
				{
					float minAdd;
					float maxAdd;
					GetStretchableMarginY(instruction, out minAdd, out maxAdd);
					viewBounds.yMin -= minAdd;
					viewBounds.yMax += maxAdd;
				}
				else
				{
					viewBounds.yMin -= InnerCanvasMarginBot;
					viewBounds.yMax += InnerCanvasMarginTop;
				}

			    if (onMainStreetLevel)
			    {
				    var extraInner = FrontBlockWidth;
				    var extraOuter = BackBlockWidth;

				    // When the instruction is this block's own parent, the parent's front and back
				    // widths are used.
				    if (instruction is ScopeOwningInstruction && Instruction.ParentInstruction == instruction)
				    {
					    var otherSOView = (StretchableInstructionBlockView) instruction.View; 
						extraInner = otherSOView.FrontBlockWidth;
						extraOuter = otherSOView.BackBlockWidth;
					}

					viewBounds.xMin -= extraInner;
					viewBounds.xMax += extraOuter;
				}
				else
				{
					viewBounds.xMin -= InnerCanvasMarginLeft;
					viewBounds.xMax += InnerCanvasMarginRight;

					// A switch view widens the left side further by FrontBlockWidth minus twice
					// the left margin. Example: widths 120 and 40 give a total left extension of
					// 40 + 40 = 80.
					if (this is SwitchInstructionBlockView)
					{
						viewBounds.xMin -= FrontBlockWidth - InnerCanvasMarginLeft * 2;
					}
				}

                PositionHelper.ExpandRectToAccommodateRect(ref bounds, viewBounds);
			}

		    /// <summary>
		    /// Switch instructions get 60 extra at the top. Example: 20 + 60 = 80.
		    /// </summary>
		    protected void GetStretchableMarginY(Instruction instruction, out float yMin, out float yMax)
		    {
			    yMin = InnerCanvasMarginBot;
			    yMax = InnerCanvasMarginTop;

				if (instruction is SwitchInstruction)
			    {
					yMax += 60;
				}
		    }

			#endregion
			#region CleanupMethods

		    public override void CleanUpBeforeDestroy()
		    {
			    // After the base cleanup, every scope is notified, including hidden ones.
			    base.CleanUpBeforeDestroy();
			    foreach (Scope scope in ScopeOwningInstruction.Scopes)
			    {
				    scope.OnPreDestroy();
			    }
			}

			private void MarkInternalAsDirtyForWiring()
		    {
			    if (ActiveScopeView == null) //give it a chance to start up
			    {
				    return;
			    }

				// Only inner sequences reached by a wire, plus the scope's main-street end, are
				// marked.
				foreach (Instruction ins in ActiveScopeView.Scope.InnerSequences)
				{
					if (ins.PreviousWire != null)
					{
						ins.View.MarkAsDirtyForWiring(false);
					}
				}

				ActiveScopeView.Scope.MainStreetEnd.View.MarkAsDirtyForWiring(false);
			}

			/// <summary>
			/// The non-recursive form marks only this block. The recursive form descends into every
			/// scope, not only the active one.
			/// </summary>
			public override void MarkAsDirtyForWiring(bool recursive = false)
		    {
			    base.MarkAsDirtyForWiring(recursive);
			    if (!recursive)
			    {
				    return;
			    }

				foreach (Scope s in ScopeOwningInstruction.Scopes)
			    {
				    foreach (Instruction ins in s.AllInnerInstructions())
				    {
						if (ins.View == null)
					    {
						    // An instruction without a view is skipped, and the walk goes on.
						    continue;
					    }

					    ins.View.MarkAsDirtyForWiring(recursive);
					}
			    }
			}

			#endregion
			public virtual void EnableCanvasMasking(bool isEnabled)
	    {
		    // The default is a no-op since, for most scope-owning instructions, the display of the canvas
		    // is static and not dependent on data that has to be loaded during a game.
	    }
    }
}
