/*
 * Fades all child graphics of a button to dimAlpha while it is pressed and back to full opacity on
 * release. Each fade takes animTimeInSecs and runs in its own coroutine.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonDimmer : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public float dimAlpha = 0.3f;
    public float animTimeInSecs = 0.2f;


    void OnEnable()
    {
        // Alpha is reset on enable and disable, so a button hidden mid-press does not reappear
        // dimmed.
        SetDefaultAlpha();
    }

    void OnDisable()
    {
        SetDefaultAlpha();
    }

    void SetDefaultAlpha()
    {
        GuiUtil.SetGraphicAlpha(transform, 1f);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // The coroutine is started by name so this string-based stop can cancel a fade that is
        // still running.
        StopCoroutine("DoAnimateShowPrograms");
        StartCoroutine("DoAnimateShowPrograms", false);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        StopCoroutine("DoAnimateShowPrograms");
        StartCoroutine("DoAnimateShowPrograms", true);
    }

    IEnumerator DoAnimateShowPrograms(bool invert)
    {
        float lerpValue = 0f;
        float actualLerp = lerpValue;
        bool firstRun = true;
        MaskableGraphic[] graphicItems = GetComponentsInChildren<MaskableGraphic>();
        // Loops until GuiUtil.GetLerpValue brings lerpValue to exactly 1. A lerp of 0 gives full
        // alpha and 1 gives dimAlpha.
        while (lerpValue != 1f)
        {
            actualLerp = GuiUtil.GetLerpValue(ref lerpValue, ref firstRun, animTimeInSecs, invert);
            GuiUtil.SetGraphicAlpha(graphicItems, Mathf.Lerp(1f, dimAlpha, actualLerp));
            yield return null;
        }
    }
}
