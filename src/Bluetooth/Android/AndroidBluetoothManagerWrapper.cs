/*
 * Bridges the app's Bluetooth layer to Java classes on Android through Unity's JNI wrappers,
 * covering brick discovery, pairing, connecting, adapter on/off and an assist overlay. One Java
 * manager object is fetched during static initialization on the Android UI thread and shared by
 * all instances. Most other members call into it or into Java singletons looked up per call. Calls
 * are wrapped in a completed flag plus WaitForCompletionUsingSleep; only where DoOnUiThread hands
 * work to the UI thread does that wait actually block. The constructor hooks NotificationCenter
 * events so connect failures and active-brick disconnects drop the EV3CommServer connection.
 */
using System;
using System.Threading;
using LEGO.WelraLor.Logger;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using System.Collections;
using BlockDefs;
using Managers;

namespace Bluetooth.Android
{
    /// <summary>
    /// Instances keep no state of their own; every instance shares the static Java manager and the
    /// static adapter-state cache.
    /// </summary>
    public class AndroidBluetoothManagerWrapper : IBluetoothManagerWrapper
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Last adapter state seen by updateBluetoothEnabled, kept only so a change is logged once;
        /// starts false.
        /// </summary>
        private static bool bluetoothEnabled;
        /// <summary>
        /// Must stay declared above bluetoothManager: static initializers run in text order, and
        /// _getJavaObject reads this class while bluetoothManager is being initialized.
        /// </summary>
        private static AndroidJavaClass bluetoothManagerClass = new AndroidJavaClass("com.lego.lms.ev3.retail.bluetooth.BluetoothManager");
        /// <summary>
        /// Filled once by the _getJavaObject getter during static initialization. If it ends up
        /// null, every later call through it throws.
        /// </summary>
        private static AndroidJavaObject bluetoothManager = _getJavaObject;

        /// <summary>
        /// Each construction adds another set of handlers to the NotificationCenter singleton, so
        /// with several wrappers each event runs its handler once per instance.
        /// </summary>
        public AndroidBluetoothManagerWrapper()
        {
            logger.Debug("Starting BTManager Android");

            // Any failed connect attempt drops the current connection, whichever brick failed.
            Messaging.NotificationCenter.Instance.PBrickConnectFailure +=
                delegate (object sender, Messaging.NotificationCenter.PBrickConnectFailureEventArgs e)
                {
                    disconnectAndClear(e.PBrickAddress);
                };

            Messaging.NotificationCenter.Instance.PBrickConnectCancelled +=
                delegate (object sender, Messaging.NotificationCenter.PBrickEventArgs e)
                {
                    // Cancellations and disconnects tear the connection down only when they
                    // concern the active brick.
                    if (e.IsActiveBrickDisconnect)
                    {
                        disconnectAndClear(e.PBrickAddress);
                    }
                };

            Messaging.NotificationCenter.Instance.PBrickDisconnected +=
                delegate (object sender, Messaging.NotificationCenter.PBrickEventArgs e)
                {
                    if (e.IsActiveBrickDisconnect)
                    {
                        disconnectAndClear(e.PBrickAddress);
                    }
                };

            // These two handlers only log.
            Messaging.NotificationCenter.Instance.ScanForEV3sCouldNotBeStarted +=
                delegate (object sender, EventArgs e)
                {
                    logger.Debug("NotificationCenter OnScanForEV3sCouldNotBeStarted");
                };

            Messaging.NotificationCenter.Instance.AvailableEV3sChanged +=
                delegate (object sender, Messaging.NotificationCenter.AvailableEV3sChangedEventArgs e)
                {
                    logger.Debug("NotificationCenter OnAvailableEV3sChanged: " + e.PBricks.Count);
                };
        }

        /// <summary>
        /// brickAddress is not consulted; the single EV3CommServer connection is dropped as a
        /// whole.
        /// </summary>
        private void disconnectAndClear(string brickAddress)
        {
            EV3CommServer.Disconnect();
        }

