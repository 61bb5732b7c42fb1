/*
 * Sets this object's CanvasScaler to constant pixel size, with a scale factor equal to the device
 * density divided by the target DPI of the current height level. The level is the first breakpoint
 * that the screen height in inches is below. For example, a screen 2.7 inches tall falls below
 * 4.7, giving level 0, so a density of 480 gives 480/96 = 5.
 */
using LEGO.WelraLor.Logger;
using UnityEngine;
using UnityEngine.UI;
using UI;
using UI.Android;

[RequireComponent(typeof(CanvasScaler))]
public class UIScaler : MonoBehaviour
{

    private static readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    CanvasScaler scaler;

    public void Rescale()
    {
        // The component is cached on the first call. If none is found, the method logs and stops.
        if(scaler == null)
        {
            scaler = GetComponent<CanvasScaler>();
        }
        if(scaler == null)
        {
            logger.Error($"No CanvasScaler component found on game object '{gameObject.name}' ");
            return;
        }

        ScreenDimensions d = AndroidNativeUtil.ScreenDimensions();
        float dInDp = d.DensityDpi;
        float dIns = d.HeightPixels / d.HeightDpi;

        // Update the old height threshold to the new one.
        // This prevents the scaler from thinking that the height threshold has changed next frame and rescaling things.
        UIScaleController.OldHeightThreshold = UIScaleController.HeightThreshold;

        int heightLevel = 0;
        for(; heightLevel < UIScaleController.HeightBreakpoints.Length; heightLevel++)
        {
            if(dIns < UIScaleController.HeightBreakpoints[heightLevel]) break;
        }

        scaler.uiScaleMode            = CanvasScaler.ScaleMode.ConstantPixelSize;
        scaler.scaleFactor            = dInDp / UIScaleController.TargetDPI[heightLevel];
        scaler.referencePixelsPerUnit = UIScaleController.PPU;
        // Stored so the controller can detect a later change in screen height.
        UIScaleController.OldScreenHeight = Screen.height;
    }
}
