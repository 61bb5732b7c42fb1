using UnityEngine;
using UnityEngine.EventSystems;
using Utils;
using Views.Adorners;

namespace Views {
	/// <summary>
	/// Picks a column (AdornerType.BrickDisplayX) or a row (AdornerType.BrickDisplayY) of the brick's
	/// 178 x 128 pixel screen by touching a picture of that screen. A line across the picture marks
	/// the current value. Like the slider, it shares its container with a dial pad, and values
	/// entered there are polled each frame so the line follows them.
	/// </summary>
	public class BrickDisplayXYAdorner : BaseAdorner, IEfUpValuesAdorner, IPointerDownHandler, IDragHandler, IPointerUpHandler
	{
		/// <summary>
		/// Width of the brick's screen in pixels; columns run from 0 to 177, left to right.
		/// </summary>
		public const int DisplayWidth = 178;

		/// <summary>
		/// Height of the brick's screen in pixels; rows run from 0 to 127, top to bottom.
		/// </summary>
		public const int DisplayHeight = 128;

		/// <summary>
		/// The picture of the brick's screen that is touched.
		/// </summary>
		public RectTransform DisplayArea;

		/// <summary>
		/// Child of DisplayArea: a vertical line for X, a horizontal line for Y.
		/// </summary>
		public RectTransform Marker;

		/// <summary>
		/// Thickness of the marker line, in the units of DisplayArea.
		/// </summary>
		public float MarkerThickness = 2.0f;

		private float minValue;
		private float maxValue;
		private float oldRawValue;
		private bool inputEnabled;
		private bool pressStartedOnDisplay;

		private bool IsX {
			get { return AdornerType == Model.AdornerType.BrickDisplayX; }
		}

		public override void Initialize(IAdornable iAdornable, Model.AdornerTypeDefinition adornerTypeDefinition, AdornerContainerView container)
		{
			// The type stays BrickDisplayX or BrickDisplayY, as set by the base from the definition.
			base.Initialize(iAdornable, adornerTypeDefinition, container);

			minValue = adornerTypeDefinition.MinValue;
			maxValue = adornerTypeDefinition.MaxValue;
			oldRawValue = (float)ParameterRawValue;
			UpdateMarker(oldRawValue);

			SetLayoutParamsToRectTransform();

			RegisterCallback();
		}

		/// <summary>
		/// Compares with the last value seen, so the marker moves only when the parameter changed,
		/// here or on the dial pad.
		/// </summary>
		private void Update()
		{
			var parameterRawValue = (float)ParameterRawValue;
			if (oldRawValue != parameterRawValue)
			{
				UpdateMarker(parameterRawValue);
				oldRawValue = parameterRawValue;
			}
		}

		public void RegisterCallback() {
			inputEnabled = true;
		}

		public void UnregisterCallback() {
			inputEnabled = false;
			pressStartedOnDisplay = false;
		}

		/// <summary>
		/// A press counts only when it starts on the picture of the screen; it sets the value at once.
		/// </summary>
		public void OnPointerDown(PointerEventData eventData)
		{
			pressStartedOnDisplay = inputEnabled &&
				RectTransformUtility.RectangleContainsScreenPoint(DisplayArea, eventData.position, Camera.main);
			if (pressStartedOnDisplay)
			{
				SetValueFromScreenPoint(eventData.position);
			}
		}

		/// <summary>
		/// Dragging on from a press on the screen keeps setting the value; past the edges the value
		/// stays at the first or last pixel.
		/// </summary>
		public void OnDrag(PointerEventData eventData)
		{
			if (pressStartedOnDisplay)
			{
				SetValueFromScreenPoint(eventData.position);
			}
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			pressStartedOnDisplay = false;
		}

		private void SetValueFromScreenPoint(Vector2 screenPoint)
		{
			float value = PixelAt(PositionHelper.GetScreenToRectTransformPoint(screenPoint, DisplayArea));
			if ((float)ParameterRawValue != value)
			{
				ParameterRawValue = value;
			}
		}

		/// <summary>
		/// The column (X) or row (Y) of the pixel under a point local to DisplayArea, within the
		/// screen and the parameter's range. Row 0 is at the top, as on the brick.
		/// </summary>
		private float PixelAt(Vector2 localPoint)
		{
			Rect area = DisplayArea.rect;
			int pixel;
			if (IsX)
			{
				pixel = Mathf.FloorToInt((localPoint.x - area.xMin) / area.width * DisplayWidth);
				pixel = Mathf.Clamp(pixel, 0, DisplayWidth - 1);
			}
			else
			{
				pixel = Mathf.FloorToInt((area.yMax - localPoint.y) / area.height * DisplayHeight);
				pixel = Mathf.Clamp(pixel, 0, DisplayHeight - 1);
			}
			return Mathf.Clamp(pixel, minValue, maxValue);
		}

		/// <summary>
		/// Puts the marker line through the middle of the pixel column or row of the value.
		/// </summary>
		private void UpdateMarker(float value)
		{
			if (IsX)
			{
				float x = Mathf.Clamp01((value + 0.5f) / DisplayWidth);
				Marker.anchorMin = new Vector2(x, 0.0f);
				Marker.anchorMax = new Vector2(x, 1.0f);
				Marker.sizeDelta = new Vector2(MarkerThickness, 0.0f);
			}
			else
			{
				float y = Mathf.Clamp01(1.0f - (value + 0.5f) / DisplayHeight);
				Marker.anchorMin = new Vector2(0.0f, y);
				Marker.anchorMax = new Vector2(1.0f, y);
				Marker.sizeDelta = new Vector2(0.0f, MarkerThickness);
			}
			Marker.anchoredPosition = Vector2.zero;
		}
	}
}