        /// <summary>
        /// Logs the brick's file tree below path, recursing into folders while the path holds fewer
        /// than pathLevel slashes. Nothing happens unless EV3CommServer is connected.
        /// </summary>
        private void walkFileTree(string path, int pathLevel)
        {
            if (EV3CommServer.IsConnected)
            {
                foreach (IEV3FileListElement element in EV3CommServer.ListFiles(path))
                {
                    if (element.IsFolder)
                    {
                        // path.Split('/').Length - 1 counts slashes. "/home/" splits into three
                        // parts, giving 2, so with pathLevel 3 its subfolders are entered but
                        // theirs are not. "../" and "./" are excluded to keep the walk from going
                        // back up or into itself. These entries and folders that are too deep are
                        // only logged.
                        if (path.Split('/').Length - 1 < pathLevel && !element.Name.Equals("../") && !element.Name.Equals("./"))
                        {
                            // Joined without a separator, so the depth count grows only because
                            // folder names end in a slash, as the "../" and "./" entries do.
                            string subPath = path + element.Name;
                            walkFileTree(subPath, pathLevel);
                        }
                        else
                        {
                            logger.Debug(path + element.Name);
                        }
                    }
                    // Checked independently of IsFolder, so files at every visited level are
                    // logged.
                    if (element.IsFile)
                    {
                        logger.Debug(path + element.Name);
                    }
                }
            }
        }

        /// <summary>
        /// Resolves the singleton on every access rather than caching it.
        /// </summary>
        public IEV3CommServer EV3CommServer { get { return AndroidEV3CommServer.Instance; } }

        public bool IsBluetoothEnabled
        {
            get
            {
                return bluetoothManager.Call<bool>("isBluetoothEnabled");
            }
        }

        /// <summary>
        /// Queried separately from IsBluetoothEnabled rather than derived from it. ResetBluetooth
        /// polls this one while waiting for the adapter to switch off.
        /// </summary>
        public bool IsBluetoothDisabled
        {
            get
            {
                return bluetoothManager.Call<bool>("isBluetoothDisabled");
            }
        }

        /// <summary>
        /// Builds a fresh list on each read from the Java connector's connection map, keeping only
        /// connections that report isConnected.
        /// </summary>
        public LinkedList<PBrick> Connections
        {
            get
            {
                // completed is set in the finally before the wait below, so
                // WaitForCompletionUsingSleep returns on its first check. If Java throws, the flag
                // is still set but the exception propagates and the wait is skipped. The same
                // pattern recurs in the getters below.
                bool completed = false;
                var connections = new LinkedList<PBrick>();
                try
                {
                    var pBrickAndroidConnector = GetPBrickAndroidConnector();

                    AndroidJavaObject brickConnectionsHashmap = pBrickAndroidConnector.Call<AndroidJavaObject>("getConnections");
                    // getConnections returns a map; only its values are walked, so its keys play
                    // no part.
                    var connectionValues = brickConnectionsHashmap.Call<AndroidJavaObject>("values");

                    AndroidJavaObject iter = connectionValues.Call<AndroidJavaObject>("iterator");
                    while (iter.Call<bool>("hasNext"))
                    {
                        AndroidJavaObject brickConnection = iter.Call<AndroidJavaObject>("next");

                        // Null entries and connections that no longer report connected are
                        // skipped.
                        if (brickConnection != null && brickConnection.Call<bool>("isConnected"))
                        {
                            var connectedPBrick = new AndroidPBrick(brickConnection.Call<AndroidJavaObject>("getPBrick"));
                            // Duplicates are decided by PBrick equality, so two connections to
                            // equal bricks yield one entry: the first one seen.
                            if (!connections.Contains(connectedPBrick))
                            {
                                //Only add PBricks which are not in the list
                                connections.AddLast(connectedPBrick);
                            }
                            else
                            {
                                // Find returns the first equal node, which is the cached entry. A
                                // differing name only triggers a warning, and the cached name is
                                // kept.
                                var pBrick = connections.Find(connectedPBrick);
                                if (pBrick != null && !connectedPBrick.Name.Equals(pBrick.Value.Name))
                                {
                                    logger.Warn("EV3 names don't match. Cached name: " + pBrick.Value.Name + " - New name: " + connectedPBrick.Name);
                                }
                            }
                        }
                    }
                }
                finally
                {
                    completed = true;
                }
                Func<bool> actionDelegate = () => completed;

                WaitForCompletionUsingSleep(actionDelegate, 2000);

                // The count is logged only in DEVELOPER and DAILY modes.
                if (FeatureManager.ActiveMode() == FeatureManager.Mode.DEVELOPER || FeatureManager.ActiveMode() == FeatureManager.Mode.DAILY)
                {
                    logger.Debug("Count for connected PBricks: " + connections.Count);
                }
                return connections;
            }
        }

