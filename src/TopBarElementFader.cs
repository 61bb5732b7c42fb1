/*
 * Fades every Image and TextMeshProUGUI under this object, inactive ones included, to one shared
 * alpha, either at once through SetAlpha or over time through FadeToAlpha. FadeToAlpha applies the
 * start alpha immediately, then runs a coroutine that eases alpha along the animation curve. When
 * the fade ends, the object is deactivated if activate was false. The element lists are gathered
 * once in Awake, so children added later are not faded.
 */
using System.Collections;
using System.Collections.Generic;
using LEGO.WelraLor.Logger;
using Managers;
using Modi;
using TMPro;
using UI.Dialogs;
using UnityEngine;
using UnityEngine.UI;
using Undo;

public class TopBarElementFader : MonoBehaviour
{

    public AnimationCurve animationCurve;
    public Image[] imagesToFade;
    public TextMeshProUGUI[] textsToFade;
    public Button button;
    /// <summary>
    /// Seconds a full fade takes. Each frame the progress grows by deltaTime divided by this value.
    /// </summary>
    public float fadeSpeed = 0.5f;

    void Awake()
    {
        imagesToFade = GetComponentsInChildren<Image>(true);
        textsToFade = GetComponentsInChildren<TextMeshProUGUI>(true);
        button = GetComponent<Button>();
    }

    public void SetAlpha(float alpha, bool activate)
    {
        SetAlphaOnAllElements(alpha);
        this.gameObject.SetActive(activate);
    }

    public void FadeToAlpha(float startAlpha, float targetAlpha, bool activate)
    {
        if (activate)
        {
            gameObject.SetActive(true);
        }

        SetAlphaOnAllElements(startAlpha);
        // Unity cannot start a coroutine on an inactive object, so a fade-out on an already
        // inactive object only sets the start alpha. StopAllCoroutines cancels a running fade so
        // that two fades never write alpha at the same time.
        if (gameObject.activeSelf)
        {
            StopAllCoroutines();
            StartCoroutine(FadeToAlphaIEnumerator(startAlpha, targetAlpha, activate));
        }
    }

    private IEnumerator FadeToAlphaIEnumerator(float startAlpha, float targetAlpha, bool activate)
    {
        float currentAlpha = startAlpha;
        float lerp = 0.0f;
        // The loop exits only when the curve-mapped alpha reaches the target, so the curve must
        // evaluate to 1 at time 1. For example, with fadeSpeed 0.5 at 60 fps, lerp rises about
        // 0.033 a frame and reaches 1 after about 30 frames.
        while (!Mathf.Approximately(targetAlpha, currentAlpha))
        {
            lerp += Time.deltaTime / fadeSpeed;
            lerp = Mathf.Clamp(lerp, 0.0f, 1.0f);
            currentAlpha = Mathf.Lerp(startAlpha, targetAlpha, animationCurve.Evaluate(lerp));

            SetAlphaOnAllElements(currentAlpha);

            yield return null;
        }
        // Approximately allows a small difference, so alpha is snapped to the exact target.
        SetAlphaOnAllElements(targetAlpha);

        if (!activate)
        {
            gameObject.SetActive(false);
        }
    }

    private void SetAlphaOnAllElements(float alpha)
    {
        foreach (Image image in imagesToFade)
        {
            Color color = image.color;
            color.a = alpha;
            image.color = color;
        }

        foreach (TextMeshProUGUI text in textsToFade)
        {
            Color color = text.color;
            color.a = alpha;
            text.color = color;
        }
    }
}
