using System.Reflection;
using LEGO.WelraLor.Logger;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UI
{
	/// <summary>
	/// Forwards pointer events to a parent LongPressPointerEventTrigger.
	/// Useful for allowing palette items to be dragged / pulled out from
	/// the scrolling content area.
	/// </summary>
	public class LongPressPointerEventForwarder : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
	{
		private Transform triggerTransform;
		private LongPressPointerEventTrigger trigger;
		private static ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		protected override void Start()
		{
			base.Start();
			// The lookup runs once. Reparenting after Start is not picked up.
			FindParentLongPressEventTrigger();
		}

		private void FindParentLongPressEventTrigger()
		{
			// Searches ancestors from the parent upward and uses the nearest trigger. This
			// object's own components are not checked.
			triggerTransform = transform.parent;
			trigger = triggerTransform != null ? triggerTransform.GetComponent<LongPressPointerEventTrigger>() : null;
			while (triggerTransform != null && trigger == null)
			{
				triggerTransform = triggerTransform.transform.parent;
				trigger = triggerTransform != null ? triggerTransform.GetComponent<LongPressPointerEventTrigger>() : null;
			}
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			if (trigger != null)
			{
				trigger.OnPointerDown(eventData);
			}
			else
			{
				logger.Debug("Cannot forward OnPointerDown to parent - no LongPressPointerEventTrigger parent found");
			}
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			// Without a trigger, pointer-up is dropped silently; only pointer-down logs.
			if (trigger != null)
			{
				trigger.OnPointerUp(eventData);
			}
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			//ignore,
			//so that we can drag slightly out of the palette item and still remain dragging
		}
	}
}
