
/*
 * Holds the language dialog: on Awake it creates the panel prefab as a child and fills the header,
 * save and cancel labels with localized strings in the blue text color.
 */
namespace UI.Dialogs
{
	public class LanguageDialogContainer : UnityEngine.MonoBehaviour
	{
		public UnityEngine.GameObject LanguageDialogPanelPrefab;
		public TMPro.TextMeshProUGUI headerText;
		public TMPro.TextMeshProUGUI saveText;
		public TMPro.TextMeshProUGUI cancelText;

		public string chosenLocale { get; set; }

		private void Awake()
		{
			UnityEngine.GameObject panel = UnityEngine.Object.Instantiate (LanguageDialogPanelPrefab);
			// Passing false keeps the panel's prefab-local position, scale and anchors rather than
			// its world placement under the new parent.
			panel.transform.SetParent (transform, false);

			headerText.text = BuildConfigurationManager.Instance.LocalizationHelper.LocalizedString("TabletStrings.LanguagesDialogTitle");
			saveText.text = BuildConfigurationManager.Instance.LocalizationHelper.LocalizedString("GeneralEditor.DoneButton");
			cancelText.text = BuildConfigurationManager.Instance.LocalizationHelper.LocalizedString("TabletStrings.LobbyCancelCommandLabel");
			saveText.color = Consts.BlueTextColor;
			cancelText.color = Consts.BlueTextColor;
		}
	}
}
