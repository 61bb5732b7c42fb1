/*
 * Cycles an Image through the ExecutionDotStrips sprites. It moves one frame ahead whenever more
 * than 0.01 seconds of real time have passed, and wraps to the first sprite after the last. The
 * array needs at least one sprite, since Start shows index 0.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class DotStripAnimator : MonoBehaviour {

    public Sprite[] ExecutionDotStrips;

    private int index = 0;

    private float lastFrameTime = 0;

    private Image image;

    // Use this for initialization
    void Start()
    {
        image = GetComponent<Image>();
        image.sprite = ExecutionDotStrips[index];
        lastFrameTime = Time.realtimeSinceStartup;
    }



    // Update is called once per frame
    void Update()
    {
        if (Time.realtimeSinceStartup - lastFrameTime > .01f)
        {
            index = ((index = index + 1) % ExecutionDotStrips.Length);
            image.sprite = ExecutionDotStrips[index];
            lastFrameTime = Time.realtimeSinceStartup;
            image.SetAllDirty();
        }
    }
}
