using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Background of the top bar: fades the colour of the Image on this object to the colour of the
/// current mode (lobby, canvas, hardware page).
/// </summary>
[RequireComponent(typeof(Image))]
public class TopBarColor : MonoBehaviour
{
    public float fadeTimeInSecs = 0.4f;

    private Image image;
    private GoTween colorTween;

    void Awake()
    {
        image = GetComponent<Image>();
    }

    /// <summary>
    /// Tweens the background colour to targetColor. A fade still running is stopped first, so the
    /// last call wins.
    /// </summary>
    public void FadeToColor(Color targetColor)
    {
        // The background can be found (GetComponentsInChildren with inactive objects) before its
        // Awake has run.
        if (image == null)
        {
            image = GetComponent<Image>();
        }

        if (colorTween != null)
        {
            colorTween.destroy();
            colorTween = null;
        }

        colorTween = Go.to(image, fadeTimeInSecs, new GoTweenConfig().colorProp("color", targetColor).setEaseType(GoEaseType.CubicOut).onComplete(tween =>
        {
            colorTween = null;
        }));
    }
}