        /// <summary>
        /// Wraps every element of the Java bonded collection. The HashSet collapses bricks that
        /// PBrick equality treats as the same, so the second logged count can be lower than the
        /// first.
        /// </summary>
        public HashSet<PBrick> BondedPBricks
        {
            get
            {
                bool completed = false;
                var connections = new HashSet<PBrick>();

                try
                {
                    AndroidJavaObject bonded = bluetoothManager.Call<AndroidJavaObject>("getBondedPBricks");
                    logger.Debug("Got " + bonded.Call<int>("size") + " bonded PBricks");

                    AndroidJavaObject iter = bonded.Call<AndroidJavaObject>("iterator");
                    while (iter.Call<bool>("hasNext"))
                    {
                        AndroidJavaObject brick = iter.Call<AndroidJavaObject>("next");
                        var pBrick = new AndroidPBrick(brick);
                        connections.Add(pBrick);
                    }
                }
                finally
                {
                    completed = true;
                }

                Func<bool> actionDelegate = () => completed;

                WaitForCompletionUsingSleep(actionDelegate, 7000);

                logger.Debug("Count for bonded PBricks: " + connections.Count);

                return connections;
            }
        }

        /// <summary>
        /// Reads a Java field through Get, not a method call; the same field gates the start and
        /// stop calls below.
        /// </summary>
        public bool ShouldContinueScanning
        {
            get
            {
                bool completed = false;
                bool shouldContinueScanning;
                try
                {
                    shouldContinueScanning = bluetoothManager.Get<bool>("shouldContinueScanning");
                }
                finally
                {
                    completed = true;
                }
                Func<bool> actionDelegate = () => completed;

                WaitForCompletionUsingSleep(actionDelegate, 3000);

                return shouldContinueScanning;
            }
        }

        /// <summary>
        /// Starting is skipped while the Java flag shows a scan is running.
        /// subscribeAvailableEV3sListener is still called with a new AvailableEV3sListener on every
        /// call.
        /// </summary>
        public void StartScanningForEV3s()
        {
            if (!bluetoothManager.Get<bool>("shouldContinueScanning"))
            {
                bluetoothManager.Call("startScanningForEV3s");
            }
            logger.Debug("Adding listener to BluetoothManager#subscribeAvailableEV3sListener");
            bluetoothManager.Call("subscribeAvailableEV3sListener", new AvailableEV3sListener());
        }

        /// <summary>
        /// Calls into Java only when the flag says a scan is running; otherwise it does nothing.
        /// </summary>
        public void StopScanningForEV3s()
        {
            if (bluetoothManager.Get<bool>("shouldContinueScanning"))
            {
                bluetoothManager.Call("stopScanningForEV3s");
            }
        }

        /// <summary>
        /// Returns false for null bricks, non-Android bricks and bricks without a Java object. It
        /// also returns false when the Java call throws, since that exception is logged and not
        /// rethrown.
        /// </summary>
        public bool IsPairedEV3Brick(PBrick pBrick)
        {
            var androidPBrick = pBrick as AndroidPBrick;
            if (pBrick == null || androidPBrick == null || androidPBrick.JavaObject == null)
            {
                return false;
            }
            bool completed = false;
            bool isPaired = false;
            try
            {
                isPaired = bluetoothManager.Call<bool>("isPairedEV3Brick", androidPBrick.JavaObject);
            }
            catch (Exception e)
            {
                logger.Error("isPairedEV3Brick threw exception: " + e);
            }
            finally
            {
                completed = true;
            }
            Func<bool> actionDelegate = () => completed;

            WaitForCompletionUsingSleep(actionDelegate, 3000);

            return isPaired;
        }

        /// <summary>
        /// Unlike BondedPBricks, this keeps every element in Java iteration order, duplicates
        /// included.
        /// </summary>
        public List<PBrick> CurrentlyAvailableEV3sAsPBrickList
        {
            get
            {
                bool completed = false;
                var availableEV3sList = new List<PBrick>();
                try
                {
                    var androidEV3s = bluetoothManager.Call<AndroidJavaObject>("getCurrentlyAvailableEV3sAsPBrickList");
                    AndroidJavaObject iter = androidEV3s.Call<AndroidJavaObject>("iterator");
                    while (iter.Call<bool>("hasNext"))
                    {
                        AndroidJavaObject brick = iter.Call<AndroidJavaObject>("next");
                        var pBrick = new AndroidPBrick(brick);
                        availableEV3sList.Add(pBrick);
                    }
                }
                finally
                {
                    completed = true;
                }
                Func<bool> actionDelegate = () => completed;

                WaitForCompletionUsingSleep(actionDelegate, 7000);
                return availableEV3sList;
            }
        }

