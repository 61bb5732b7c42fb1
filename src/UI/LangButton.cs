/*
 * The label of a language list entry: Awake takes the first TextMeshPro text in its children,
 * replacing any Inspector value, and colors it dark gray.
 */
using UI.Dialogs;
using BlockDefs;

namespace UI
{
	public class LangButton : UnityEngine.MonoBehaviour
	{
		public PickableLanguage lang;
		public TMPro.TextMeshProUGUI LangText;
		private UnityEngine.UI.Button button;

		private void Awake()
		{
			LangText = GetComponentInChildren<TMPro.TextMeshProUGUI>();
			LangText.color = Consts.DarkGrayTextColor;
		}

		public void SetLangName(string newName)
		{
			LangText.text = newName;
		}
	}
}
