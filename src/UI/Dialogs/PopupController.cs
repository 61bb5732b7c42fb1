/*
 * Creates popups from prefabs and places them beside a target. ActivatePopup clones the prefab
 * picked by PopupType, parents it to canvasContent, records it as CurrentPopup and, if asked, puts
 * an input blocker behind it whose callback is DeactivateCurrentPopup.
 * PositionPopupAroundTransform picks a side with room on screen, sets the popup pivot and arrow,
 * and moves the popup to the matching edge of the target.
 */
using UnityEngine;
using Managers;
using System;

namespace UI.Dialogs
{
	public class PopupController : UnityEngine.MonoBehaviour
	{

		public Popup[] popups;
		public Transform canvasContent;
		public Popup CurrentPopup;

		public Popup ActivatePopup(PopupController.PopupType popupType, bool blockinput = true)
		{
			// The enum value is used as an index, so the popups array must list prefabs in
			// PopupType order; for example, CopyPasteSelector reads popups[3].
			var popup = (Popup)UnityEngine.Object.Instantiate(popups[(int)popupType]);
			popup.transform.SetParent(canvasContent, false);
			popup.popupController = this;
			CurrentPopup = popup;
			InputBlocker blocker = null;
			if (blockinput)
			{
				blocker = AppManager.Instance.GUIManager.BlockInputBehindTransform(popup.transform as RectTransform, DeactivateCurrentPopup);
			}

			if (popupType == PopupController.PopupType.CreateWireConfirmation || popupType == PopupController.PopupType.DeleteWireConfirmation)
			{
				// blocker is non-null only when blockinput is true, so the check repeats before
				// setting triggerOnPointerDown for the two wire confirmations.
				if (blockinput)
				{
					blocker.triggerOnPointerDown = true;
				}
			}

			return popup;

		}


		public enum PopupType
		{
			DeleteProgramConfirmation,
			CreateWireConfirmation,
			DeleteWireConfirmation,
			CopyPasteSelector
		}

		public enum PopupDirection
		{
			Down,
			Up,
			Right,
			Left
		}

		public PopupDirection PositionPopupAroundTransform(Popup popup, RectTransform target, float offset = 0f, bool ignoreHorizontal = false)
		{
			var popupRect = popup.transform as RectTransform;
			var triangleRect = popup.triangle;

			var anchor = Vector2.zero;

			// we need the size in Screen Coordinates not canvas coordinates
			Vector2 popupSize = Utils.PositionHelper.RectTransformRectOnScreen( popupRect ).size;
			Rect targetRect = Utils.PositionHelper.RectTransformRectOnScreen( target );

			// Up is the default. Down is chosen if the popup would pass the top of the screen, and
			// the horizontal checks override both. For example, a target centered at x=100 with a
			// 300-wide popup gives 100-150 < 0, so the result is Right. If both sides overflow,
			// Left wins.
			PopupDirection direction = PopupDirection.Up;

			if (targetRect.yMax + offset + popupSize.y > Screen.height)
			{
				direction = PopupDirection.Down;
			}

			if (!ignoreHorizontal)
			{
				// first check if we at least have 50% of the popup showing
				if (targetRect.center.x - popupSize.x / 2 < 0)
				{
					direction = PopupDirection.Right;
				}
				if (targetRect.center.x + popupSize.x / 2 > Screen.width)
				{
					direction = PopupDirection.Left;
				}
			}

			int p1 = 0;
			int p2 = 3;

			switch (direction)
			{
				case PopupDirection.Down:
				{
					popupRect.pivot = new Vector2(0.5f, 1);
					triangleRect.localRotation = new Quaternion
					{
						eulerAngles = new Vector3(0, 0, 0)
					};
					anchor = new Vector2(0, -0.5f);
					p1 = 0;
					p2 = 3;
					break;
				}
				case PopupDirection.Up:
				{
					popupRect.pivot = new Vector2(0.5f, 0);
					triangleRect.localRotation = new Quaternion
					{
						eulerAngles = new Vector3(0, 0, 180)
					};
					anchor = new Vector2(0, 0.5f);
					p1 = 1;
					p2 = 2;
					break;
				}
				case PopupDirection.Right:
				{
					popupRect.pivot = new Vector2(0, 0.5f);
					triangleRect.localRotation = new Quaternion
					{
						eulerAngles = new Vector3(0, 0, 90)
					};
					anchor = new Vector2(0.5f, 0);
					p1 = 2;
					p2 = 3;
					break;
				}
				case PopupDirection.Left:
				{
					popupRect.pivot = new Vector2(1, 0.5f);
					triangleRect.localRotation = new Quaternion
					{
						eulerAngles = new Vector3(0, 0, 270)
					};
					anchor = new Vector2(-0.5f, 0);
					p1 = 0;
					p2 = 1;
					break;
				}

			}

			// GetWorldCorners yields bottom-left, top-left, top-right and bottom-right, so p1 and
			// p2 pick the target edge that faces the popup. For example, 0 and 3 give the bottom
			// edge for Down.
			var corners = new Vector3[4];
			target.GetWorldCorners(corners);

			var posePosition = (corners[p1] + corners[p2]) / 2;

			posePosition = canvasContent.InverseTransformPoint(posePosition);

			posePosition.z = 0;
			posePosition.x = Mathf.Round(posePosition.x);
			posePosition.y = Mathf.Round(posePosition.y);
			// anchor has length 0.5, so offset*2*anchor moves the popup exactly offset units from
			// the edge; for example, offset 10 with Down gives (0,-10).
			popupRect.localPosition = posePosition + (Vector3)(offset*2*anchor);

			// set up whos the anchor and position the triangle
			triangleRect.anchorMin = popupRect.pivot;
			triangleRect.anchorMax = triangleRect.anchorMin;
			triangleRect.anchoredPosition = anchor;


			return direction;
		}

		public void DeactivateCurrentPopup()
		{
			if (CurrentPopup != null)
			{
				CurrentPopup.Close();
			}
			CurrentPopup = null;
		}
	}
}