        /// <summary>
        /// Looks up the Java connector singleton again on each call; Connections and ConnectEV3
        /// both go through it.
        /// </summary>
        public static AndroidJavaObject GetPBrickAndroidConnector()
        {
            AndroidJavaClass pBrickAndroidConnectorClass = new AndroidJavaClass("com.lego.lms.ev3.comm.android.PBrickAndroidConnector");
            return pBrickAndroidConnectorClass.CallStatic<AndroidJavaObject>("getInstance");
        }

        /// <summary>
        /// Hands pairing to the Java manager together with a BluetoothPairingAwaiter built from
        /// seven localized strings. Non-Android bricks are rejected with an error log.
        /// </summary>
        public void PairPBrick(PBrick pBrick)
        {
            if (!(pBrick is AndroidPBrick))
            {
                logger.Error("pairPBrick called with non-AndroidPBrick instance");
                return;
            }

            AndroidPBrick androidPBrick = (AndroidPBrick)pBrick;

            if (EV3CommServer.IsConnected)
            {
                PBrick connectedBrick = EV3CommServer.PBrick;
                if (!connectedBrick.Address.Equals(pBrick.Address))
                {
                    logger.Debug("Disconnecting from " + connectedBrick.toString + " before connecting to " + pBrick.toString);
                }
            }

            ILocalizationHelper localizationHelper = BuildConfigurationManager.Instance.LocalizationHelper;
            string TitleForSwitchOn = localizationHelper.LocalizedString("Android.BluetoothPairingAssistTitle");
            string FirstPartForSwitchOn = localizationHelper.LocalizedString("Android.BluetoothPairingAssistFirstPart");
            string SecondPartForSwitchOn = localizationHelper.LocalizedString("Android.BluetoothPairingAssistSecondPart");
            string TitleForSearch = localizationHelper.LocalizedString("Android.BluetoothPairInSettingsDialogTitle");
            // The brick name is passed as a format argument, and literal backslash-n sequences
            // from the string table become real newlines.
            string SecondPartForSearch = localizationHelper.LocalizedString("Android.BluetoothPairInSettingsDialogText", pBrick.Name).Replace("\\n", "\n");
            string ThirdPartForSearch = localizationHelper.LocalizedString("Android.BluetoothPairInSettingsDialogConfirm");
            string FourthPartForSearch = localizationHelper.LocalizedString("Android.BluetoothPairInSettingsDialogClose");

            bool completed = false;

            // The seven strings are positional, so their order must match the Java constructor's
            // parameter order.
            AndroidJavaObject bluetoothPairingAwaiter =
                new AndroidJavaObject("com.lego.lms.ev3.retail.bluetooth.BluetoothPairingAwaiter", TitleForSwitchOn, FirstPartForSwitchOn, SecondPartForSwitchOn, TitleForSearch, SecondPartForSearch, ThirdPartForSearch, FourthPartForSearch);

            try
            {
                logger.Debug("Calling pairPBrick on " + bluetoothPairingAwaiter);
                bluetoothManager.Call("pairPBrick", androidPBrick.JavaObject, bluetoothPairingAwaiter);
            }
            finally
            {
                completed = true;
            }
            Func<bool> actionDelegate = () => completed;

            // The 60 s limit is the longest in the class, but completed is already set by the
            // finally, so the wait itself returns at once.
            WaitForCompletionUsingSleep(actionDelegate, 60000);
        }

