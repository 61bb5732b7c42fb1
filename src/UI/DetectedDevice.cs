/*
 * One entry in a list of found bricks. Assigning PBrick shows the brick's name on the child
 * DeviceButton, and ConnectToEV3 connects to or pairs with that brick. Connection notifications
 * then close the dialog. Handlers are added in Start and removed in OnDestroy. Every live entry
 * reacts to any connect result, not only to its own brick's.
 */
using System.Reflection;
using Bluetooth;
using LEGO.WelraLor.Logger;
using Managers;
using Messaging;
using UnityEngine;

namespace UI
{
    public class DetectedDevice : BaseDialog
    {
        public delegate void OnBeganPairing(DetectedDevice device);
        public OnBeganPairing onBeganPairing;

        DeviceButton deviceButton;

        PBrick pBrick;
        public PBrick PBrick
        {
            get
            {
                return pBrick;
            }
            set
            {
                pBrick = value;
                // Uses the button found in Awake, so PBrick must be set only after Awake has run.
                deviceButton.SetDeviceName(pBrick.Name);
            }
        }

        static ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        protected override void Awake()
        {
            deviceButton = GetComponentInChildren<DeviceButton>();
        }

        void Start()
        {
            NotificationCenter.Instance.PBrickConnected += PBrickConnectedDelegate;
            NotificationCenter.Instance.PBrickConnectFailure += PBrickConnectFailureDelegate;
            NotificationCenter.Instance.PBrickConnectCancelled += PBrickConnectCancelledDelegate;
        }

        void OnDestroy()
        {
            NotificationCenter.Instance.PBrickConnected -= PBrickConnectedDelegate;
            NotificationCenter.Instance.PBrickConnectFailure -= PBrickConnectFailureDelegate;
            NotificationCenter.Instance.PBrickConnectCancelled -= PBrickConnectCancelledDelegate;
        }

        public override void InitializeFromAwake()
        {

        }

        public override void OnFullyOpened()
        {
        }

        void PBrickConnectedDelegate(object sender, NotificationCenter.PBrickConnectedEventArgs e)
        {
            logger.Debug("Connected to brick: " + e.PBrick.Name);
            // Success closes with animation; failure and cancel close without it.
            HideDialog(true);
        }

        void PBrickConnectFailureDelegate(object sender, System.EventArgs e)
        {
            logger.Debug("Failed connecting to brick: " + pBrick.Name);
            HideDialog(false);
        }

        void PBrickConnectCancelledDelegate(object sender, System.EventArgs e)
        {
            logger.Debug("Cancelled connecting to brick: " + pBrick.Name);
            HideDialog(false);
        }

        public void StopPairing()
        {
            // Hides only the spinner and leaves the dialog open.
            deviceButton.ToggleLoadIndicator(false);
        }

        void HideDialog(bool animate = true)
        {
            deviceButton.ToggleLoadIndicator(false);
            AppManager.Instance.GUIManager.DialogController.CloseDialog(this, animate, null);
        }

        public void ConnectToEV3()
        {
            var bmgr = AppManager.Instance.BluetoothManager;
            // Polling and scanning stop before any branch below runs.
            bmgr.StopPollingForEV3s();
            bmgr.BluetoothManagerWrapper.StopScanningForEV3s();

            // if you're already paired, and you're re-attempting to connect to the latest brick, allow the dialog to close
            if (bmgr.Brick.IsConnected && pBrick.Address.Equals(bmgr.Brick.Address))
            {
                HideDialog(true);
            }
            else if (bmgr.BluetoothManagerWrapper.IsPairedEV3Brick(pBrick))
            {
                // A brick that is already paired is connected directly; any other brick goes to
                // PairPBrick instead.
                bmgr.BluetoothManagerWrapper.ConnectEV3(pBrick);
            }
            else
            {
                bmgr.BluetoothManagerWrapper.PairPBrick(pBrick);
            }
        }
    }
}
