/*
 * Slides the lobby's child panels horizontally along animationCurve over toggleAnimTimeInSecs and
 * swaps the programming canvas and top bar around the slide. Hiding first fades the load indicator
 * and shows the programming canvas, then slides the panels out and deactivates the lobby. Showing
 * activates the lobby, slides the panels back, then hides the programming canvas. The top bar
 * title stays hidden while the panels move, and onDone runs last.
 */
using System;
using System.Collections;
using Managers;
using UI;
using UnityEngine;
using Utils;

public class LobbyAnimator : MonoBehaviour
{
    public AnimationCurve animationCurve;
    public ProgramLoadIndicator programLoadIndicator;
    public float toggleAnimTimeInSecs;

    public void AnimateToggleLobby(bool hide, Action onDone) 
    {
        // Runs on AppManager so the coroutine keeps going after this GameObject is deactivated at
        // the end of hiding.
        AppManager.Instance.StartCoroutine(AnimateToggleLobbyIEnumerator(hide, onDone));
    }
  
    private IEnumerator AnimateToggleLobbyIEnumerator(bool hide, Action onDone)
    {
        if (hide)
        {
            this.programLoadIndicator.gameObject.SetActive(true);
            yield return StartCoroutine(this.programLoadIndicator.Fade(false));
            AppManager.Instance.GUIManager.UpdateTopBarToCanvasMode();
            AppManager.Instance.GUIManager.ToggleProgrammingCanvasVisible(true);
        }
        AppManager.Instance.GUIManager.TopBarTitle.gameObject.SetActive(false);
        // Rounded up to whole units: a width of 812.4 gives 813, and a curve value of 1 puts every
        // child at x = -813.
        var lobbyWidth =
            Mathf.Ceil((transform as RectTransform).rect.width);


        var lerpValue = 0f;
        var actualLerp = lerpValue;

        var firstRun = true;


        if (!hide)
        {
            gameObject.SetActive(true);
        }

        // Ends only when GuiUtil.GetLerpValue leaves lerpValue at exactly 1.
        while (lerpValue != 1)
        {
            actualLerp = GuiUtil.GetLerpValue(ref lerpValue, ref firstRun, toggleAnimTimeInSecs, !hide);

            foreach (Transform t in transform)
            {
                if (t == transform)
                    continue;

                RectTransform rectTransform = t as RectTransform;
                rectTransform.anchoredPosition = new Vector2(-lobbyWidth * animationCurve.Evaluate(actualLerp), rectTransform.anchoredPosition.y);
            }

            yield return null;
        }

        if (hide)
        {
            gameObject.SetActive(false);
        }
        else
        {
            AppManager.Instance.GUIManager.ToggleProgrammingCanvasVisible(false);
        }
        AppManager.Instance.GUIManager.TopBarTitle.gameObject.SetActive(true);

        if (onDone != null)
        {
            onDone();
        }
    }

    public void ToggleLobbyActive(bool active)
    {
        gameObject.SetActive(active);

        AppManager.Instance.GUIManager.ToggleProgrammingCanvasVisible(!active);
    }
}