        /// <summary>
        /// Null and non-Android bricks are ignored with a debug log.
        /// </summary>
        public void ConnectEV3(PBrick pBrick)
        {
            if (pBrick == null || !(pBrick is AndroidPBrick))
            {
                logger.Debug("No PBrick to connect to - aborting connect");
                return;
            }

            // The connect is skipped only when both the comm server and the app-level brick
            // already point at this address. If just one of them does, the connect goes ahead.
            if (EV3CommServer.PBrick != null
                && EV3CommServer.PBrick.Address.Equals(pBrick.Address)
                && AppManager.Instance.BluetoothManager.Brick.PBrick != null
                && AppManager.Instance.BluetoothManager.Brick.PBrick.Address.Equals(pBrick.Address))
            {
                logger.Debug("There is an existing AND active connection to " + pBrick.Address + " - Skipping connect request");
                return;
            }


            AndroidPBrick androidPBrick = (AndroidPBrick)pBrick;
            // The log line makes its own IsPairedEV3Brick call into Java.
            logger.Debug("Connecting to " + pBrick.toString + " - isPaired: " + IsPairedEV3Brick(pBrick));

            bool completed = false;
            try
            {
                var unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                var activity = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");

                AndroidJavaClass pBrickUtilsClass = new AndroidJavaClass("com.lego.lms.ev3.retail.pbrick.PBrickUtils");

                // Arguments are the current Unity activity, the connector singleton, the brick's
                // Java object, a null argument and a new PBrickConnectionListenerCallback.
                pBrickUtilsClass.CallStatic<AndroidJavaObject>("connectToPBrick", activity, GetPBrickAndroidConnector(), androidPBrick.JavaObject, null, new PBrickConnectionListenerCallback());
            }
            finally
            {
                completed = true;
                Func<bool> actionDelegate = () => completed;

                // The wait sits inside the finally, so it also runs when the Java call throws,
                // before the exception leaves the method. Since completed was just set, it returns
                // immediately.
                WaitForCompletionUsingSleep(actionDelegate, 15000);
            }
        }

        /// <summary>
        /// Same teardown the notification handlers use.
        /// </summary>
        public void DisconnectEV3()
        {
            EV3CommServer.Disconnect();
        }

        /// <summary>
        /// Compares the current state with the static cache, logging and storing it only on a
        /// change.
        /// </summary>
        private void updateBluetoothEnabled()
        {
            bool isBluetoothEnabled = bluetoothManager.Call<bool>("isBluetoothEnabled");
            if (bluetoothEnabled != isBluetoothEnabled)
            {
                logger.Debug("Bluetooth switched state, enabled: " + isBluetoothEnabled);
                bluetoothEnabled = isBluetoothEnabled;
            }
        }

        /// <summary>
        /// Referenced from the bluetoothManager initializer while that field is still null, so the
        /// UI-thread lookup runs then.
        /// </summary>
        private static AndroidJavaObject _getJavaObject
        {
            get
            {
                if (bluetoothManager == null)
                {
                    bool completed = false;
                    AndroidJavaObject manager = null;
                    AndroidJavaClass managerClass = bluetoothManagerClass;
                    // getDefaultManager and setBtStateChangedListener run on the Android UI thread
                    // while this thread polls completed for up to 2 s. The result is copied to the
                    // field only after the wait, so a lookup finishing later leaves the field
                    // null.
                    DoOnUiThread(delegate
                    {
                        try
                        {
                            manager = managerClass.CallStatic<AndroidJavaObject>("getDefaultManager");
                            manager.Call("setBtStateChangedListener", new BluetoothStateListener());
                        }
                        finally
                        {
                            completed = true;
                        }
                    });
                    Func<bool> actionDelegate = () => completed;

                    WaitForCompletionUsingSleep(actionDelegate, 2000);
                    bluetoothManager = manager;
                }
                return bluetoothManager;
            }
        }

        /// <summary>
        /// Posts method to the UI thread and returns without waiting. Off Android it never runs, so
        /// callers waiting on a completed flag time out and return their defaults.
        /// </summary>
        public static void DoOnUiThread(Action method, params object[] args)
        {
            if (UnityEngine.Application.platform == RuntimePlatform.Android)
            {
                AndroidJavaClass unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject unityCurrentActivity = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
                unityCurrentActivity.Call("runOnUiThread", new AndroidJavaRunnable(method));
            }
        }

        /// <summary>
        /// Returns what Java's enableBluetooth reported. It returns false if that call did not
        /// finish within 2 s, which is always the case off Android.
        /// </summary>
        public bool EnableBluetooth()
        {
            bool completed = false;
            bool enabling = false;
            DoOnUiThread(delegate
            {
                try
                {
                    enabling = bluetoothManager.Call<bool>("enableBluetooth");
                }
                finally
                {
                    completed = true;
                }
            });
            Func<bool> actionDelegate = () => completed;

            WaitForCompletionUsingSleep(actionDelegate, 2000);

            return enabling;
        }

