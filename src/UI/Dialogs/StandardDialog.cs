/*
 * A dialog with a title, body and close button. SetText fills the three labels and starts
 * ResizeNextFrame, which fits the layout to the new text. OnClickedCancel runs the optional
 * callback, closes the dialog, and shows the lobby again when ReturnToLobby was set.
 */
using UnityEngine;
using System;
using BlockDefs;
using Messaging;
using Managers;

namespace UI.Dialogs
{
	public class StandardDialog : BaseDialog
	{
		public TMPro.TextMeshProUGUI CloseButtonText;
		public TMPro.TextMeshProUGUI TitleText;
		public TMPro.TextMeshProUGUI BodyText;
		public UnityEngine.UI.LayoutElement BottomPart;

		public Action onCancelCallback;
		public bool ReturnToLobby { get; set; }

		protected override void Awake()
		{
			ReturnToLobby = false;
			CloseButtonText.color = Consts.BlueTextColor;
		}

		public override void InitializeFromAwake ()
		{
		}

		public override void OnFullyOpened ()
		{
		}

		public void SetText(string closeButtonText, string titleText, string bodyText)
		{
			CloseButtonText.text = closeButtonText;
			TitleText.text = titleText;
			BodyText.text = bodyText;

			StartCoroutine(ResizeNextFrame());
		}

		public System.Collections.IEnumerator ResizeNextFrame()
		{
			// Waits until the end of the frame so the new strings are in place before they are
			// measured.
			yield return new UnityEngine.WaitForEndOfFrame();

			Vector2 bodyTextSize = BodyText.GetSizeForString(BodyText.text);

			float bodyHeight = bodyTextSize.y;
			BodyText.GetComponentInParent<UnityEngine.UI.LayoutElement>().minHeight = bodyHeight;

			Vector2 titleTextSize = TitleText.GetSizeForString(TitleText.text);

			float titleHeight = titleTextSize.y;
			TitleText.GetComponentInParent<UnityEngine.UI.LayoutElement>().minHeight = titleHeight;

			// The parent is rebuilt, its height is set to this layout group's minimum height, and
			// then it is rebuilt again so the children take the final size.
			RectTransform rt = transform.parent as RectTransform;
			UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(rt);
			var layoutGroup = GetComponent<UnityEngine.UI.HorizontalOrVerticalLayoutGroup>();
			rt.sizeDelta = new Vector2(rt.sizeDelta.x, layoutGroup.minHeight);

			UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(rt);
		}

		public virtual void OnClickedCancel()
		{
			if(onCancelCallback != null)
				onCancelCallback();

			// The callback runs before Close, and the lobby is shown after it.
			Close(true);

			if (ReturnToLobby)
			{
				AppManager.Instance.LobbyManager.ShowLobby(true);
			}
		}
	}
}
