/*
 * A one-button popup whose label is localized on Start and whose width follows the text. OnClicked
 * runs onClick and Close runs onCancel, and each then destroys the popup.
 */
using UnityEngine;
using BlockDefs;

namespace UI.Dialogs
{
	public class StringPopup : Dialogs.Popup
	{
		public OnClick onClick;
		public OnCancel onCancel;

		public TMPro.TextMeshProUGUI text;
		public string LabelForLocalization;
		public Color LabelColor;

		public delegate void OnClick();

		public delegate void OnCancel();

		public void Start()
		{
			ILocalizationHelper loc = BuildConfigurationManager.Instance.LocalizationHelper;
			text.text = loc.LocalizedString(LabelForLocalization);

			float width;
			// Adds 25 units of padding to the text width; for example, text 80 wide gives a popup
			// 105 wide.
			width = text.GetSizeForString(text.text).x + 25;

			RectTransform rt = transform as RectTransform;
			rt.sizeDelta = new Vector2(width, rt.sizeDelta.y);

			text.color = LabelColor;
		}

		public void OnClicked()
		{
			onClick();
			Destroy(gameObject);
		}

		public override void Close()
		{
			onCancel();
			Destroy(gameObject);
		}
	}
}
