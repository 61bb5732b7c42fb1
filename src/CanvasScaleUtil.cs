/*
 * On Awake, sets the sibling CanvasScaler's scale factor to 0.4 when running inside the Unity
 * editor and 0.75 in a built player, logging an error instead if no scaler is found.
 */
using LEGO.WelraLor.Logger;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasScaler))]
public class CanvasScaleUtil : MonoBehaviour
{
    private static readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    private void Awake()
    {
        CanvasScaler sc = GetComponent<CanvasScaler>();
        if (sc == null)
        {
            logger.Error("No CanvasScaler component found on game object '" + gameObject.name + "' ");
            return;
        }

        // Application.isEditor is also true in editor play mode, so editor play sessions get the
        // smaller factor.
        if (Application.isEditor)
        {
            sc.scaleFactor = 0.4f;
        }
        else
        {
            sc.scaleFactor = 0.75f;
        }
    }
}
