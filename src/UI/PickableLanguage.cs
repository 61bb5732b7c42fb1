/*
 * A selectable row in the language list. ChangeLanguage passes the row's locale to the panel,
 * clears the highlight on every sibling, then highlights this row by making its button's normal
 * color white, while the other rows get a fully transparent normal color.
 */
using UnityEngine.UI;
using BlockDefs;

namespace UI
{
	public class PickableLanguage : UnityEngine.MonoBehaviour
	{
		public LanguageDialogPanel panel;
		public UnityEngine.UI.Button button;
        private LangButton langButton;

		public string locale { get; set; }
		public bool isSelected { get; set; }

        private void Awake()
        {
        	// UpdateLabel uses langButton, so Awake must run before it.
        	langButton = GetComponentInChildren<LangButton>();
			if(isSelected){
				ChangeLanguage();
			}
        }

		public void ChangeLanguage ()
		{
			panel.SetNewLanguage (locale);
			isSelected = true;
			// This row is cleared too, and then highlighted below.
			foreach (var item in transform.parent.GetComponentsInChildren <PickableLanguage> ()) {
				item.ChangeNormalColor (false);
			}
			ChangeNormalColor (true);
		}

		public void UpdateLabel (string languageName, bool isSelected)
		{
			this.isSelected = isSelected;
			langButton.SetLangName(languageName);
			if(isSelected){
				ChangeLanguage();
			}
		}

		public void ChangeNormalColor (bool highlight)
		{
			var colors = button.colors;
			if (highlight)
				colors.normalColor = Consts.WhiteColor;
			else
				colors.normalColor = new UnityEngine.Color32 (255, 255, 255, 0);
			button.colors = colors;
		}
		
	}
}
