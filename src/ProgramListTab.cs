/*
 * Keeps a tab label in step with the current locale and resizes the tab to fit it. On each
 * locale-change event the label text is replaced and its mesh rebuilt. A coroutine then sets the
 * parent's width one frame later. The handler is registered in Start and removed in OnDestroy.
 */
using System.Collections;
using System.Collections.Generic;
using Managers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ProgramListTab : MonoBehaviour
{
    private TextMeshProUGUI text;
    private HorizontalLayoutGroup layoutGroup;
    private RectTransform parentRT;

    private void Awake()
    {
        text = GetComponent<TextMeshProUGUI>();
        layoutGroup = GetComponentInParent<HorizontalLayoutGroup>();
        parentRT = transform.parent as RectTransform;
    }

    private void Start()
    {
        BuildConfigurationManager.Instance.OnLocaleChanged += LocalizeText;
    }

    private void OnDestroy()
    {
        BuildConfigurationManager.Instance.OnLocaleChanged -= LocalizeText;
    }

    private void LocalizeText(BlockDefs.ILocalizationHelper localization)
    {
        if (text != null)
        {
            text.text = localization.LocalizedString("TabletStrings.LobbyUserProgramsTabLabel");
            
        }
        // Rebuilding the mesh at once lets preferredWidth reflect the new string.
        text.ForceMeshUpdate();
        StartCoroutine(ResizeText());
    }

    private IEnumerator ResizeText()
    {
        yield return new WaitForEndOfFrame();
        // Width is the text's preferred width plus the layout group's left and right padding; 120
        // with 8 and 8 padding gives 136.
        parentRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, text.preferredWidth + layoutGroup.padding.left + layoutGroup.padding.right);
    }
}
