using Managers;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace UI
{
	
	/// <summary>
	/// Outer frame of a dialog; slides the panel in from below and back out, and fades the shared
	/// background with it.
	/// </summary>
	public class DialogPanel : BaseUIElement
	{
		private GUIManager guiManager;
		public GoTween LastTween;
		
		public override void InitializeFromAwake()
		{
			guiManager = AppManager.Instance.GUIManager;
		}
		
		/// <summary>
		/// Closes the dialog.
		/// </summary>
		/// <param name="animate">If set to <c>true</c> animate.</param>
		/// <param name="doneAnimating">Done animating.</param>
		public void CloseDialog(bool animate = true, System.Action doneAnimating = null, Action dialogControllerDoneAnimating = null)
		{
			if (animate)
			{
				RectTransform rect = transform as RectTransform;

				// Animate the boxes moving off the bottom of the screen
				float winHeight = ((guiManager.DialogCanvas.transform) as RectTransform).rect.height/2.0f;
				float moveToPos = winHeight + rect.sizeDelta.y;
				var config = new GoTweenConfig().setEaseType(GoEaseType.CubicIn).onComplete(a => EndAnimation(doneAnimating, dialogControllerDoneAnimating))
					.localPosition(new Vector3(0f, -moveToPos, 0f), false);
				LastTween = Go.to(rect, 0.4f, config);

				// Animate the BG going to transparent
				CanvasGroup bg = guiManager.DialogController.BackgroundImage;
				var config2 = new GoTweenConfig().floatProp("alpha", 0, false).setEaseType(GoEaseType.CubicOut);
				Go.to(bg, 0.4f, config2);
			}
			else
			{
				EndAnimation(doneAnimating, dialogControllerDoneAnimating);
			}
		}
		
		/// <summary>
		/// Ends the animation code.
		/// </summary>
		/// <param name="doneAnimating">Done animating.</param>
		/// <param name="dialogControllerDoneAnimating">Dialog controller done animating.</param>
		private void EndAnimation(System.Action doneAnimating, System.Action dialogControllerDoneAnimating)
		{
			// The controller callback runs first and the canvas is turned off before the caller's
			// callback, so a caller that opens a new dialog turns the canvas back on.
			if (dialogControllerDoneAnimating != null) {
				dialogControllerDoneAnimating ();
			}
			guiManager.EnableDialogCanvas(false);
			
			if (doneAnimating != null)
			{
				doneAnimating();
			}
		}

		/// <summary>
		/// Opens the dialog.
		/// </summary>
		/// <param name="animate">If set to <c>true</c> animate.</param>
		public void OpenDialog(bool animate = true)
		{
			// set off position depending on y size
			RectTransform rect = transform as RectTransform;
			float winHeight = ((guiManager.DialogCanvas.transform) as RectTransform).rect.height/2.0f;
			float moveToPos = winHeight + rect.sizeDelta.y; // do best fit
			rect.localPosition = new Vector2(0f, -moveToPos);
			
			StartCoroutine(OpenDialogIEnumerator (animate));
		}
		
		private IEnumerator OpenDialogIEnumerator (bool animate) {
			// Waits one frame so the caller can parent the dialog container before the BaseDialog
			// is looked up; without it, baseDialog would be null.
			yield return null;
			BaseDialog baseDialog = transform.GetComponentInChildren<BaseDialog>();
			baseDialog.OnBeforeOpen();
			if (animate)
			{
				RectTransform rt = transform as RectTransform;
				
				// Animate the boxes from bottom to centre of screen
				var config = new GoTweenConfig().setEaseType(GoEaseType.CubicOut)
					.localPosition(Vector3.zero, false).onComplete(a => baseDialog.OnFullyOpened());
				LastTween = Go.to(rt, 0.4f, config);
				
				// Animate the BG becoming opaque
				CanvasGroup bg = guiManager.DialogController.BackgroundImage;
				var config2 = new GoTweenConfig().floatProp("alpha", 1f, false).setEaseType(GoEaseType.CubicIn);
				Go.to(bg, 0.4f, config2);
			}
			else
			{
				(transform as RectTransform).localPosition = Vector3.zero;
				guiManager.DialogController.BackgroundImage.alpha = 1f;
				baseDialog.OnFullyOpened();
			}
		}
	}
}
