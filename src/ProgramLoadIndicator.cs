/*
 * Plays a fade-in or fade-out animation on a load indicator as a coroutine and waits for it to
 * finish. A fade-out waits eight frames first, and once it completes the indicator's game object
 * is deactivated. The "Idle" bool is cleared while the clip plays and set again when it ends.
 */
using System.Collections;
using System.Collections.Generic;
using UI;
using UnityEngine.UI;
using UnityEngine;

public class ProgramLoadIndicator : MonoBehaviour
{
    private const float fadeOutLayerAlpha = 0.33333333333f;
    private const float loaderBackgroundAlpha = 0.70588235294f;
    private const float loaderAlpha = 1f;
    
    public Image fadeOutLayer;
    public Image loaderBackground;
    public Image loader;
    public Animator animator;
    public float animTimeInSecs = 0.15f;

    public IEnumerator Fade(bool invert)
	{
        if (invert)
        {
            float framesToWait = 8.0f;
            // The float bound is compared with an int counter, so this waits exactly eight frames.
            for (int i = 0; i < framesToWait; ++i)
            {
                yield return new WaitForEndOfFrame();
            }
        }
        animator.SetBool("Idle", false);
        animator.SetTrigger(invert == false ? "FadeIn" : "FadeOut");

        // Polls layer 0 each frame until the current state's normalized time reaches 1, the end of
        // one pass of the clip.
        while (animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
        {
            yield return null;
        }
        animator.SetBool("Idle", true);

        if (invert == true)
        {
            gameObject.SetActive(false);
        }
    }
}
