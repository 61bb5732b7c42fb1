/*
 * Shows a random sprite from Images on Improvement on every eighth call of the public counting
 * method, but only while the hardware page edit mode is active.
 */
using System;
using Managers;
using Modi;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class PersitentMustache : MonoBehaviour
{

    public Sprite[] Images;
    public Image Improvement;
    
    private int counter = 0;

    public void OnLego()
    {
        // The ninth call resets the count to 0 and shows nothing; Update hides the image once the
        // count leaves 8 or the mode changes.
        if ((++counter) == 8)
        {
            Improvement.enabled = true;
            Improvement.sprite = Images[Mathf.RoundToInt( Random.Range(0, Images.Length))];
        }
        else if (counter >= 8)
        {
            counter = 0;
        }

    }

    private void Update()
    {
        if(!checkMode() || counter!= 8)
        {
            if (Improvement.enabled)
            {
                counter = 0;
                Improvement.enabled = false;
            }
        }
    }

    private bool checkMode()
    {
        ProgrammingCanvasModus programmingCanvasModus;
        return AppManager.UIMainModus.IsInProgrammingCanvasMode(out programmingCanvasModus)
            && programmingCanvasModus.EditModus.Modus is HardwarePageModus;
    }
 }
