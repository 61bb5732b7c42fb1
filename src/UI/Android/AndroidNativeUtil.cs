/*
 * Bridges to Android Java code through Unity's JNI wrappers. It reads screen metrics from a Java
 * helper as JSON and shows a download progress dialog driven by NotificationCenter download
 * events. A single static progressDialog holds the current dialog, which is created, advanced and
 * dismissed inside runnables posted to the activity's UI thread. The event handlers are subscribed
 * when the dialog is created and removed on dismissal, either by DismissProgressDialog or by the
 * Java dismiss listener.
 */
using System;
using System.Globalization;
using LitJson;
using LEGO.WelraLor.Logger;
using Managers;
using Messaging;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Android {
    public static class AndroidNativeUtil {
        private static readonly ILog logger =
            LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Accepts '.' as the decimal point; the parse call disables grouping, so any ',' makes
        /// this format fail.
        /// </summary>
        private static readonly NumberFormatInfo DecimalSeparatorFormat = new NumberFormatInfo() {
            NumberDecimalSeparator = ".",
            NumberGroupSeparator = ","
        };

        /// <summary>
        /// Fallback format with ',' as the decimal point and '.' for grouping, so "1.234,5" reads
        /// as 1234.5.
        /// </summary>
        private static readonly NumberFormatInfo CommaSeparatorFormat = new NumberFormatInfo() {
            NumberDecimalSeparator = ",",
            NumberGroupSeparator = "."
        };

        private static AndroidJavaObject progressDialog;
        /// <summary>
        /// Created on the first dismissal and reused afterwards. It reads the static field when it
        /// runs, so it dismisses whichever dialog is current at that moment.
        /// </summary>
        private static AndroidJavaRunnable uw;

        /// <summary>
        /// Calls the Java helper's getScreenSize with the current activity and maps the returned
        /// JSON object to string values. A missing key or an unparsable value gives 0 for that
        /// field.
        /// </summary>
        public static ScreenDimensions ScreenDimensions() {
            string json = null;
            using (AndroidJavaClass jClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
                AndroidJavaObject jObj = jClass.GetStatic<AndroidJavaObject>("currentActivity");
                String value =
                    new AndroidJavaClass("com.lego.lms.ev3.retail.UIUtils").CallStatic<string>("getScreenSize", jObj);
                json = value;
            }

            var dimensions = JsonMapper.ToObject<System.Collections.Generic.Dictionary<string, string>>(json);
            return new UI.ScreenDimensions() {
                WidthPixels = FloatFromDict("width", dimensions),
                HeightPixels = FloatFromDict("height", dimensions),
                WidthDpi = FloatFromDict("widthdpi", dimensions),
                HeightDpi = FloatFromDict("heightdpi", dimensions),
                Density = FloatFromDict("density", dimensions),
                DensityDpi = FloatFromDict("densitydpi", dimensions),
                ScaledDensity = FloatFromDict("scaleddensity", dimensions),
                DiagonalInches = FloatFromDict("diagonal", dimensions)
            };
        }

        private static float FloatFromDict(string key, System.Collections.Generic.Dictionary<string, string> dictionary) {
            string val;
            // On a missing key val stays null, which TryParseAsFloat turns into 0.
            dictionary.TryGetValue(key, out val);
            return TryParseAsFloat(val);
        }

        /// <summary>
        /// Returns 0 when neither format parses, including for a null string. The first format
        /// allows no group separator, so "1,5" fails it and is read as 1.5 by the second.
        /// </summary>
        private static float TryParseAsFloat(string numberString) {
            float number;
            if (!float.TryParse(numberString, NumberStyles.Number & ~NumberStyles.AllowThousands,
                    DecimalSeparatorFormat, out number) &&
                !float.TryParse(numberString, NumberStyles.Number, CommaSeparatorFormat, out number)) {
                number = 0f;
            }

            return number;
        }

        /// <summary>
        /// size is the bar maximum and progress starts at 0. Any tracked dialog is dismissed first,
        /// so only one is held at a time. Returns null in the editor; otherwise returns
        /// progressDialog, which the UI-thread runnable assigns.
        /// </summary>
        public static AndroidJavaObject ShowProgressDialog(string programName, int size, bool indeterminate,
            Action downloadCancelled) {
            ILog logger = LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);
            logger.Debug("ShowProgressDialog - name: " + programName + ", size: " + size);
            if (!ProgressEnabled()) {
                return null;
            }

            AndroidJavaObject activityContext;
            using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
                activityContext = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            }

            if (activityContext != null) {
                if (progressDialog != null) {
                    logger.Debug("Dismissing old progress dialog before creating new");
                    DismissProgressDialog();
                }

                logger.Debug("Creating new progress dialog");
                // The dialog is built on the UI thread and gets a dismiss listener plus a click
                // listener that wraps downloadCancelled.
                activityContext.Call("runOnUiThread", new AndroidJavaRunnable(() => {
                    progressDialog
                        = new AndroidJavaClass("com.lego.lms.ev3.retail.UIUtils").CallStatic<AndroidJavaObject>(
                            "launchBarDialog", activityContext,
                            BuildConfigurationManager.Instance.LocalizationHelper.LocalizedString(
                                "TabletStrings.DownloadProgressTitle"),
                            BuildConfigurationManager.Instance.LocalizationHelper.LocalizedString(
                                "TabletStrings.DownloadProgressText"),
                            BuildConfigurationManager.Instance.LocalizationHelper.LocalizedString(
                                "TabletStrings.DownloadProgressHideButton"),
                            0, size, indeterminate,
                            new ProgressDialogDismissListener(), new OnClickListener(downloadCancelled));

                    // Handlers are subscribed only once the dialog exists, and each dismissal path
                    // removes them again.
                    NotificationCenter.Instance.DownloadProgress += UpdateProgress;
                    NotificationCenter.Instance.DownloadProgressCompleted += ProgressCompleted;
                }));
            }

            return progressDialog;
        }

        public static void DismissProgressDialog() {
            if (progressDialog == null) {
                return;
            }

            ILog logger = LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);

            AndroidJavaObject activityContext;
            using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
                activityContext = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

                if (progressDialog != null) {
                    logger.Debug("Dismissing dialog");
                    // The dismiss call and the clearing of the field both happen on the UI thread,
                    // so progressDialog stays set until that runnable runs.
                    activityContext.Call("runOnUiThread", uw ?? (uw = new AndroidJavaRunnable(() => {
                        progressDialog.Call("dismiss");
                        progressDialog = null;
                    })));
                } else {
                    logger.Debug("Dialog already dismissed");
                }
            }

            // Unsubscribed at once on the calling thread, so no further events reach the dialog.
            NotificationCenter.Instance.DownloadProgress -= UpdateProgress;
            NotificationCenter.Instance.DownloadProgressCompleted -= ProgressCompleted;
        }

        private static void ProgressCompleted(object sender,
            NotificationCenter.DownloadProgressCompletedArgs completed) {
            // Rate in bytes per second: 50000 bytes in 2000 ms gives 50000 × 1000 / 2000 = 25000.
            logger.Info("Transferred " + completed.TotalBytesTransferred + " bytes in " + completed.TransferTime +
                        " ms = " + (int)(completed.TotalBytesTransferred * 1000 / completed.TransferTime) + " B/s");
            DismissProgressDialog();
        }

        /// <summary>
        /// Adds increment to the bar's current value rather than setting an absolute value.
        /// </summary>
        public static void IncrementProgress(int increment) {
            if (progressDialog == null) {
                return;
            }

            using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
                var activityContext = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
                activityContext.Call("runOnUiThread", new AndroidJavaRunnable(() => {
                    // A Handler created on the UI thread binds to that thread's looper, so the
                    // update is queued behind pending UI work. progressDialog is checked again
                    // because it may have been dismissed in between.
                    AndroidJavaObject androidHandler = new AndroidJavaObject("android.os.Handler");
                    androidHandler.Call<bool>("post", new AndroidJavaRunnable(() => {
                        if (progressDialog != null) {
                            int currentProgress = progressDialog.Call<int>("getProgress");
                            int newProgress = currentProgress + increment;
                            progressDialog.Call("setProgress", newProgress);
                        }
                    }));
                }));
            }
        }

        /// <summary>
        /// Adds each event's PayloadSize to the bar, so progress is the running sum of payloads;
        /// Transferred and Total are only logged. For example, a bar at 1000 with a payload of 256
        /// becomes 1256.
        /// </summary>
        private static void UpdateProgress(object sender, NotificationCenter.DownloadProgressArgs progress) {
            if (progressDialog == null) {
                return;
            }

            logger.Info("DownloadProgress handler - Transferred: " + progress.Transferred + "/" + progress.Total +
                        " Bytes");
            using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
                var activityContext = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
                activityContext.Call("runOnUiThread", new AndroidJavaRunnable(() => {
                    AndroidJavaObject androidHandler = new AndroidJavaObject("android.os.Handler");
                    androidHandler.Call<bool>("post", new AndroidJavaRunnable(() => {
                        if (progressDialog != null) {
                            int currentProgress = progressDialog.Call<int>("getProgress");
                            int newProgress = currentProgress + progress.PayloadSize;
                            progressDialog.Call("setProgress", newProgress);
                        }
                    }));
                }));
            }
        }

        private static bool ProgressEnabled() {
            // In the Unity editor no Java calls can be made, so dialogs are skipped there.
            return !Application.isEditor;
        }

        /// <summary>
        /// Proxy for Java's DialogInterface.OnDismissListener. When the dialog is dismissed on the
        /// Java side, it unsubscribes both handlers but leaves progressDialog unchanged.
        /// </summary>
        public class ProgressDialogDismissListener : AndroidJavaProxy {
            public ProgressDialogDismissListener() : base(
                "android.content.DialogInterface$OnDismissListener") {
            }

            public void onDismiss(AndroidJavaObject dialog) {
                NotificationCenter.Instance.DownloadProgress -= UpdateProgress;
                NotificationCenter.Instance.DownloadProgressCompleted -= ProgressCompleted;
            }
        }
    }

    /// <summary>
    /// Proxy for Java's DialogInterface.OnClickListener that runs the given action on click; a null
    /// action is ignored.
    /// </summary>
    public class OnClickListener : AndroidJavaProxy {
        private Action clickAction;

        public OnClickListener(Action actionWhenClicked) : base("android.content.DialogInterface$OnClickListener") {
            clickAction = actionWhenClicked;
        }

        public void onClick(AndroidJavaObject dialog, int which) {
            if (clickAction != null) {
                clickAction();
            }
        }
    }
}
