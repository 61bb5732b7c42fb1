/*
 * Keeps the app's model of the connected brick's eight ports and its name in step with the
 * hardware by polling. A connect event clears every port and starts a request chain. Each device
 * type and mode command registers a reply handler that sends the next request on success or error,
 * and the chain ends once shouldContinue is cleared or the brick is gone. Replies are decoded into
 * a type, mode and value per port, plus the brick name, and are applied only while the programming
 * canvas is showing. Ports can also be configured by hand.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Bluetooth.Android;
using BlockDefs;
using EV3Programs.Compiler.SymbolicBytecode;
using LEGO.WelraLor.Logger;
using Managers;
using Messaging;
using UnityEngine;

namespace Bluetooth.EV3
{
	public class DetailsAndDevicesPoller : MonoBehaviour
	{
		/// <summary>
		/// Set on connect and cleared on disconnect. It is checked before each request, so clearing
		/// it stops the chain at the next reply.
		/// </summary>
		private bool shouldContinue;

		private static ILog logger = LogManager.GetLogger (System.Reflection.MethodBase.GetCurrentMethod ().DeclaringType);

		/// <summary>
		/// Subscribes here and unsubscribes in OnDestroy, so polling follows the connection events
		/// for this object's lifetime.
		/// </summary>
		void Start()
		{
			NotificationCenter.Instance.PBrickConnected += StartPolling;
			NotificationCenter.Instance.PBrickDisconnected += StopPolling;
		}

		void OnDestroy()
		{
			NotificationCenter.Instance.PBrickConnected -= StartPolling;
			NotificationCenter.Instance.PBrickDisconnected -= StopPolling;
		}

		private void StartPolling(object sender, NotificationCenter.PBrickConnectedEventArgs e)
		{
			//Making sure we are not trying to send data on any dead connection
			Reset();
			shouldContinue = true;
			// Sends only the first request; every later one comes from the reply handlers.
			SendDeviceTypeAndModeReadRequestToEV3();
		}

		private void StopPolling(object sender, NotificationCenter.PBrickEventArgs e)
		{
			// When the server still has a brick and the disconnect was not of the active brick,
			// only the chain stops and the ports keep their last readings; otherwise they are
			// cleared 0.3 seconds later.
			PBrick pBrick = AppManager.Instance.BluetoothManager.BluetoothManagerWrapper.EV3CommServer.PBrick;
            shouldContinue = false;

			//If the connection is dead to the current brick or the brick has disconnected from user, we want to instantly reset 
			//depending on we have gracefully closed the connection 
			if (pBrick == null || e.IsActiveBrickDisconnect) 
			{
				StartCoroutine(CallAfterDelay(() => { Reset(); }, 0.3f));
			}
		}

		/// <summary>
		/// Clears the four input ports (1 to 4) and the four output ports (A to D).
		/// </summary>
		private void Reset()
		{
			EV3Wrapper brick = AppManager.Instance.BluetoothManager.Brick;

			Reset(brick.Port1);
			Reset(brick.Port2);
			Reset(brick.Port3);
			Reset(brick.Port4);
            Reset(brick.PortA);
			Reset(brick.PortB);
			Reset(brick.PortC);
			Reset(brick.PortD);
		}
        
        /// <summary>
        /// Returns a port to the no-device state. Value, type and both mode fields are cleared and
        /// the manual flag is dropped, so later readings can set the port again.
        /// </summary>
        private void Reset(Port p)
        {
            p.Value = null;
            p.DeviceType = null;
            p.IsDeviceManuallyAdded = false;
            p.ModeID = null;
            p.ManuallyConfiguredModeID = null;
        }

		/// <summary>
		/// Waits the given number of seconds of scaled game time with WaitForSeconds, then runs the
		/// action inside the coroutine.
		/// </summary>
		private IEnumerator CallAfterDelay(Action actionToExecute, float delay) 
		{
			yield return new WaitForSeconds(delay);
			actionToExecute();
		}

		private void SendDeviceTypeAndModeReadRequestToEV3()
		{
            // Either guard ends the chain quietly, and nothing restarts it until the next connect
            // event.
            if (!shouldContinue || AppManager.Instance.BluetoothManager.Brick.PBrick == null)
            {
                return;
            }

			// Requests are sent only on Android; on other platforms polling never begins.
			if (!PlatformHelper.isAndroidPlatform ()) {
				return;
			}

			try
			{
				int seqNr; 
                // The command returns its sequence number through seqNr, which is used only for
                // logging. The handler passed in receives the reply for this request.
                DirectCommands.InputDeviceTypeAndMode(out seqNr, new MessageReplyHandler(
				/* success */
				delegate(int replySeqNr, byte[] payload) {
					// Outside the programming canvas mode the reply is discarded, but the next
					// request is sent either way.
					if(AppManager.UIMainModus.Modus is Modi.ProgrammingCanvasModus) {
						ResponseHandler(replySeqNr, payload);
					}
					// keep sending request while app is active
                    SendDeviceTypeAndModeReadRequestToEV3();
				},
				/* error */
				delegate(int replySeqNr, byte[] payload) {
					if (logger.IsDebugEnabled && AppManager.Instance.FeatureManager.FeatureIsEnabled(FeatureManager.Feature.DEBUG_LOG_DEVICEPOLLER))
					{
						logger.Debug("==== Failed DeviceTypeAndModeCommand - seqNr: " + replySeqNr + " ====");
					}
					// keep sending request while app is active
                    SendDeviceTypeAndModeReadRequestToEV3();
				}));
				if (logger.IsDebugEnabled && AppManager.Instance.FeatureManager.FeatureIsEnabled(FeatureManager.Feature.DEBUG_LOG_DEVICEPOLLER))
				{
					logger.Debug("==== Sending DeviceTypeAndModeCommand - seqNr: " + seqNr);
				}
			}
			catch (Exception e) {
				// A failure while sending is logged and is not retried here.
				logger.Error ("InputDeviceTypeAndMode handler failed", e);
			}
		}
		
		/// <summary>
		/// Decodes one reply. The command holds variables at fixed payload addresses for each port:
		/// indices 0 to 3 are input ports 1 to 4, and indices 16 to 19 are output ports A to D, as
		/// the switch cases map them.
		/// </summary>
		public void ResponseHandler(int seqNr, byte[] generalPayload) {
			EV3Wrapper ev3 = AppManager.Instance.BluetoothManager.Brick;

			if (logger.IsDebugEnabled && AppManager.Instance.FeatureManager.FeatureIsEnabled(FeatureManager.Feature.DEBUG_LOG_DEVICEPOLLER))
			{
				logger.Debug("==== Completed DeviceTypeAndModeCommand - seqNr: " + seqNr + " ====");
			}
            // read variables for each port 
			for (int i = 0; i < 4; i++) 
			{
				Var8 type = DirectCommands.InputDeviceTypeAndModeCmd.PortVars [i].typeVar;
				Var8 mode = DirectCommands.InputDeviceTypeAndModeCmd.PortVars [i].modeVar;
				VarF value = DirectCommands.InputDeviceTypeAndModeCmd.PortVars [i].valueVar;

				// A port without a value variable reads as -1, which UpdatePort stores as an
				// ordinary value. Only a decoded NaN counts as no device.
				float readValue = value != null ? value.DecodeFrom(generalPayload) : -1f;
				byte readType = type.DecodeFrom(generalPayload);
				byte readMode = mode.DecodeFrom(generalPayload);
	            
                switch(i) 
				{
					case 0:
                        UpdatePort(ev3.Port1, readType, readMode, readValue);
						break;
					case 1:
                        UpdatePort(ev3.Port2, readType, readMode, readValue);
						break;
					case 2:
                        UpdatePort(ev3.Port3, readType, readMode, readValue);
						break;
					case 3:
                        UpdatePort(ev3.Port4, readType, readMode, readValue);
						break;
				}
			}

			for (int i = 16; i < 20; i++) 
			{
				Var8 type = DirectCommands.InputDeviceTypeAndModeCmd.PortVars [i].typeVar;
				Var8 mode = DirectCommands.InputDeviceTypeAndModeCmd.PortVars [i].modeVar;
				VarF value = DirectCommands.InputDeviceTypeAndModeCmd.PortVars [i].valueVar;
				
				float readValue = value != null ? value.DecodeFrom(generalPayload) : -1f;
				byte readType = type.DecodeFrom(generalPayload);
				byte readMode = mode.DecodeFrom(generalPayload);
	            
                switch(i) 
				{
                    case 16:
                        UpdatePort(ev3.PortA, readType, readMode, readValue);
                        break;
                    case 17:
                        UpdatePort(ev3.PortB, readType, readMode, readValue);
                        break;
					case 18:
                        UpdatePort(ev3.PortC, readType, readMode, readValue);
						break;
					case 19:
                        UpdatePort(ev3.PortD, readType, readMode, readValue);
						break;
				}
			}

            // The brick name is read from its offset in the payload up to its first NUL byte, as
            // the port bytes follow it. An offset past the payload length makes Substring throw.
            int address = DirectCommands.InputDeviceTypeAndModeCmd.BrickNameVar.address.GetAddress(); 
			string asString = Encoding.ASCII.GetString(generalPayload);
			string ev3Name = asString.Substring(address).Split('\0')[0];
			UpdateEV3Name(ev3Name);
		}

        /// <summary>
        /// Raises a port-device-changed event only when the type object differs by reference from
        /// the one captured before the update.
        /// </summary>
        private void NotifyIfUpdatedPortDevice(Port port, DeviceTypes.IDeviceType oldType) {
            if(port.DeviceType != oldType) {
                NotificationCenter.Instance.OnPBrickPortDeviceChanged(new NotificationCenter.PBrickPortDeviceEventArgs(port.Name));
            }
        }
        
        /// <summary>
        /// Does nothing when the port has no device type or the type lacks the mode. Otherwise both
        /// mode fields are set. UpdatePortDeviceTypeAndMode then keeps ModeID as long as the port's
        /// IsModeManuallyConfigured is true.
        /// </summary>
        public void ManualConfigurePortMode(Port port, byte deviceModeNumber) {
            if(port.DeviceType == null) {
                logger.Warn("Cannot set mode for null device type");
                return;
            }
            if(port.DeviceType.SupportsMode(deviceModeNumber)) {
                if (logger.IsDebugEnabled && AppManager.Instance.FeatureManager.FeatureIsEnabled(FeatureManager.Feature.DEBUG_LOG_DEVICEPOLLER))
                {
                    logger.Debug("Setting Mode=" + deviceModeNumber + " for port: " + port);
                }
                port.ManuallyConfiguredModeID = deviceModeNumber;
                port.ModeID = deviceModeNumber;
            }
        }

        /// <summary>
        /// If both arguments are null, the port is cleared. Otherwise the change applies only to an
        /// empty port or one already set by hand, which is then marked manual and given the value
        /// 0. A port holding a device reported by the brick is left as it is and only logged.
        /// </summary>
        public void ManualConfigurePort(Port port, byte? deviceTypeNumber, byte? deviceModeNumber) {
            DeviceTypes.IDeviceType oldType = port.DeviceType;

            if(!deviceTypeNumber.HasValue && !deviceModeNumber .HasValue) {
                Reset(port);
            } else if(port.IsDeviceManuallyAdded || port.DeviceType == null) {
                port.IsDeviceManuallyAdded = true;
                UpdatePortDeviceTypeAndMode(port, deviceTypeNumber, deviceModeNumber);
                port.Value = 0f; // Setting to "OK" as default if port reading is active
            }
            
            logger.Debug("Manually configured Port: " + port);
            NotifyIfUpdatedPortDevice(port, oldType);
        }

        /// <summary>
        /// A NaN reading on a port not added by hand clears it and notifies. Every other reading
        /// goes through UpdatePortDeviceTypeAndMode, whatever the manual flag, and then the value
        /// is stored.
        /// </summary>
        private void UpdatePort(Port port, byte? deviceTypeNumber, byte? deviceModeNumber, float? value) {
            DeviceTypes.IDeviceType oldType = port.DeviceType;
            
            // brick will set value to FLT_MAX, and we convert it to NAN
            if(!port.IsDeviceManuallyAdded && value.HasValue && float.IsNaN(value.Value)) {
                Reset(port);
                NotifyIfUpdatedPortDevice(port, oldType);
                return;
            }
            
            UpdatePortDeviceTypeAndMode(port, deviceTypeNumber, deviceModeNumber);
            port.Value = value;
        }

        /// <summary>
        /// A type number with no lookup result leaves the port unchanged, and a null type number
        /// clears only DeviceType. If the mode is null or the new type does not support it, the
        /// whole port is reset, type included; for example, a known type with an unsupported mode
        /// ends with no device. oldType is taken first, so a reset still triggers the notification.
        /// </summary>
        private void UpdatePortDeviceTypeAndMode(Port port, byte? deviceTypeNumber, byte? deviceModeNumber) {
            DeviceTypes.IDeviceType oldType = port.DeviceType;
            DeviceTypes.IDeviceType newType = null;

            if(deviceTypeNumber.HasValue) {
                newType = DeviceTypes.DeviceTypeModes.Instance.GetDeviceType(deviceTypeNumber.Value);
                if(newType != null) {
                    port.DeviceType = newType;
                    if(!port.IsModeManuallyConfigured) {
                        port.ModeID = deviceModeNumber;
                    }
                    
                    // HACK HACK - forcing modes for large sensor mode showing the correct mode
                    if(port.ModeID == null || !newType.SupportsMode(port.ModeID.Value)) {
                        Reset(port);
                    }
                    // ENDOF HACK - forcing invalid modes from brick back to existing modes
                }
            } else {
                port.DeviceType = null;
            }

            if (logger.IsDebugEnabled && AppManager.Instance.FeatureManager.FeatureIsEnabled(FeatureManager.Feature.DEBUG_LOG_DEVICEPOLLER))
            {
                logger.Debug("Port after updating: " + port);
            }
            
            NotifyIfUpdatedPortDevice(port, oldType);
        }

        /// <summary>
        /// Shows the decoded name while a brick is connected; otherwise it shows the localized
        /// no-brick title.
        /// </summary>
        private void UpdateEV3Name(string ev3Name) {
            EV3Wrapper ev3 = AppManager.Instance.BluetoothManager.Brick;
            ILocalizationHelper lh = BuildConfigurationManager.Instance.LocalizationHelper;
            ev3.BrickInformation.BrickName = ev3.PBrick != null ? ev3Name : lh.LocalizedString("TabletStrings.NoBrickPortViewerTitle");
        }
	}
}