        /// <summary>
        /// Turns the adapter off and on again; if it already reports disabled, it only enables.
        /// Returns false when disabling was refused or the adapter did not report disabled in time.
        /// </summary>
        public bool ResetBluetooth()
        {
            if (IsBluetoothDisabled)
            {
                // no need to disable, just enable
                return EnableBluetooth();
            }

            // post on UI thread
            bool completed = false;
            bool disabling = false;
            DoOnUiThread(delegate
            {
                try
                {
                    disabling = bluetoothManager.Call<bool>("disableBluetooth");
                }
                finally
                {
                    completed = true;
                }
            });
            Func<bool> actionDelegate = () => completed;

            WaitForCompletionUsingSleep(actionDelegate, 7000);

            // wait for disabled
            if (disabling)
            {
                // This wait uses wall-clock milliseconds instead of counting sleeps. elapsed is
                // read before each sleep, so if the adapter turns off, the loop exits below 5000
                // and re-enabling follows. A timeout normally leaves elapsed above 5000, but
                // exactly 5000 still counts as in time.
                int timeout = 5000;
                long msStart = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
                long elapsed = 0;
                while (!IsBluetoothDisabled && elapsed < timeout)
                {
                    elapsed = (DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond) - msStart;
                    Thread.Sleep(100);
                }
                // only enable if disabled within the timeout
                if (elapsed <= timeout)
                {
                    return EnableBluetooth();
                }
            }
            return false;
        }

        /// <summary>
        /// Polls action every 100 ms until it returns true or timeout milliseconds have passed,
        /// counting sleep steps rather than clock time; a 2000 ms limit allows at most 20 sleeps.
        /// It blocks the caller and only logs on timeout, so callers must check their own result
        /// variables to tell success from timeout.
        /// </summary>
        public static void WaitForCompletionUsingSleep(Func<bool> action, int timeout)
        {
            int elapsed = 0;
            bool waitForCompletion;
            while ((waitForCompletion = !action()) && elapsed < timeout)
            {
                Thread.Sleep(100);
                elapsed += 100;
            }
            if (waitForCompletion)
            {
                logger.Debug("Operation timed out");
            }
        }

        /// <summary>
        /// Coroutine variant that yields one frame per check. elapsed is converted to whole
        /// seconds, so timeout here is in seconds: 2500 ms after the start, elapsed is 2.
        /// </summary>
        private IEnumerator WaitForCompletion(Func<bool> action, int timeout)
        {

            long elapsed = 0;
            long msStart = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
            bool waitForCompletion;
            while ((waitForCompletion = !action()) && elapsed < timeout)
            {
                yield return null;
                elapsed = ((DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond) - msStart) / 1000;
            }
            if (waitForCompletion)
            {
                logger.Warn(
                    "Operation timed out - " +
                    "Timeout: " + timeout + " seconds, " +
                    "Elapsed: " + elapsed + " seconds. " +
                    "Method: " + action.Method);

            }
            yield break;
        }

        /// <summary>
        /// Each assist-overlay method fetches the Java AssistViewController singleton afresh and
        /// forwards one call to it.
        /// </summary>
        public void ShowAssistingSteps(string title, string firstPart, string secondPart)
        {
            var assistViewController = new AndroidJavaClass("com.lego.lms.ev3.retail.bluetooth.AssistViewController");
            var assistViewControllerInstance = assistViewController.CallStatic<AndroidJavaObject>("getInstance");
            assistViewControllerInstance.Call("addAssistOverlay", title, firstPart, secondPart);
        }

        public void DismissAssistingSteps()
        {
            var assistViewController = new AndroidJavaClass("com.lego.lms.ev3.retail.bluetooth.AssistViewController");
            var assistViewControllerInstance = assistViewController.CallStatic<AndroidJavaObject>("getInstance");
            assistViewControllerInstance.Call("removeAssistOverlay");
        }

        public bool IsAssistingStepsShown()
        {
            var assistViewController = new AndroidJavaClass("com.lego.lms.ev3.retail.bluetooth.AssistViewController");
            var assistViewControllerInstance = assistViewController.CallStatic<AndroidJavaObject>("getInstance");
            return assistViewControllerInstance.Call<bool>("isAssistViewShown");
        }
    }
}
