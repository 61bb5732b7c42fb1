/*
 * Displays and edits one comment on the canvas, either at top level or inside a stretchable
 * instruction block. Initialize binds the Comment model, registers its id with the instruction
 * manager and wires the input field so that edits update the model and the shown text is refreshed
 * on the next Update. Dragging a resize handle updates the rect and may push the parent block's
 * visual bounds outward once the comment grows into the parent's margins; CommitVisualResize then
 * fixes the new bounds and commits the parent too. Position is split into a logical position and a
 * visual local offset, so the comment can be shown displaced without moving it.
 */
using Managers;
using Modi;
using Model;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Utils;

namespace Views
{
	[RequireComponent(typeof(RectTransform))]
	public class CommentView : CanvasView, IResizable
	{
		/** WORKFLOW:
		 * When scaling up (visual only) and we want to show the change we cannot do this immediately,
		 * because it will override mouse pointer raycasts (meaning hover effects and following showel).
		 * The consequence is that we have to resize in two steps.
		 * 
		 * 	1.) We recalculate the size and check if pushing should happen 
		 * 	2.) When pushing we must wait for the parent to update its size (but we update the bounds according to the new size) 
		 * 	3.) On the mouse up / commit event, we take the latest bounds, update our max values and tell our parent to update its visuals as well.
		 */

		private enum PushDir { Right, Left, Up, Down };

		/// <summary>
		/// Two clicks closer than this many seconds count as a double click, which enters text
		/// editing.
		/// </summary>
		private const float durationThreshold = 0.5f;

		/// <summary>
		/// Committed bounds, refreshed by CommitVisualResize and SetPosition; VisualBounds reads
		/// the live rect instead.
		/// </summary>
		private Rect bounds;
		private string id;
		public BoxCollider2D ShapeCollider;
		/// <summary>
		/// Set by input edits and cleared by UpdateText; Update polls it every frame.
		/// </summary>
		private bool textDirty = true;
		private string DisplayText;
		private RectTransform rectTransform;

        private TextMeshProUGUI TextView;
        public Text UTextView;
        
        private InputField UInputField;

		private float _lastClick;

		/// Pushing Objects ///
		private float[] PushHitCoordinate = new float[4];
		/// <summary>
		/// Indexed by PushDir cast to int, alongside PushHitCoordinate; a push stays latched per
		/// direction until the comment shrinks back past its hit coordinate or the resize is
		/// committed.
		/// </summary>
		private bool[] isPushing = new bool[4];

        private BlockResizer resizer;

        //============UI

        public float MinWidth
        {
            get
            {
                return 200f;
            }
        }

        public float MinHeight
        {
            get
            {
                return 100f;
            }
        }

        //============================================//
        //        BOUNDS / POSITION CALCULATION       //
        //============================================//

        public Rect VisualBounds
        {
            get
            {
                // The rect position is treated as the top-left corner, so yMin is position.y minus
                // the height; e.g. position (10, 300) and size (200, 100) give a rect from y 200
                // to 300.
                float h = rectTransform.sizeDelta.y;
                Vector3 position = rectTransform.position;
                return new Rect(position.x,
                                rectTransform.position.y - h,
                                rectTransform.sizeDelta.x,
                                h);
            }
        }

		public override Rect Bounds
		{
            get { return bounds; }
        }

		/// Relative comment position. Use this to determine where the comment is.
		public Vector3 localOffset;

        //============================================//
        //                     MODEL                  //
        //============================================//

		public Comment Comment { get; private set; }

		public string Text
		{
			get { return Comment.Text; }
			// The model keeps the raw text; only the display copy has unprintable characters
			// filtered out.
			private set
			{
				Comment.Text = value;
				DisplayText = TextHelper.FilterUnprintableCharacters(value);
			}
		}

		public void Initialize(Comment comment)
		{
            Initialize();
			
			Comment = comment;
			id = Comment.Id;

			TextView = GetComponentInChildren<TextMeshProUGUI>();
			UInputField = GetComponentInChildren<InputField>();
			// Edits made in the field flow back into the model through OnInputValueChange.
			UInputField.onValueChange.AddListener(OnInputValueChange);

			rectTransform = transform as RectTransform;
			UInputField.text = Comment.Text;
			// Both editors start disabled; a double click hands the input field to a new
			// TextEditModus.
			UInputField.enabled = false;
			TextView.enabled = false;

            UpdateUI();

			// CleanUpBeforeDestroy undoes this registration through RemoveCommentId.
			AppManager.Instance.InstructionManager.AddId(id, Comment);
		}

