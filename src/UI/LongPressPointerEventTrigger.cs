using System.Reflection;
using LEGO.WelraLor.Logger;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UI
{
	/// <summary>
	/// Raises <see cref="onLongPress"/> once when a pointer is held down on this object for
	/// <see cref="durationThreshold"/> seconds. Lifting the pointer or leaving the object before
	/// then cancels the press. Once the long press is raised, the release of the same press no
	/// longer counts as a click, so the press that started a mode does not end it again on release.
	/// Child objects can hand their pointer events on to this trigger through a
	/// LongPressPointerEventForwarder.
	/// </summary>
	public class LongPressPointerEventTrigger : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
	{
		/// <summary>
		/// Seconds the pointer must stay down before the long press is raised.
		/// </summary>
		[Tooltip("How long the pointer must be down on this object to trigger a long press")]
		public float durationThreshold = 1.0f;

		/// <summary>
		/// Raised once per press when the threshold is passed (CanvasView.Initialize adds
		/// CanvasView.HandleLongPress).
		/// </summary>
		public UnityEvent onLongPress = new UnityEvent();

		private bool isPointerDown = false;
		private bool longPressTriggered = false;
		private float timePressStarted;
		private PointerEventData pressEventData;

		private static ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		private void Update()
		{
			if (isPointerDown && !longPressTriggered && Time.time - timePressStarted >= durationThreshold)
			{
				longPressTriggered = true;
				if (pressEventData != null)
				{
					pressEventData.eligibleForClick = false;
				}
				logger.Debug("Long press detected on " + gameObject.name);
				onLongPress.Invoke();
			}
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			timePressStarted = Time.time;
			pressEventData = eventData;
			isPointerDown = true;
			longPressTriggered = false;
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			EndPress();
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			EndPress();
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			EndPress();
		}

		private void EndPress()
		{
			isPointerDown = false;
			pressEventData = null;
		}
	}
}
