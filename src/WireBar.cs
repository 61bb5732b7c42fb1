/*
 * Top bar used while wiring, hidden from Awake onward. It holds a cancel button whose label, along
 * with the bar title, is rewritten by Localize. Localize runs only from locale-change events,
 * which the bar listens to only while it is enabled.
 */
using System.Collections.Generic;
using BlockDefs;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class WireBar : MonoBehaviour
{
    //Top Panel
    public TextMeshProUGUI title;
    public Button cancelBtn;

    private Dictionary<Button, string> buttonLocalizationKeys = new Dictionary<Button, string>();

    private void Awake()
    {
        cancelBtn.onClick.AddListener(OnClickedCancel);

        buttonLocalizationKeys[cancelBtn] = "TabletStrings.LobbyCancelCommandLabel";

        gameObject.SetActive(false);
    }

    private void OnEnable()
    {
        BuildConfigurationManager.Instance.OnLocaleChanged += Localize;
    }

    private void OnDisable()
    {
        BuildConfigurationManager.Instance.OnLocaleChanged -= Localize;
    }

    public void OnClickedCancel()
    {
    }

    public void Localize(ILocalizationHelper localization)
    {
        foreach (KeyValuePair<Button, string> kv in buttonLocalizationKeys)
        {
            // This lookup skips inactive children, and a button with no text is skipped.
            TextMeshProUGUI buttonText = kv.Key.GetComponentInChildren<TextMeshProUGUI>();
            if (buttonText != null)
            {
                buttonText.text = localization.LocalizedString(kv.Value);
            }
            // Written once per mapped button. With only the cancel entry, that is once per call.
            title.text = localization.LocalizedString("TabletStrings.WiringSelectNode");
        }
    }
}