        public override void OnPointerClick(PointerEventData eventData)
		{
			// Every click updates the timestamp, so a third fast click counts as another double
			// click.
			bool isDoubleClick = Time.time - _lastClick < durationThreshold;
			_lastClick = Time.time;

			if (isDoubleClick)
				DoDoubleClick();
			else
                base.OnPointerClick(eventData);
        }

        protected void DoDoubleClick()
		{
            if (!AppManager.UIMainModus.IsInProgrammingCanvasMode(out ProgrammingCanvasModus programModus))
                return;

            // Added only if not already editing text and the current modus allows the transition.
            if (!(programModus.EditModus.Modus is TextEditModus) && programModus.CanTransitionTo(typeof(TextEditModus)))
                programModus.EditModus.AddModusAuto(new TextEditModus(UInputField));
        }

		private void OnInputValueChange(string value)
		{
			Text = value;
			textDirty = true;
		}

        private void Update()
		{
			if (textDirty)
			{
				UpdateText();
			}
		}

		public void UpdateText()
		{
			if (TextView != null)
			{
				TextView.text = DisplayText;
			}
			if (UTextView != null)
			{
				UTextView.text = DisplayText;
			}
			textDirty = false;
		}

        /// <summary>
        /// Update the display text and background image respectively to the current Color and Text of this model
        /// </summary>
        public void UpdateUI()
        {
            UpdateText();
            var iconName = "Comment";

            // Yellow maps to the _Orange sprite; colors not listed keep the plain Comment sprite
            // name.
            switch (Comment.Color)
            {
                case EV3Programs.Representation.CommentColor.Yellow:
                    iconName += "_Orange";
                    break;
                case EV3Programs.Representation.CommentColor.Green:
                    iconName += "_Green";
                    break;
                case EV3Programs.Representation.CommentColor.Purple:
                    iconName += "_Purple";
                    break;
            }
			BackgroundImage.sprite = AppManager.Instance.SpriteManager.Load(iconName, BaseSpriteManager.use4x);
        }

        private bool IsPushing(PushDir dir)
        {
            return isPushing[(int)dir];
        }

		/// <summary>
		/// Sets the size directly with no pushing, then commits so bounds and collider match it.
		/// </summary>
		public void Resize(float w, float h)
		{
			rectTransform.sizeDelta = new Vector2(w, h);
            CommitVisualResize();
		}

        public Vector3 ResizeButtonOffset(Vector2 corner)
        {
            return Vector3.zero;
        }

        /// <summary>
        /// Don't call this! Call ResizeHandle.SetBounds instead!
        /// </summary>
        public void SetVisualSizeFromResizeHandle(Rect newBounds)
        {
            // get old bounds
            var rectTransform = this.rectTransform;
            Vector3 position = rectTransform.position;
            // Measured like VisualBounds, with the top edge at position.y, before the rect
            // changes.
            var oldBounds = new Rect(position.x,
                            position.y - rectTransform.rect.height,
                            rectTransform.sizeDelta.x,
                            rectTransform.sizeDelta.y
                        );

            // Pushing is computed against the pre-change bounds, so it has to run before the rect
            // is overwritten.
            DoParentScopePushing(oldBounds, newBounds);

            //set new values (bounds, position, size, ...)
            this.rectTransform.position = new Vector3(newBounds.xMin, newBounds.yMax, 0);
            this.rectTransform.sizeDelta = newBounds.size;
        }

