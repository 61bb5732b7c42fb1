/*
 * Creates block and comment views on the programming canvas, places them at a click or drag point,
 * and refreshes port warnings when brick hardware changes. InstantiateBlock builds a container and
 * an instruction view through factories, parents both under the canvas content, applies the scale
 * and sets the position. The FromId and FromClick variants add selection, scope membership,
 * snapping and an undo record on top of that. InitiateInstructionDrag centers the view on the
 * pointer, stores the pointer offset and fires pointer-down and begin-drag events so the view's
 * own drag handling takes over. Brick notifications only set a flag that LateUpdate consumes once
 * per frame; Initialize must run before any method that uses the selection manager.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using Messaging;
using Views;
using System.IO;
using UnityEngine.UI;
using Utils;
using Model;
using BlockDefs;
using Modi;
using Undo;
namespace Managers
{
    /// <summary>
    /// Holds a file name together with its raw bytes; ToString reads Bytes.Length, so it needs
    /// non-null contents.
    /// </summary>
    class ImportFile
    {
        private string fileName;
        private byte[] fileContents;

        public ImportFile(string fileName, byte[] fileContents)
        {
            this.fileName = fileName;
            this.fileContents = fileContents;
        }

        public string Name
        {
            get { return this.fileName; }
        }

        public byte[] Bytes
        {
            get { return this.fileContents; }
        }

        override public String ToString()
        {
            return this.GetType().Name + "@" + GetHashCode() + "[ File name: " + Name + ", Size: " + Bytes.Length + " bytes ]";
        }
    }

    public class ViewManager : Manager
    {
        public int count;

        public float viewScaleFactor = 1;
        /// <summary>
        /// Assigned in Initialize and null until then; every selection call below depends on it.
        /// </summary>
        SelectionManager selectManger = null;
        /// <summary>
        /// Set by the brick notification handlers and cleared in LateUpdate, so several
        /// notifications in one frame cause a single refresh.
        /// </summary>
        private bool warningUpdateScheduled = false;

        public ViewManager()
        {
        }

        /// <summary>
        /// Caches the selection manager and subscribes to the three brick notifications, each of
        /// which only schedules a port-warning refresh.
        /// </summary>
        public override void Initialize()
        {
            selectManger = AppManager.Instance.SelectionManager;

            NotificationCenter.Instance.PBrickPortDeviceChanged += OnPortDeviceChanged;
            NotificationCenter.Instance.PBrickConnected += OnBrickConnected;
            NotificationCenter.Instance.PBrickDisconnected += OnBrickDisconnected;
        }

        /// <summary>
        /// A view counts as active exactly when the selection manager holds it.
        /// </summary>
        public bool IsActiveView(CanvasView view)
        {
            return selectManger.HasItem(view);
        }

        /// <summary>
        /// The id may be null and is passed unchanged to the instruction view factory. The
        /// container is parented to the canvas content before the scale factor and position are
        /// applied, so both act on the final hierarchy.
        /// </summary>
        public BlockView InstantiateBlock(Vector3 position, IBlockDefinition blockDefinition, string id = null)
		{
			var containerObject = AppManager.Instance.BlockViewContainerFactory.CreateView(blockDefinition);
			var blockViewContainer = containerObject.GetComponent<BlockViewContainer>();
			var blockView = AppManager.Instance.InstructionBlockViewFactory.CreateInstructionBlockView(blockViewContainer, blockDefinition, id);

			// Parent::Attach new instruction view to container
			blockView.transform.SetParent(blockViewContainer.transform);

			// Parent::At parent new container to canvas content
			blockViewContainer.transform.SetParent(AppManager.Instance.GUIManager.ProgrammingCanvasContent.transform);

			blockViewContainer.ApplyViewmanagerScaleFactor();

			// Position::Set correct local position
			blockViewContainer.SetPosition(position);

			return blockView;
		}

		/// <summary>
		/// Unlike blocks, a comment has no container: it goes straight under the canvas content and
		/// gets a world position, and PostFirstPlacement runs only after parenting and placement.
		/// </summary>
		public CommentView InstantiateComment(Vector3 position, Persistence.Comment comment)
		{
			var commentView = AppManager.Instance.InstructionBlockViewFactory.CreateCommentView(comment);
			commentView.transform.SetParent(AppManager.Instance.GUIManager.ProgrammingCanvasContent.transform);
			commentView.transform.position = position;
			commentView.PostFirstPlacement();
			return commentView;
		}

        /// <summary>
        /// The position is applied to the container in InstantiateBlock and again to the block view
        /// itself, then the container's local z is flattened to 0 before the block is marked
        /// initialized and becomes the only selection.
        /// </summary>
        public BlockView InstantiateBlockFromId(Vector3 position, IBlockDefinition blockDefinition, String id)
        {
            var blockView = InstantiateBlock(position, blockDefinition, id);
            blockView.SetPosition(position);
            PositionHelper.AdjustLocalPositionZ(blockView.BlockViewContainer.transform, 0.0f);
            blockView.IsInitialized = true;

            // Eigentlich zu viel ("Single Selection" um die man sich nicht kümmern muss),
            // aber wirklich sauber ist es mit der jetzigen Architektur super schwer.
            selectManger.AddAsSingleItem(blockView);

            return blockView;
        }

        /// <summary>
        /// The position is a screen point: it is converted to world space for placement, but the
        /// raw screen point is what GetCanvasAtPosition receives.
        /// </summary>
        public void InstantiateCommentFromClick(Vector3 position, Views.CommentView commentView)
        {
            // Position new instruction view
            SetInitialBlockViewPosition(commentView, Camera.main.ScreenToWorldPoint(position));

            // check if there is a StretchableInstructionBlockView at the position
            Scope scope = null;
            // Raycasts on the content group are enabled only for the canvas lookup and switched
            // off again straight after it, so the hit test can reach canvases inside the content.
            AppManager.Instance.GUIManager.ProgrammingCanvasContentGroup.blocksRaycasts = true;
            GameObject canvas = AppManager.Instance.GUIManager.GetCanvasAtPosition(position, null);
            commentView.SetParentTransform(canvas.transform);
            AppManager.Instance.GUIManager.ProgrammingCanvasContentGroup.blocksRaycasts = false;
            // GetComponentInParent also searches ancestors, so a click anywhere inside a
            // stretchable block's body finds that block and its visible scope.
            StretchableInstructionBlockView stretchableView = canvas.GetComponentInParent<StretchableInstructionBlockView>();
            if (stretchableView != null)
            {
                scope = stretchableView.ScopeOwningInstruction.VisibleScope;
            }

            // Set correct z Pos
            PositionHelper.AdjustLocalPositionZ(commentView.transform.parent, 0.0f);

            selectManger.AddAsSingleItem(commentView);
            commentView.PostFirstPlacement();

            // add the comment to the loose children of a stretchable view
            if (scope != null)
            {
                // Becoming a loose child of the scope has to happen before AccommodateInParent, so
                // the parent already includes the comment when it adjusts; the recorded diff
                // action then captures the finished change for undo.
                commentView.Comment.SetToLooseInnerOf(scope);
            }
            commentView.Comment.AccommodateInParent();

            ActionManager.Instance.RecordAction(ProgramDiffAction.Get());
        }

        /// <summary>
        /// Start instructions always go onto the top-level canvas content. Any other instruction
        /// goes onto the canvas under the click, with the instruction passed to the lookup. After
        /// parenting, the steps run in this order: reachability update, selection, scope
        /// membership, snap, parent accommodation and undo record.
        /// </summary>
        public void InstantiateBlockFromClick(Vector3 position, Views.BlockView instructionBlockView)
        {
            // Position new instruction view
            SetInitialBlockViewPosition(instructionBlockView, Camera.main.ScreenToWorldPoint(position));

            // Parent new instruction view with respect to clicked position
            Model.Instruction instruction = instructionBlockView.Instruction;
            Scope scope = null;
            if (instruction.IsStart)
            {
                instructionBlockView.SetParentTransform(AppManager.Instance.GUIManager.ProgrammingCanvasContent.transform);
            }
            else
            {
                // check if there is a StretchableInstructionBlockView at the position
                AppManager.Instance.GUIManager.ProgrammingCanvasContentGroup.blocksRaycasts = true;
                GameObject canvas = AppManager.Instance.GUIManager.GetCanvasAtPosition(position, instruction);
                instructionBlockView.SetParentTransform(canvas.transform);
                AppManager.Instance.GUIManager.ProgrammingCanvasContentGroup.blocksRaycasts = false;
                StretchableInstructionBlockView stretchableView = canvas.GetComponentInParent<StretchableInstructionBlockView>();
                if (stretchableView != null)
                {
                    scope = stretchableView.ScopeOwningInstruction.VisibleScope;
                }
            }
            instructionBlockView.OnPlacedOnCanvas();

            // Set correct z Pos
            PositionHelper.AdjustLocalPositionZ(instructionBlockView.BlockViewContainer.transform, 0.0f);

            instruction.UpdateIsReachable();
            selectManger.AddAsSingleItem(instructionBlockView);
            instructionBlockView.PostFirstPlacement();

            // add the loose instructions clicked on
            if (scope != null)
            {
                instruction.SetToLooseInnerOf(scope);
            }

            instructionBlockView.Snap.SnapFromClick();

            instructionBlockView.Instruction.AccommodateInParent();

            ActionManager.Instance.RecordAction(ProgramDiffAction.Get());
        }

        // Ease drag & drop behavior by placing the pivot accordingly
        public void InitiateInstructionDrag(Vector3 position, PointerEventData eventData, CanvasView canvasView)
        {
            // The position is used as given here, with no screen-to-world conversion, unlike the
            // click variants.
            SetInitialBlockViewPosition(canvasView, position);

            // Place drag point pivot
            canvasView.DragAndDrop.InitialDragPoint = CalculateOffset(canvasView, position);

            // Item
            InitiateItemDrag(position, canvasView.transform.parent.gameObject, canvasView, eventData);
        }

        /// <summary>
        /// The !newObject test uses Unity's object truthiness, so it returns for both null and
        /// destroyed objects. Without event data only the z flattening is done.
        /// </summary>
        private void InitiateItemDrag(Vector3 position, GameObject newObject, CanvasView canvasView, PointerEventData eventData)
        {
            if (!newObject)
            {
                return;
            }

            // Figure out proper z-pos (2d-space-world) relative to active programming canvas
            PositionHelper.AdjustLocalPositionZ(newObject.transform, 0.0f);
            if (null == eventData)
            {
                return;
            }

            //simulate mouse events for new created item
            this.selectManger.AddAsSingleItem(canvasView);
            canvasView.SetHighlight(false);
            // The event data is rewritten so the new view looks like the object that was pressed
            // and is being dragged. Pointer-down then begin-drag are executed in that order,
            // matching a real press followed by a drag.
            eventData.dragging = true;
            eventData.pointerDrag = canvasView.gameObject;
            eventData.pointerPress = canvasView.gameObject;
            eventData.pointerEnter = canvasView.gameObject;
            EventSystem.current.SetSelectedGameObject(canvasView.gameObject);
            ExecuteEvents.Execute(canvasView.gameObject, eventData, ExecuteEvents.pointerDownHandler);
            ExecuteEvents.Execute(canvasView.gameObject, eventData, ExecuteEvents.beginDragHandler);
        }

        /// <summary>
        /// Offsets the point by minus half the block so the point ends up at the block's visual
        /// center. For a scaled size of 200x80 and a point (500,300), the half size is (100,-40)
        /// and the view is set to (400,340,0).
        /// </summary>
        private void SetInitialBlockViewPosition(CanvasView canvasView, Vector3 position)
        {
            Vector3 halfBlockSize = GetHalfBlockSize(canvasView);
            Vector3 moveHalfBlockUpLeft = -halfBlockSize;
            position.z = moveHalfBlockUpLeft.z = 0.0f;

            // Position::Set correct position
            canvasView.SetPosition(position + moveHalfBlockUpLeft);
        }

        /// <summary>
        /// The y half-size is negated because the block extends downward from its position. A
        /// scaled size of 200x80 gives (100,-40,0).
        /// </summary>
        private Vector3 GetHalfBlockSize(CanvasView canvasView)
        {
            Vector3 blockSize = canvasView.ScaledVisualSize;
            return new Vector3(blockSize.x, -canvasView.ScaledVisualSize.y, 0.0f) * 0.5f;
        }

        /// <summary>
        /// Returns the vector from the block's visual center to the pointer, which the drag uses as
        /// its pivot. Copying the pointer's z onto the center keeps the offset flat: a pointer at
        /// (500,300,5) and a center at (480,310) give (20,-10,0).
        /// </summary>
        private Vector3 CalculateOffset(CanvasView canvasView, Vector3 position)
        {
            Vector3 halfBlockSize = GetHalfBlockSize(canvasView);
            Vector3 blockVisualCenter = canvasView.GetWorldPosition(halfBlockSize, PositionHelper.GetTouchPosition());
            blockVisualCenter.z = position.z;
            return position - blockVisualCenter;
        }

        #region Wire update optimization

        /// <summary>
        /// Each of the three handlers only sets the flag, so a burst of port, connect and
        /// disconnect events leads to one refresh in LateUpdate.
        /// </summary>
        private void OnPortDeviceChanged(object sender, NotificationCenter.PBrickPortDeviceEventArgs e)
        {
            warningUpdateScheduled = true;
        }

        private void OnBrickConnected(object sender, NotificationCenter.PBrickConnectedEventArgs e)
        {
            warningUpdateScheduled = true;
        }

        private void OnBrickDisconnected(object sender, NotificationCenter.PBrickEventArgs e)
        {
            warningUpdateScheduled = true;
        }

        /// <summary>
        /// Runs the refresh at most once per frame, after the frame's notifications have arrived,
        /// and clears the flag only after the refresh.
        /// </summary>
        private void LateUpdate()
        {
            if (warningUpdateScheduled)
            {
                UpdatePortWarningVisibilities();
                warningUpdateScheduled = false;
            }
        }

        /// <summary>
        /// Start blocks are skipped; every other block view in the scene recomputes whether its
        /// port warning shows.
        /// </summary>
        public void UpdatePortWarningVisibilities()
        {
            foreach (BlockView instructionBlockView in AppManager.Instance.InstructionManager.GetBlockViewsInScene())
            {
                if (!instructionBlockView.Instruction.IsStart)
                {
                    instructionBlockView.UpdatePortWarningVisibility();
                }
            }
        }

        #endregion Wire update optimization

    }
}
