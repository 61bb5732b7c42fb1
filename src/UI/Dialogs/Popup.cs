/*
 * Base for popups: each frame Update checks for Escape and calls the subclass's Close, and
 * PopupController sets popupController on creation.
 */
using UnityEngine;

namespace UI.Dialogs
{
	public abstract class Popup : UnityEngine.MonoBehaviour
	{
		[HideInInspector]
		public PopupController popupController;

		public RectTransform triangle;

		// Shortcuts to support ESC
		private void Update()
		{
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				Close();
			}
		}

		public abstract void Close();
	}
}