        private void DoParentScopePushing(Rect oldBounds, Rect newBounds)
        {
            // A comment at top level has no parent scope to push.
            if (Comment.ParentInstruction == null) return;

	    var parent = Comment.ParentInstruction.View as StretchableInstructionBlockView;
	    Rect scopeBounds = parent.Bounds;

            // Inflating by the parent's inner margins makes pushing start when the comment enters
            // the margin, not only when it crosses the scope edge.
            Rect checkBoundsForPushing = newBounds;
            checkBoundsForPushing.yMin -= parent.InnerCanvasMarginBot;
            checkBoundsForPushing.yMax += parent.InnerCanvasMarginTop;
            checkBoundsForPushing.xMin -= parent.InnerCanvasMarginLeft;
            checkBoundsForPushing.xMax += parent.InnerCanvasMarginRight;

            // test for pushing and set hitCoordinates v
            for (int d = 0; d < 4; d++)
            {
                var dir = (PushDir)d;

                if (IsPushing(dir) || !ShouldBePushing(oldBounds, newBounds, dir))
                {
                    continue;
                }
                switch (dir)
                {
                    case PushDir.Up:
                        if (checkBoundsForPushing.yMax > scopeBounds.yMax)
                        {
                            // The hit coordinate is the comment edge value at which the inflated
                            // bounds reach the scope edge; e.g. scope yMax 500, top margin 20 and
                            // new yMax 490 give 500 - 510 + 490 = 480.
                            PushHitCoordinate[d] = scopeBounds.yMax - checkBoundsForPushing.yMax + newBounds.yMax;
                            isPushing[d] = true;
                        }
                        break;
                    case PushDir.Down:
                        if (checkBoundsForPushing.yMin < scopeBounds.yMin)
                        {
                            PushHitCoordinate[d] = scopeBounds.yMin - checkBoundsForPushing.yMin + newBounds.yMin;
                            isPushing[d] = true;
                        }
                        break;
                    case PushDir.Left:
                        if (checkBoundsForPushing.xMin < scopeBounds.xMin)
                        {
                            PushHitCoordinate[d] = scopeBounds.xMin - checkBoundsForPushing.xMin + newBounds.xMin;
                            isPushing[d] = true;
                        }
                        break;
                    case PushDir.Right:
                        if (checkBoundsForPushing.xMax > scopeBounds.xMax)
                        {
                            PushHitCoordinate[d] = scopeBounds.xMax - checkBoundsForPushing.xMax + newBounds.xMax;
                            isPushing[d] = true;
                        }
                        break;
                }
            }

            // update instruction's visual bounds and give feedback v
            for (int d = 0; d < 4; d++)
            {
                var dir = (PushDir)d;

                // Shrinking back past the hit coordinate releases the push and resets the parent's
                // visual resize.
                if (IsPushing(dir) && ShouldStopPushing(newBounds, dir))
                {
                    isPushing[d] = false;
                    parent.ResetVisualResize();
                }
            }

            bool parentDidPush = false;
            var parentVisualBounds = parent.VisualBounds;

            for (int d = 0; d < 4; d++)
            {
                var dir = (PushDir)d;

                if (IsPushing(dir))
                {
                    // The parent edge moves by how far the comment edge has travelled past the hit
                    // coordinate; continuing the example, a new yMax of 530 gives moveBy 50 and
                    // moves the parent's yMax to 550.
                    float moveBy = GetOffsetForPushDir(newBounds, dir);

                    switch (dir)
                    {
                        case PushDir.Up:
                            parentVisualBounds.yMax = scopeBounds.yMax + moveBy;
                            break;
                        case PushDir.Down:
                            parentVisualBounds.yMin = scopeBounds.yMin + moveBy;
                            break;
                        case PushDir.Left:
                            parentVisualBounds.xMin = scopeBounds.xMin + moveBy;
                            break;
                        case PushDir.Right:
                            parentVisualBounds.xMax = scopeBounds.xMax + moveBy;
                            break;
                    }

                    parentDidPush = true;
                }
            }

            if (parentDidPush)
            {
                // A visual-only resize of the parent; its bounds are committed later through
                // CommitVisualResize.
                parent.SetVisualSizeFromResizeHandle(parentVisualBounds);
            }
        }

        /// <summary>
        /// Pushing can start only in a direction the comment is growing toward.
        /// </summary>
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

        private bool ShouldStopPushing(Rect newBounds, PushDir dir)
        {
            float hitCoordinate = PushHitCoordinate[(int)dir];

            switch (dir)
            {
                case PushDir.Up: return newBounds.yMax < hitCoordinate;
                case PushDir.Down: return newBounds.yMin > hitCoordinate;
                case PushDir.Left: return newBounds.xMin > hitCoordinate;
                case PushDir.Right: return newBounds.xMax < hitCoordinate;
                default: return false;
            }
        }

        private float GetOffsetForPushDir(Rect newBounds, PushDir dir)
        {
            float hitCoordinate = PushHitCoordinate[(int)dir];
            switch (dir)
            {
                case PushDir.Up: return newBounds.yMax - hitCoordinate;
                case PushDir.Down: return newBounds.yMin - hitCoordinate;
                case PushDir.Left: return newBounds.xMin - hitCoordinate;
                case PushDir.Right: return newBounds.xMax - hitCoordinate;
                default: return 0;
            }
        }

