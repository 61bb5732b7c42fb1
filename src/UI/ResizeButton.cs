/*
 * A corner handle for a BlockResizer. Pointer-down replaces the top edit mode with
 * ResizeStretchableModus. Each drag sends the world point and this corner's direction to the
 * resizer. End of drag or a click sends the final point and passes a pointer-up to that mode.
 * LateUpdate keeps the handle the same physical size at any zoom.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace UI
{
	public class ResizeButton : MonoBehaviour, IPointerDownHandler, IDragHandler, IEndDragHandler, IPointerClickHandler
	{
		public enum Horizontal
		{
			Left = 0,
			Right = 1
		}

		public enum Vertical
		{
			Upper = 0,
			Lower = 1
		}

		public Horizontal HorizontalPlacement;
		public Vertical VerticalPlacement;
		public BlockResizer BlockResizer;
		public RectTransform HitArea;
		public int HandleSize = 18;

		private RectTransform rectTransform;
		private Vector2 cornerVector = Vector2.zero;

		public Vector2 CornerVector
		{
			get
			{
				return cornerVector;
			}
		}

		private void Awake()
		{
			this.BlockResizer = GetComponentInParent<BlockResizer>();

			// The corner direction is ±1 on each axis; for example, Left and Upper give (-1, 1).
			cornerVector.x = HorizontalPlacement == Horizontal.Left ? -1f : 1f;
			cornerVector.y = VerticalPlacement == Vertical.Upper ? 1f : -1f;

			rectTransform = transform as RectTransform;
			// The handle starts as a HandleSize square; LateUpdate then scales it.
			rectTransform.sizeDelta = new Vector2(HandleSize, HandleSize);
		}

		private void LateUpdate()
		{
			Camera cam = Camera.main;

			// keep the handle at a constant physical size regardless of zoom
			float handleScale = cam.orthographicSize / Screen.height;
			// For example, orthographicSize 540 over a height of 1080 gives 0.5, and a dpi twice
			// the reference doubles it to 1.0.
			handleScale *= Screen.dpi / CanvasContentSizeManager.ReferenceDPI;

			transform.localScale = new Vector3(handleScale, handleScale, handleScale);
			// The inverse scale cancels the handle's zoom correction, so the hit area keeps its
			// unscaled size.
			HitArea.localScale = Vector3.one * (1f / handleScale);
		}

		public void OnDrag(PointerEventData eventData)
		{
			this.BlockResizer.OnResizeButtonDrag(ResizePoint(eventData.position), cornerVector);
		}

		public void OnEndDrag(PointerEventData eventData)
		{
			// Acts only while ResizeStretchableModus is the current mode.
			Modi.ResizeStretchableModus resizeModus = GetResizeStretchableModus();
			if (resizeModus == null)
			{
				return;
			}

			this.BlockResizer.OnResizeButtonDrag(ResizePoint(eventData.position), cornerVector);
			// Passes the touch count and the positions of touches 0 and 1.
			resizeModus.HandlePointerUpEvent(Input.touchCount, Utils.PositionHelper.GetTouchPosition(0), Utils.PositionHelper.GetTouchPosition(1));
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			Modi.ProgrammingCanvasModus ui;
			if (!Managers.AppManager.UIMainModus.IsInProgrammingCanvasMode(out ui))
			{
				return;
			}

			if (ui.CanTransitionTo(typeof(Modi.ResizeStretchableModus)))
			{
				ui.EditModus.ReplaceTopModus(new Modi.ResizeStretchableModus(this.BlockResizer));
			}
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			Modi.ResizeStretchableModus resizeModus = GetResizeStretchableModus();
			if (resizeModus == null)
			{
				return;
			}

			resizeModus.HandlePointerUpEvent(Input.touchCount, Utils.PositionHelper.GetTouchPosition(0), Utils.PositionHelper.GetTouchPosition(1));
		}

		private Vector3 ResizePoint(Vector2 eventPoint)
		{
			// z is 0, so the point lies at the camera's own depth; for the orthographic camera
			// used here, x and y do not depend on it.
			return Camera.main.ScreenToWorldPoint(new Vector3(eventPoint.x, eventPoint.y));
		}

		private Modi.ResizeStretchableModus GetResizeStretchableModus()
		{
			Modi.ProgrammingCanvasModus ui;
			if (Managers.AppManager.UIMainModus.IsInProgrammingCanvasMode(out ui) && ui.EditModus.Modus is Modi.ResizeStretchableModus)
			{
				return ui.EditModus.Modus as Modi.ResizeStretchableModus;
			}

			return null;
		}
	}
}
