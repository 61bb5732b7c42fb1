
/*
 * Lists the supported locales and lets the user pick one. Start adds one PickableLanguage per
 * locale and marks the current one, and each pick calls SetNewLanguage. Save writes the stored
 * locale to BuildConfigurationManager and closes, while Cancel only closes.
 */
namespace UI
{
	public class LanguageDialogPanel : BaseDialog
	{
		public UnityEngine.UI.ScrollRect ScrollRect;
		public UnityEngine.GameObject PickableLanguagePrefab;

		private string newLocale;

		private void Start()
		{
			UpdateScrollRectUI();
		}

		public override void InitializeFromAwake ()
		{
		}

		public override void OnFullyOpened ()
		{
		}

		private void UpdateScrollRectUI ()
		{
			string[] languages = BuildConfigurationManager.Instance.SupportedLocales;
			string currentLocale = BuildConfigurationManager.Instance.Locale;

			for (int i = 0; i < languages.Length; ++i) {
				//instantiate object
				UnityEngine.GameObject containerGO = UnityEngine.Object.Instantiate (PickableLanguagePrefab);
				PickableLanguage listItem = containerGO.GetComponent<PickableLanguage> ();
				listItem.transform.SetParent (ScrollRect.content.transform, false);

				//update info to ensure we're pointing at what we want
				listItem.panel = this;
				listItem.locale = languages [i];
				// For the current locale, UpdateLabel calls ChangeLanguage, which calls
				// SetNewLanguage, so newLocale starts as the current locale and Save without a
				// pick keeps it.
				listItem.UpdateLabel(BuildConfigurationManager.Instance.GetLanguage (languages[i]), (currentLocale == languages[i]));
			}

			//Resizing the scrollrect to fit the content
			if (languages.Length > 0) {
				var firstChild = ScrollRect.content.GetComponentInChildren <PickableLanguage> ();
				// Each row takes its min height plus 1 for the divider; for example, 4 locales at
				// 50 give 204.
				float contentSize = languages.Length * (firstChild.GetComponent <UnityEngine.UI.LayoutElement> ().minHeight + 1/*For the divider*/);
				ScrollRect.content.sizeDelta = new UnityEngine.Vector2 (ScrollRect.content.sizeDelta.x, contentSize);
			}
		}

		public void OnClickedCancel ()
		{
			Close (true);
		}

		public void OnClickedSave ()
		{
			BuildConfigurationManager.Instance.Locale = newLocale;
			Close (true);
		}

		public void SetNewLanguage (string newLocale)
		{
			this.newLocale = newLocale;
		}
	}
}
