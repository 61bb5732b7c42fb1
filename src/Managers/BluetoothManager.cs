/*
 * Connects the Unity scene to a platform Bluetooth layer and keeps track of available and
 * connected PBricks. Start picks the wrapper: on Android it reads the reply-type codes from a Java
 * class and uses the Android wrapper; anywhere else it uses the editor wrapper. While polling is
 * on, a coroutine restarts the scan every second. The lowercase handlers take a string or JSON
 * argument, the single-string shape Unity's by-name message calls deliver. They rebuild the
 * available set, set or clear the current PBrick on EV3Wrapper, record per-address timestamps, and
 * forward events to NotificationCenter. Those timestamps decide whether a completed pairing leads
 * to a connect and how a pairing or connect failure is reported.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using LEGO.WelraLor.Logger;

using Messaging;
using UnityEngine;
using Bluetooth;
using Bluetooth.EV3;
using Bluetooth.Android;
using LitJson;

namespace Managers
{
	public class BluetoothManager : Manager
	{
		/// <summary>
		/// Start renames the scene object to this value.
		/// </summary>
		public static readonly string BT_MANAGER_PREFAB_NAME = "BluetoothManagerPrefab";
		private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Assigned only in Start and null until then. ConnectPBrick, the quit handler and the
		/// incoming handlers dereference it, so they rely on Start having run.
		/// </summary>
		private Bluetooth.IBluetoothManagerWrapper bluetoothManager;

		/// <summary>
		/// These four stay 0 unless Start runs on Android. In that case messageReceived compares
		/// every reply type against 0.
		/// </summary>
		private byte DIRECT_REPLY;
		private byte DIRECT_REPLY_ERROR;
		private byte SYSTEM_REPLY;
		private byte SYSTEM_REPLY_ERROR;
		
		public EV3Wrapper Brick 
		{
			// Reads the shared singleton on each access instead of keeping its own reference.
			get { return EV3Wrapper.Instance; }
		}
		
		#region Common / Editor and Android Code
		private void Start()
		{
			// Overwrites whatever name Unity gave this instance with the constant.
			gameObject.name = BT_MANAGER_PREFAB_NAME;
			
			if (PlatformHelper.isAndroidPlatform())
			{
				AndroidJavaClass ev3CommMessageClass = new AndroidJavaClass("com.lego.lms.ev3.comm.EV3CommMessage");
				DIRECT_REPLY = ev3CommMessageClass.GetStatic<byte>("DIRECT_REPLY");
				DIRECT_REPLY_ERROR = ev3CommMessageClass.GetStatic<byte>("DIRECT_REPLY_ERROR");
				SYSTEM_REPLY = ev3CommMessageClass.GetStatic<byte>("SYSTEM_REPLY");
				SYSTEM_REPLY_ERROR = ev3CommMessageClass.GetStatic<byte>("SYSTEM_REPLY_ERROR");
				bluetoothManager = new AndroidBluetoothManagerWrapper();
			}
			else
			{
				bluetoothManager = new EditorBluetoothWrapper(this);
			}

			// Set last. Unity calls OnEnable before Start on first activation, so this flag stops
			// that first OnEnable from polling with a null wrapper. It also makes ConnectedEV3s
			// return an empty list until Start has run.
			startedAndInitialized = true;
		}
		
		// When starting (showing the interface) this polling is initiated if not already executing
		public void StartPollingForEV3s()
		{
			// The guard makes repeated calls no-ops, so at most one scan coroutine is started per
			// polling period.
			if (!polling) {
				polling = true;
				coroutine = StartCoroutine(UpdateAvailableEV3s());
			}
		}

		public bool IsPollingForEV3s {
			get { return polling; }
		}
		
		public void StopPollingForEV3s()
		{
			if (polling) {
				if (this.coroutine != null) {
					StopCoroutine(this.coroutine);
					// The coroutine's finally block also removes this handler. Removing a handler
					// that is not subscribed is a no-op for a C# event, so the double removal does
					// nothing extra.
					NotificationCenter.Instance.ScanForEV3sCouldNotBeStarted -= ShowResetDialog;
					this.coroutine = null;
				}
				// Cleared even when no coroutine was stored, so a later StartPollingForEV3s can
				// start a new one.
				polling = false;
			} // no else as polling is already modified in all cases
		}
		
		private bool startedAndInitialized = false;
		private bool polling = false;
		private Coroutine coroutine;
		/// <summary>
		/// Cleared and refilled as a whole by onListOfAvailableEV3sChanged. ConnectPBrick and the
		/// connect and pairing handlers look bricks up here.
		/// </summary>
		private readonly HashSet<PBrick> availableEV3s = new HashSet<PBrick>();
		/// <summary>
		/// Maps an address to when a wrong Bluetooth mode was last reported for it. Entries are
		/// only ever overwritten, never dropped.
		/// </summary>
		private Dictionary<string, DateTime> wrongModeList = new Dictionary<string, DateTime>();
		/// <summary>
		/// Maps an address to when pairing completed with pairingStarted false.
		/// onPBrickConnectFailure reads it to spot a refusal within 2000 ms.
		/// </summary>
		private Dictionary<string, DateTime> pairedCompletedWithoutStartedList = new Dictionary<string, DateTime>();

		/// <summary>
		/// Each pass stops and restarts the scan, then waits one second. The loop ends at the first
		/// check after polling turns false, and the finally block drops the reset-dialog
		/// subscription.
		/// </summary>
		IEnumerator UpdateAvailableEV3s()
		{
			// this shouldnt be done here, Managers shouldnt know about GUI
			NotificationCenter.Instance.ScanForEV3sCouldNotBeStarted += ShowResetDialog;
			try
			{
				do
				{
					// Stopping first makes each one-second cycle begin a fresh scan instead of
					// stacking scans.
					bluetoothManager.StopScanningForEV3s();
					bluetoothManager.StartScanningForEV3s();
					yield return new WaitForSeconds(1.0f);
				} while (polling);
			}
			finally
			{
				NotificationCenter.Instance.ScanForEV3sCouldNotBeStarted -= ShowResetDialog;
			}
		}

		/// <summary>
		/// Runs while polling when NotificationCenter reports that a scan could not start. It
		/// offers an in-app Bluetooth reset, which either waits for Bluetooth to come back on or
		/// shows an error dialog.
		/// </summary>
		void ShowResetDialog(object sender, EventArgs args)
		{
			UI.DialogController dialogController = AppManager.Instance.GUIManager.DialogController;

			Action okCallback = delegate()
			{
				logger.Debug("User accepted to reset Bluetooth in-app");
				// Goes through AppManager's BluetoothManager rather than this instance's field to
				// reach the wrapper.
				bool initiatedReset = AppManager.Instance.BluetoothManager.BluetoothManagerWrapper.ResetBluetooth();
				if (initiatedReset)
				{
					// Wait for BT to actually be enabled
					StartCoroutine(WaitForBTEnabled());
				}
				else
				{
					AppManager.Instance.GUIManager.DialogController.DisplayErrorDialog(
						"Android.UnableToResetBluetoothTitle",
						"Android.UnableToResetBluetooth", "GeneralEditor.OkButton", null);
				}
			};
			Action cancelCallback = delegate {
				logger.Debug("User did NOT accept to reset bluetooth in app");
			};

			dialogController.DisplayResetBluetoothDialog(okCallback, cancelCallback);
		}

		/// <summary>
		/// This coroutine waits and checks to see if BT is enabled until a timeout
		/// 1) we wait and check to see if bluetooth is enabled - if not we wait more, and check again
		/// 2) we time out after the given time - possibly because something failed
		/// </summary>
		/// <param name="timeoutMs">Timeout ms, defaults to 10000 if not specified.</param>
		IEnumerator WaitForBTEnabled(int timeoutMs = 10000)
		{
			int timeout = timeoutMs;
			// A tick is 100 ns, so dividing by 10000 gives milliseconds. With the default 10000 ms
			// and a re-check every 0.1 s, that is roughly 100 checks before giving up.
			long msStart = DateTime.Now.Ticks / 10000;
			long elapsed = 0;
			while (! AppManager.Instance.BluetoothManager.BluetoothManagerWrapper.IsBluetoothEnabled && (elapsed < timeout))
			{
				elapsed = DateTime.Now.Ticks / 10000 - msStart;
				yield return new WaitForSeconds(0.1f);
			}
			// A timeout only logs an error. The coroutine ends quietly either way and raises no
			// event.
			if (elapsed > timeout)
			{
				logger.Error("Timed out while waiting for Bluetooth to enable");
			}
		}

		void OnDestroy()
		{
			StopPollingForEV3s();
			// Scanning is stopped on the wrapper directly as well, since stopping polling only
			// ends the coroutine that restarts scans.
			BluetoothManagerWrapper.StopScanningForEV3s();
		}

		/// <summary>
		/// Pairs with OnEnable: disabling stops polling, and re-enabling after Start resumes it.
		/// </summary>
		void OnDisable()
		{
			// note that OnDestroy doesnt execute at all if the game is closed by closing it in the
			// recent apps list - OnDisable is called
			StopPollingForEV3s();
		}

		void OnApplicationPause(bool paused)
		{
			try
			{
				logger.Debug("OnApplicationPause(" + paused + ") - dismissing assisting steps if they are shown");
				// Reads the device manufacturer through Java interop. Any exception from these
				// calls is logged instead of propagated.
				AndroidJavaClass buildClass = new AndroidJavaClass("android.os.Build");
				string manufacturer = buildClass.GetStatic<string>("MANUFACTURER").ToLower();
				if(! "amazon".Equals(manufacturer))
				{
				}
			}
			catch (Exception e)
			{
				logger.Error("onApplicationPaused failed", e);
			}
		}

		void OnApplicationQuit()
		{
			try
			{
				logger.Debug("OnApplicationQuit() - dismissing assisting steps if shown");
				// Assisting steps are dismissed only when the wrapper reports them shown. Every
				// pairing and connect handler below uses the same check.
				if(bluetoothManager.IsAssistingStepsShown())
				{
					bluetoothManager.DismissAssistingSteps();
				}
			}
			catch (Exception e)
			{
				logger.Error("OnApplicationQuit failed", e);
			}
		}
		
		#endregion
		
		void OnEnable()
		{
			// Skipped until Start has chosen a wrapper, because StartPollingForEV3s would
			// otherwise run the scan loop on a null field.
			if(startedAndInitialized) {
				StartPollingForEV3s();
			}
		}

		public Bluetooth.IBluetoothManagerWrapper BluetoothManagerWrapper {
			get { return bluetoothManager;}
		}

		/** 
		 * This is where notification center events are subscribed to 
		 */
		public override void Initialize()
		{
			NotificationCenter.Instance.PBrickConnected += 
				delegate(object sender, NotificationCenter.PBrickConnectedEventArgs e) {
					logger.Debug("NotificationCenter OnPBrickConnected: " + e.PBrick);
				};
			
			NotificationCenter.Instance.PBrickDisconnected += 
				delegate(object sender, NotificationCenter.PBrickEventArgs e) {
					logger.Debug("NotificationCenter OnPBrickDisconnected '" + e + "'");
				};
			
			NotificationCenter.Instance.PBrickConnectFailure += 
				delegate(object sender, NotificationCenter.PBrickConnectFailureEventArgs e) {
					logger.Debug("NotificationCenter OnPBrickConnectFailure '" + e.PBrickAddress + "', code: " + e.Code );
				};
				
			NotificationCenter.Instance.ScanForEV3sCouldNotBeStarted += 
				delegate(object sender, EventArgs e) {
					logger.Debug("NotificationCenter OnScanForEV3sCouldNotBeStarted");
				};
		}

		public void ConnectPBrick(string pBrickString) {
			// Matches on the brick's toString text, the same text logged for each available brick.
			// An unknown string only logs a warning and leaves scanning running.
			PBrick pBrickToConnect = AvailableEV3s.ToList().Find(x => x.toString.Equals(pBrickString));
			if(pBrickToConnect == null)
			{
				logger.Warn("The selected brick: " +  pBrickString + " is not currently available");
				return;
			}
			
			// Scanning and polling stop before pairing. Otherwise the poll loop would restart the
			// scan within a second.
			bluetoothManager.StopScanningForEV3s();
			StopPollingForEV3s();

			bluetoothManager.PairPBrick(pBrickToConnect);
		}
		
		public HashSet<PBrick> AvailableEV3s
		{
			get { return availableEV3s; }
		}

		public LinkedList<PBrick> ConnectedEV3s
		{
			// Returns a new empty list before Start instead of touching the null wrapper.
			get { return startedAndInitialized ? BluetoothManagerWrapper.Connections : new LinkedList<PBrick>(); }
		}

		#region incoming messages from Android layer
		void messageReceived(string message) {
			// Turns the hex string into bytes with the Java utility class, wraps them in a Java
			// message object, then dispatches on its type code.
			byte[] messageAsBytes = new AndroidJavaClass("com.lego.lms.ev3.comm.EV3CommUtils")
									.CallStatic<byte[]>("hexStringToBytes", message);
			AndroidJavaObject ev3CommMessage = new AndroidJavaObject("com.lego.lms.ev3.comm.EV3CommMessage", messageAsBytes);
			int seqNumber = ev3CommMessage.Call<int>("getSeqNr");
			byte type = ev3CommMessage.Call<byte>("getType");
			// Normal and error replies both go out with their sequence number and payload, so
			// listeners can match them to the request. Any other type is only logged.
			if(type == DIRECT_REPLY || type == SYSTEM_REPLY) {
				NotificationCenter.Instance.OnMessageReplyReceived(
					new NotificationCenter.MessageReceivedEventArgs(seqNumber, ev3CommMessage.Call<byte[]>("getGeneralPayload")));
			} else if(type == DIRECT_REPLY_ERROR || type == SYSTEM_REPLY_ERROR) {
				logger.Info("==== INFO - seqNr: " + seqNumber + " ==== EV3 error reply received: [ " + ev3CommMessage.Call<string>("toString") + " ]");
				NotificationCenter.Instance.OnMessageErrorReplyReceived(
					new NotificationCenter.MessageReceivedEventArgs(seqNumber, ev3CommMessage.Call<byte[]>("getGeneralPayload")));;
			} else {
				logger.Warn("==== ERROR - seqNr: " + seqNumber + " ==== EV3 unknown reply received: [ " + ev3CommMessage.Call<string>("toString") + " ] ---- MessageReceived will NOT be fired"); 
			}
		}
		#endregion

		#region Incoming messages from Android layer
		void onConnectionError(string jsonMessage) 
		{
			// The JSON object becomes a dictionary. A missing key leaves its value null, and a
			// non-string value also becomes null through `as string`.
			Dictionary<string,object> messagedEventArgs =
				JsonMapper.ToObject<Dictionary<string,object>>(jsonMessage);

			object description;
			object ev3Address;
			object errorName;

			messagedEventArgs.TryGetValue("errorName", out errorName);
			messagedEventArgs.TryGetValue("description", out description);
			messagedEventArgs.TryGetValue("ev3Address", out ev3Address);

			string errorNameStr = errorName as string;
			string descriptionStr = description as string;
			string ev3AddressStr = ev3Address as string;

			PBrick currentBrick = BluetoothManagerWrapper.EV3CommServer.PBrick;
			if(currentBrick != null) 
			{
				// The comparison ignores case, so addresses that differ only in letter case still
				// count as the active brick.
				if (currentBrick.Address.Equals(ev3AddressStr, StringComparison.OrdinalIgnoreCase))
				{
					logger.Info("Connection error for active brick: '" + descriptionStr + " :: " + 
						errorNameStr + "' - disconnecting from brick '" + currentBrick.Name + 
						" (" + currentBrick.Address + ")'");

					// Only the IOS_MODE error name shows the wrong-mode dialog. The active brick
					// is disconnected for every error name.
					if (errorNameStr.Equals("IOS_MODE"))
					{
						AppManager.Instance.GUIManager.DialogController.DisplayErrorDialog(
						  "Android.BluetoothWrongModeTitle", 
						  "Android.BluetoothWrongMode", "GeneralEditor.OkButton", null);
					}
					
					BluetoothManagerWrapper.DisconnectEV3();
				}
				else
				{
					logger.Debug("Connection error for inactive brick: '" + descriptionStr + " :: " + 
						errorNameStr + "' - Brick: '" + currentBrick.Name + 
						" (" + currentBrick.Address + ")'");
				}
			} 
			else
			{
				logger.Debug("Connection error: '" + descriptionStr + " :: " + errorNameStr + "' - no current brick");
				// With no current brick, the server is asked to disconnect the reported address
				// itself.
				BluetoothManagerWrapper.EV3CommServer.Disconnect(ev3AddressStr);
			}
		}

		void onSendError(string jsonMessage) 
		{
			Dictionary<string,object> messagedEventArgs =
				JsonMapper.ToObject<Dictionary<string,object>>(jsonMessage);
			
			object errorName;
			object description;
			object ev3Address;

			messagedEventArgs.TryGetValue("errorName", out errorName);
			messagedEventArgs.TryGetValue("description", out description);
			messagedEventArgs.TryGetValue("ev3Address", out ev3Address);

			string ev3AddressStr = ev3Address as string;
			
			// Logs only when the address is present and not just whitespace; otherwise the report
			// is dropped silently.
			if(ev3AddressStr != null && !String.Empty.Equals(ev3AddressStr.Trim())) {
				string errorNameStr = errorName as string;			
				string descriptionStr = description as string;
				
				logger.Error("Failed sending message to brick. Error cause: '" + errorNameStr + 
					"', Description: '" + descriptionStr + 
					"' --- Brick address: '" + ev3AddressStr +  ")'");
			}
		}

		void onPBrickConnected(string ev3Addr) {
			logger.Debug("onPBrickConnected(" + ev3Addr + ") - calling startEV3Server");

			bluetoothManager.StopScanningForEV3s();

			StopPollingForEV3s();

			// Take the PBrick from the available EV3s or create an AndroidPBrick instance
			PBrick pBrick = availableEV3s.ToList().Find(
				delegate(PBrick pBrick2) { return pBrick2.Address.Equals(ev3Addr); });
			if(pBrick == null)
			{
				pBrick = new AndroidPBrick(ev3Addr);
			}
			EV3Wrapper.Instance.PBrick = pBrick;

			if(bluetoothManager.IsAssistingStepsShown())
			{
				bluetoothManager.DismissAssistingSteps();
			}
			
			// The server is started only after EV3Wrapper has its PBrick. The connected event then
			// carries that server to listeners.
			bluetoothManager.EV3CommServer.StartEV3Server();
			NotificationCenter.Instance.OnPBrickConnected(new NotificationCenter.PBrickConnectedEventArgs(bluetoothManager.EV3CommServer));
		}
		
		void onPBrickDisconnected(string ev3Addr) {
			logger.Debug("onPBrickDisconnected(" + ev3Addr + ")");
			// The event goes out before the PBrick is cleared, so listeners still receive the
			// brick. It is cleared only when the disconnected address is the current one.
			NotificationCenter.Instance.OnPBrickDisconnected(new NotificationCenter.PBrickEventArgs(ev3Addr, EV3Wrapper.Instance.PBrick));
		
			if(EV3Wrapper.Instance.Address != null && EV3Wrapper.Instance.Address.Equals(ev3Addr))
			{
				EV3Wrapper.Instance.PBrick = null;
			}
		}

		void onPBrickConnectCancelled(string ev3Addr) {
			logger.Debug("onPBrickConnectCancelled(" + ev3Addr + ")");

			if(bluetoothManager.IsAssistingStepsShown())
			{
				bluetoothManager.DismissAssistingSteps();
			}
			NotificationCenter.Instance.OnPBrickConnectCancelled(new NotificationCenter.PBrickEventArgs(ev3Addr, EV3Wrapper.Instance.PBrick));
		}
		
		/// <summary>
		/// Reports a connect failure either as a possible wrong Bluetooth mode or as a plain
		/// failure with its code, depending on how recently pairing completed without starting.
		/// </summary>
		void onPBrickConnectFailure(string jsonMessage) {
			Dictionary<string,object> messagedEventArgs =
				JsonMapper.ToObject<Dictionary<string,object>>(jsonMessage);

			object code;
			object ev3Address;

			messagedEventArgs.TryGetValue("code", out code);
			messagedEventArgs.TryGetValue("ev3Address", out ev3Address);

			string codeStr = code as string;
			string ev3AddressStr = ev3Address as string;

			logger.Debug("onPBrickConnectFailure(" + ev3AddressStr + ", " + codeStr + ")");
			
			if(bluetoothManager.IsAssistingStepsShown())
			{
				bluetoothManager.DismissAssistingSteps();
			}

			DateTime lastTime;
			pairedCompletedWithoutStartedList.TryGetValue(ev3AddressStr, out lastTime);
			// An address with no entry leaves lastTime at DateTime.MinValue, so the difference is
			// huge and the plain failure event fires. For example, a start-less completion at t
			// followed by a failure at t+1500 ms gives the wrong-mode notice, while a failure at
			// t+2500 ms gives the plain failure event.
			if ((DateTime.Now - lastTime).TotalMilliseconds < 2000)
			{
				logger.Warn("Connect failed immediately after starting - this indicates that the EV3 is refusing connect ...MFI?");
				NotificationCenter.Instance.OnPBrickPairingPossiblyWrongBluetoothMode(EventArgs.Empty);
			}
			else
			{
				NotificationCenter.Instance.OnPBrickConnectFailure(
					new NotificationCenter.PBrickConnectFailureEventArgs(ev3AddressStr, codeStr));
			}
		}

		void onListOfAvailableEV3sChanged() {
			logger.Debug("listOfAvailableEV3sChanged()");
			// The set is cleared and refilled from the wrapper's list. Listeners get a list copy,
			// not the set itself.
			List<PBrick> currentlyAvailableEV3s = bluetoothManager.CurrentlyAvailableEV3sAsPBrickList;
			logger.Debug("Clearing Bricks");
			availableEV3s.Clear();
			foreach(PBrick pBrick in currentlyAvailableEV3s) 
			{
				logger.Debug("Available Brick: " + pBrick.toString);
				availableEV3s.Add(pBrick);
			}
			NotificationCenter.Instance.OnAvailableEV3sChanged(
				new NotificationCenter.AvailableEV3sChangedEventArgs(availableEV3s.ToList()));
		}

		void onScanCouldNotBeStarted() {
			logger.Debug("onScanCouldNotBeStarted()");
			NotificationCenter.Instance.OnScanForEV3sCouldNotBeStarted(EventArgs.Empty);
		}

		/*
		 * Called by Java when pairing is started towards a specific EV3 (identified by
		 * the EV3's native address).
		 * 
		 * @param pBrickAddresss
		 *       The BT mac address	
		 */
		void onPairingStarted(string pBrickAddress) {
			logger.Debug("onPairingStarted(), arg: " + pBrickAddress);
			NotificationCenter.Instance.OnPBrickPairingStarted(EventArgs.Empty);
		}

		/*
		 * Called by Java when pairing has been completed.
		 */
		void onPairingCompleted(string jsonMessage) {
			// All four flags must arrive as string values that bool.Parse accepts, such as "true"
			// or "false"; a missing key reaches bool.Parse as null.
			Dictionary<string, object> messagedEventArgs = JsonMapper.ToObject<Dictionary<string,object>>(jsonMessage);
			
			object wrongMode;
			object ev3Address;
			object pairingFailed;
			object pairingStarted;
			object pairingCancelled;
			
			messagedEventArgs.TryGetValue("wrongMode", out wrongMode);
			messagedEventArgs.TryGetValue("ev3Address", out ev3Address);
			messagedEventArgs.TryGetValue("pairingFailed", out pairingFailed);
			messagedEventArgs.TryGetValue("pairingStarted", out pairingStarted);
			messagedEventArgs.TryGetValue("pairingCancelled", out pairingCancelled);
			
			bool wrongModeBool = bool.Parse(wrongMode as string);
			string ev3AddressStr = ev3Address as string;
			bool startedBool = bool.Parse(pairingStarted as string);
			bool failedBool = bool.Parse(pairingFailed as string);
			bool cancelledBool = bool.Parse(pairingCancelled as string);
			
			logger.Debug("onPairingCompleted(), arg: " + ev3AddressStr);
			if(bluetoothManager.IsAssistingStepsShown())
			{
				bluetoothManager.DismissAssistingSteps();
			}
			NotificationCenter.Instance.OnPBrickPairingCompleted(EventArgs.Empty);
			
			// Take the PBrick from the available EV3s or create an AndroidPBrick instance
			PBrick pBrick = availableEV3s.ToList().Find(
				delegate(PBrick pBrick2) { return pBrick2.Address.Equals(ev3AddressStr); });
			if(pBrick == null)
			{
				pBrick = new AndroidPBrick(ev3AddressStr);
			}
			
			DateTime lastTime;
			wrongModeList.TryGetValue(ev3AddressStr, out lastTime);

			if(!startedBool)
			{
				// Remove before Add because Dictionary.Add throws on a duplicate key; together
				// they overwrite the timestamp.
				pairedCompletedWithoutStartedList.Remove(ev3AddressStr);
				pairedCompletedWithoutStartedList.Add(ev3AddressStr, DateTime.Now);
			}
			
			logger.Debug("Connecting to EV3: " + pBrick + 
			             " - [pairingStarted: " + startedBool + 
			             ", pairingFailed: " + failedBool + " pairingCancelled: " + cancelledBool + 
			             ", wrongMode: " + wrongModeBool + 
			             ", wrongModeTime: " + lastTime + "]");
			
			// Only connect if we are not just acting after a onPairingWrongBluetoothMode event that came shortly before
			if(((DateTime.Now - lastTime).TotalMilliseconds > 3000) ) {
				bluetoothManager.ConnectEV3(pBrick);
			} else {
				logger.Warn("Skipping Connect to '" +  ev3AddressStr + 
				            "' as there has been a wrongMode flagged for this mac address during pairing");
			}
		}
		
		/*
		 * Called by Java when wrong bluetooth mode detected during pairing.
		 */
		void onPairingWrongBluetoothMode(string pBrickAddress) {
			// Overwrites any earlier timestamp. onPairingCompleted and onPairingFailed read it
			// within a 3000 ms window.
			wrongModeList.Remove(pBrickAddress);
			wrongModeList.Add(pBrickAddress, DateTime.Now);
			logger.Debug("onPairingWrongBluetoothMode(), arg: " + pBrickAddress );
			if(bluetoothManager.IsAssistingStepsShown())
			{
				bluetoothManager.DismissAssistingSteps();
			}
			NotificationCenter.Instance.OnPBrickPairingWrongBluetoothMode(EventArgs.Empty);
		}

		/*
		 * Called by Java if pairing fails.
		 */
		void onPairingFailed(string pBrickAddres) {
			logger.Debug("onPairingFailed(), arg: " + pBrickAddres );
			if(bluetoothManager.IsAssistingStepsShown())
			{
				bluetoothManager.DismissAssistingSteps();
			}
			
			DateTime lastTime;
			wrongModeList.TryGetValue(pBrickAddres, out lastTime);
			
			// The pairing-failed event is raised only within 3000 ms of a wrong-mode report for
			// the same address. Any other failure just dismisses the assisting steps and logs.
			if ((DateTime.Now - lastTime).TotalMilliseconds < 3000)
			{
				NotificationCenter.Instance.OnPBrickPairingFailed(EventArgs.Empty);
			}
		}

		/*
		 * Called by Java if assisting steps should be shown during pairing.
		 */
		void onPairingShowAssistingSteps(string pBrickAddress){
			// Only logs; nothing is shown from this side.
			logger.Debug("onPairingShowAssistingSteps("+pBrickAddress+")");
		}
		
		/*
		 * Called by Java assisting steps dialog should be hidden.
		 */
		void onDismissAssistingSteps() {
			logger.Debug("onDismissAssistingSteps()");
		}

		/*
		 * Called by Java if bluetooth is on or off.
		 */
		void onBluetoothOn() {
			// These Bluetooth state handlers forward straight to NotificationCenter with empty
			// arguments.
			NotificationCenter.Instance.OnBluetoothOn(EventArgs.Empty);
		}
		void onBluetoothOff() {
			NotificationCenter.Instance.OnBluetoothOff(EventArgs.Empty);
		}

		void onBluetoothTurningOn()
		{
			NotificationCenter.Instance.OnBluetoothTurningOn (EventArgs.Empty);
		}

		void onBluetoothTurningOff()
		{
			NotificationCenter.Instance.OnBluetoothTurningOff (EventArgs.Empty);
		}

		void onDownloadCanceled(){
			logger.Info("#### Download canceled #####");
			NotificationCenter.Instance.OnDownloadCanceled(EventArgs.Empty);
		}
		void onDownloadFailed(){
			logger.Info("#### Download failed #####");
			// Always sends the fixed text "null" and an empty byte array, since the callback
			// carries no details.
			NotificationCenter.Instance.OnDownloadFailed(new NotificationCenter.DownloadFailedArgs("null", new byte[]{}));
		}

		#endregion
	}
}
