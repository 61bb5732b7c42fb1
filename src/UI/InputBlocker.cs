using UnityEngine;
using UnityEngine.EventSystems;

namespace UI
{
	/// <summary>
	/// Class used for creating overlay UI that block input.
	/// Can auto destroy itself if a given transform is destroyed
	/// </summary>
	public class InputBlocker : MonoBehaviour, IPointerClickHandler, IPointerDownHandler
	{
		public delegate void OnClickCallback();

		public event OnClickCallback onClickCallback;

		public bool destroyAfterCallback;
		// This is used if we want to create an InputBlocker which will destroy itself
		// once the given transform is destroyed, so it does not last forever
		public bool followLifetime;
		public bool triggerOnPointerDown;

		// this transform is used to keep track of this entities' lifetime
		private Transform toBlockFor;

		// initialize this prefab and subscribe the given callback to it
		public void Initialize(OnClickCallback callback, Transform newParent, Transform toBlockFor = null,
			bool destroyAfterCallback = true, bool triggerOnPointerDown = false)
		{
			// Callbacks are added, so each extra Initialize call stacks another callback.
			onClickCallback += callback;
			this.destroyAfterCallback = destroyAfterCallback;
			this.toBlockFor = toBlockFor;
			this.triggerOnPointerDown = triggerOnPointerDown;
			if (toBlockFor != null)
			{
				followLifetime = true;
			}

			// When toBlockFor is given, the blocker becomes its sibling and newParent is ignored.
			transform.SetParent(toBlockFor != null ? toBlockFor.parent : newParent);

			// asure that the backdrop is behind the panel.
			transform.SetAsFirstSibling();

			// Zero offsets make the rect match its anchor rectangle.
			transform.localScale = Vector3.one;
			var rectTransform = transform as RectTransform;
			rectTransform.offsetMin = Vector2.zero;
			rectTransform.offsetMax = Vector2.zero;
			rectTransform.anchoredPosition3D = new Vector3(
				rectTransform.anchoredPosition3D.x, rectTransform.anchoredPosition3D.y, 0);
		}

		private void Update()
		{
			// Unity's null check turns true once toBlockFor is destroyed, so the blocker goes with
			// it.
			if (followLifetime && toBlockFor == null)
			{
				Destroy(gameObject);
			}
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			// Exactly one of click or pointer-down fires the callback, depending on
			// triggerOnPointerDown.
			if (triggerOnPointerDown)
			{
				return;
			}

			// With no subscriber, nothing fires and the blocker stays, even if
			// destroyAfterCallback is set.
			if (onClickCallback != null)
			{
				onClickCallback();
				if (destroyAfterCallback)
				{
					Destroy(gameObject);
				}
			}
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			if (!triggerOnPointerDown)
			{
				return;
			}

			if (onClickCallback != null)
			{
				onClickCallback();
				if (destroyAfterCallback)
				{
					Destroy(gameObject);
				}
			}
		}
	}
}
