using UnityEngine;
using UI;
using UI.Android;

/// <summary>
/// A UI Scaler that scales everything based off of screen height.
/// </summary>
public class UIScaleController : MonoBehaviour
{
    /// <summary>
    /// Raised after every rescale, after all scalers have updated.
    /// </summary>
    public delegate void OnRescaled();
    public static event OnRescaled onRescaled;

    /// <summary>
    /// This value will be assigned as the reference pixels per unity unit for all
    /// in game UI
    /// </summary>
    public const float PPU = 25;

    /// <summary>
    /// Index into TargetDPI: 0 below the first height breakpoint, 1 above it.
    /// </summary>
    public static int CurrentScaleLevel = 0;

    /// <summary>
    /// Each entry pairs with the breakpoint of the same index; the huge last breakpoint keeps the
    /// index in range.
    /// </summary>
    public static float[] TargetDPI = { 96, 72 };
    public static float[] HeightBreakpoints = { 4.7f, 100000000 };
    public static float OldHeightThreshold { get; set; }
    public static int   OldScreenHeight    = 0;

    public static float HeightThreshold
    {
        get { return HeightBreakpoints[0]; }
        set { HeightBreakpoints[0] = value; }
    }

    /// <returns>Returns the height the screen should see in inches of the device</returns>
    public static float ScreenHeight
    {
        get
        {
            ScreenDimensions d    = AndroidNativeUtil.ScreenDimensions();
            // Pixels divided by DPI gives inches; 1920 px at 400 dpi is 4.8 in.
            float            dIns = d.HeightPixels / d.HeightDpi;
            return dIns;
        }
    }

    private UIScaler[] uiScalers;

    private bool firstFrameRescaleDone;

    private void Awake()
    {
        uiScalers = FindObjectsOfType<UIScaler>();
        Rescale();
    }

    void Update()
    {
        // Runs again on the first frame in case scalers had not settled during Awake.
        if(!firstFrameRescaleDone)
        {
            Rescale();
            firstFrameRescaleDone = true;
        }

        // Rescales when the pixel height changes or when HeightThreshold is set from outside.
        if(Screen.height != OldScreenHeight || OldHeightThreshold != HeightThreshold)
        {
            Rescale();
        }
    }

    private void Rescale()
    {
        ScreenDimensions d    = AndroidNativeUtil.ScreenDimensions();
        float            dIns = d.HeightPixels / d.HeightDpi;
        OldHeightThreshold = HeightThreshold;

        CurrentScaleLevel = 0;
        for(; CurrentScaleLevel < HeightBreakpoints.Length; CurrentScaleLevel++)
        {
            // For 4.8 in, 4.8 is not below 4.7 but is below the second breakpoint, so the level is
            // 1.
            if(dIns < HeightBreakpoints[CurrentScaleLevel]) break;
        }

        foreach(UIScaler uiScaler in uiScalers)
        {
            if(uiScaler != null)
            {
                uiScaler.Rescale();
            }
        }

        if(onRescaled != null) onRescaled();
    }
}
