using System.Reflection;
using LEGO.WelraLor.Logger;
using UnityEngine;

namespace Bluetooth.Android
{
    /// <summary>
    /// Every listener method must exist on the proxy, or Unity throws MethodNotImplementedException
    /// when Java calls it.
    /// </summary>
    public class AnimationCallback : AndroidJavaProxy
    {
        private static ILog logger = LogManager.GetLogger (MethodBase.GetCurrentMethod ().DeclaringType);
        
        /* NOTE The 4 methods are not used, but we must declare them to prevent the error:
         * 
         *   MethodNotImplementedException: ANIMATIONCALLBACK does not
         *   implement the requested interface method: onAnimationStart
         */
        public AnimationCallback() : base ("android.animation.Animator$AnimatorListener") { }

        public void onAnimationStart(AndroidJavaObject animation)
        {
            logger.Debug("onAnimationStart");
        }

        public void onAnimationEnd(AndroidJavaObject animation)
        {
            logger.Debug("onAnimationEnd");
        }

        public void onAnimationCancel(AndroidJavaObject animation)
        {
            logger.Debug("onAnimationCancel");
        }

        public void onAnimationRepeat(AndroidJavaObject animation)
        {
            logger.Debug("onAnimationRepeat");
        }
    }
}