        public void CommitVisualResize()
        {
            //get bounds from rect transform (once)
            bounds = VisualBounds;

            // reset pushing flags
            bool didPush = false;
            // Flags are cleared before the parent commits, so the next handle drag starts with no
            // latched push.
            for (int d = 0; d < 4; d++)
            {
                var dir = (PushDir)d;
                didPush |= IsPushing(dir);
                isPushing[d] = false;
            }

            // The parent commits only if this resize pushed it.
            if (didPush) (Comment.ParentInstruction.View as StretchableInstructionBlockView).CommitVisualResize();

            UpdateShapeCollider();
        }

        private void UpdateShapeCollider()
        {
            var actualBlock = VisualBounds;
            // Only the size follows the visual bounds; the collider offset is left as configured.
            ShapeCollider.size = actualBlock.size;
        }

        public void EnableResizeButtons(bool enable)
        {
            // The resize handle is created or destroyed only on a change of state, so repeated
            // calls with the same value do nothing.
            if (!enable && resizer != null)
            {
                Destroy(resizer.gameObject);
                resizer = null;
            }
            else if (enable && resizer == null)
            {
                resizer = AppManager.Instance.InstructionBlockViewFactory.CreateBlockResizer(this);
            }
        }

        public override void SetHighlight(bool enable)
        {
            base.SetHighlight(enable);
            // Resize handles appear only when this comment is the sole selected item, and go
            // whenever it is deselected.
            if (!enable || SelectManager.Count == 1)
            {
                EnableResizeButtons(enable);
            }
        }

        /// <summary>
        /// Runs after the comment is first placed; drops any offset and commits the bounds at that
        /// spot.
        /// </summary>
        public override void PostFirstPlacement()
        {
            // if visual and actual position are not the same, reset local offset
            localOffset = Vector3.zero;
            CommitVisualResize();
        }

        public override Vector3 Position()
        {
            // The logical position is the visual position minus the offset; e.g. transform at
            // (110, 200) with offset (10, 0) gives (100, 200).
            return transform.position - localOffset;
        }

        public override void SetPosition(Vector3 position)
        {
            // A logical move makes visual and logical positions equal and re-captures the
            // committed bounds.
            base.SetPosition(position);
            localOffset = Vector3.zero;
            bounds = VisualBounds;
        }

        public void SetPositionMaintainOffset(Vector3 position)
        {
            // Moves the logical position while keeping the visual displacement, then restores the
            // previously committed bounds.
            var currentVisualOffset = GetLocalOffset();
            var oldBounds = bounds;
            SetPosition(position);
            SetLocalOffset(currentVisualOffset);
            bounds = oldBounds;
        }

        public override void SetVisualPosition(Vector3 position)
        {
            // Must run before the transform moves, because Position() reads the transform.
            localOffset = position - Position();
            base.SetVisualPosition(position);
        }

        public void AcceptVisualPosition()
        {
            // Adopts the displayed position as the logical one, clearing the offset.
            SetPosition(transform.position);
        }

        public void ResetLocalOffset()
        {
            // Snaps the view back to its logical position and clears the offset.
            SetPosition(transform.position - localOffset);
        }

        public override Vector3 GetLocalOffset()
        {
            return localOffset;
        }

        public void SetLocalOffset(Vector3 offset)
        {
            // Goes through SetVisualPosition so that localOffset ends up equal to the given
            // offset.
            SetVisualPosition(Position() + offset);
        }

        public override Vector3 RelativePosition
        {
            get
            {
                // Inside a parent block positions are expressed relative to that block through its
                // child conversion; at top level they are absolute.
                if (Comment.ParentInstruction != null)
                {
	                var parent = Comment.ParentInstruction.View as StretchableInstructionBlockView;
                    return parent.ToRelativePositionForChild(Position());
                }
                return Position();
            }
            set
            {
                SetPosition(ToAbsolutePosition(value));
            }
        }

        public override Vector3 ToAbsolutePosition(Vector3 relativePos)
        {
            if (Comment.ParentInstruction != null)
            {
	            var parent = Comment.ParentInstruction.View as StretchableInstructionBlockView;
                return parent.ToAbsolutePositionForChild(relativePos);
            }
            return relativePos;
        }

        public override void CleanUpBeforeDestroy()
        {
            // Undoes the scope link, the resize handle, the selection and the id registration set
            // up during use and in Initialize.
            Comment.DisconnectFromContainingScope();
            EnableResizeButtons(false);
            Managers.AppManager.Instance.SelectionManager.TryRemoveItem(this);
            Managers.AppManager.Instance.InstructionManager.RemoveCommentId(id);
        }

        public override Scope GetContainingScope()
        {
            return Comment.ContainingScope;
        }
    }
}
