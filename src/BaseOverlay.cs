/*
 * A base for overlays that, once Initialize is called, localizes its "learn more" and close labels
 * and widens each label's parent to fit its text. It then wires the learn-more button to hide the
 * overlay and open a help web dialog. The localization helper is kept in a static field, so every
 * overlay instance shares it.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UI.Dialogs;
using BlockDefs;

public class BaseOverlay : MonoBehaviour
{
    /// <summary>
    /// Shared by all instances and filled lazily in Initialize. Clearing it in OnDestroy makes the
    /// next Initialize fetch it again.
    /// </summary>
    protected static ILocalizationHelper locHelper;

    public TextMeshProUGUI LearnMore;
    public TextMeshProUGUI Close;
    
    public virtual void Initialize()
    {
		if (locHelper == null)
		{
            locHelper = BuildConfigurationManager.Instance.LocalizationHelper;
		}

        // This runs after locHelper is set, because LocalizeText and any override of it read the
        // static helper.
        LocalizeText();

        RectTransform rt = LearnMore.transform.parent as RectTransform;
        // Gives the parent the measured text width plus 10 and keeps its current height; a label
        // 80 units wide gives a parent 90 wide.
        rt.sizeDelta = new Vector2(LearnMore.GetWidthForString(LearnMore.text) + 10, rt.rect.height);

        rt = Close.transform.parent as RectTransform;
        rt.sizeDelta = new Vector2(Close.GetWidthForString(Close.text) + 10, rt.rect.height);

        Button button = LearnMore.GetComponentInParent<Button>();
        button.onClick.AddListener(ShowHelp);        
    }

    protected virtual void LocalizeText()
    {
        LearnMore.text = locHelper.OverlayStringDescription("AllPages_LearnMore");
        Close.text = locHelper.LocalizedString("GeneralEditor.CloseButton");
    }

    private void ShowHelp()
	{
        // The overlay is hidden before the web dialog opens, so the two are not shown together.
        Managers.AppManager.Instance.GUIManager.HideOverlay();
        Managers.AppManager.Instance.GUIManager.DialogController.DisplayWebDialog(WebDialog.DialogType.Helper);
    }

    private void OnDestroy()
	{
        if (locHelper != null)
		{
            locHelper = null;
		}
	}
}
