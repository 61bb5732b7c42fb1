/*
 * Lists nearby EV3 bricks found over Bluetooth. While enabled, it keeps scanning and polling
 * running through BluetoothManager and listens for NotificationCenter events, each of which
 * rebuilds the list in UpdateScrollRectUI. List items are kept in detectedDevices by brick
 * address, and when one begins pairing, ActivateDevicePairing stops pairing on the others.
 */
using System.Collections.Generic;
using BlockDefs;
using Bluetooth;

namespace UI
{
	public class HubDialogPanel : BaseDialog
	{
		private const int minItemsInContentList = 1;//We always want to display at least one EV3 element
		/// <summary>
		/// Makes StartBluetoothPolling and StopBluetoothPolling alternate. OnEnable and Start both
		/// call start on first activation, and OnDisable and OnDestroy both call stop, but only the
		/// first call of each does anything, so the handlers are not added twice.
		/// </summary>
		private bool startedAndInitialized = false;
		public UnityEngine.UI.ScrollRect ScrollRect;
		public UnityEngine.GameObject DetectedDevicePrefab;
		private Dictionary<string, DetectedDevice> detectedDevices = new Dictionary<string, DetectedDevice>();

		private void Start()
		{
			StartBluetoothPolling ();
			UpdateScrollRectUI();
		}

		private void OnEnable ()
		{
			StartBluetoothPolling ();
			UpdateScrollRectUI();
		}

		private void OnDestroy()
		{
			StopBluetoothPolling ();
		}

		private void OnDisable()
		{
			StopBluetoothPolling ();
		}

		public override void InitializeFromAwake ()
		{
		}

		public override void OnFullyOpened ()
		{
		}

		private void AvailableEV3sChangedDelegate (object sender, Messaging.NotificationCenter.AvailableEV3sChangedEventArgs e)
		{
			UpdateScrollRectUI();
		}

		private void ScanForEV3sCouldNotBeStartedDelegate (object sender, System.EventArgs e)
		{
			UpdateScrollRectUI();
		}

		public void ActivateDevicePairing (DetectedDevice device)
		{
			// Every listed device except the one passed in is told to stop pairing.
			foreach (KeyValuePair<string, DetectedDevice> pair in detectedDevices) {
				if (!pair.Value.Equals (device))
					pair.Value.StopPairing ();
			}
		}

		public void RefreshListedDevices ()
		{
			UpdateScrollRectUI();
		}

		private void UpdateScrollRectUI ()
		{
			HashSet<PBrick> allEV3s = Managers.AppManager.Instance.BluetoothManager.AvailableEV3s;
			// The manager's set is copied before iterating, so the loop works on a snapshot.
			HashSet<PBrick> availableEV3s = new HashSet<PBrick>();
			foreach (var ev3 in allEV3s) {
				availableEV3s.Add (ev3);
			}

			//Check if we need more elements
			foreach (PBrick availableEV3 in availableEV3s) {
				if (!detectedDevices.ContainsKey (availableEV3.Address)) {//A new EV3 appeared, we need to create a new list item

					//instantiate object
					UnityEngine.GameObject containerGO = UnityEngine.Object.Instantiate (DetectedDevicePrefab);
					DetectedDevice listItem = containerGO.GetComponent<DetectedDevice> ();
					listItem.transform.SetParent (ScrollRect.content.transform, false);
					listItem.PBrick = availableEV3;
					detectedDevices.Add (availableEV3.Address, listItem);
					listItem.onBeganPairing += ActivateDevicePairing;
				} else {
					// For an address that is already listed, any child item with that address gets
					// the latest PBrick object.
					foreach (var device in GetComponentsInChildren <DetectedDevice> ()) {
						if (device.PBrick != null) {
							if (device.PBrick.Address == availableEV3.Address)
								device.PBrick = availableEV3;
						}
					}
				}
			}

			// With no bricks found, the content keeps its previous height.
			if (availableEV3s.Count > 0) {

				// Resizing the scrollrect to fit the content
				var firstChild = ScrollRect.content.GetComponentInChildren <DetectedDevice> ();
				// The height is max(1, items) rows, each the row's min height plus 1 for the
				// divider; for example, 3 items of 60 give 183.
				float contentSize = UnityEngine.Mathf.Max (minItemsInContentList, detectedDevices.Count) * (firstChild.GetComponent <UnityEngine.UI.LayoutElement> ().minHeight + 1/*For the divider*/);
				ScrollRect.content.sizeDelta = new UnityEngine.Vector2 (ScrollRect.content.sizeDelta.x, contentSize);
			}
		}

		private void StartBluetoothPolling()
		{
			if (startedAndInitialized) {
				return;
			}
			startedAndInitialized = true;
			Managers.AppManager.Instance.BluetoothManager.BluetoothManagerWrapper.StartScanningForEV3s ();

			Managers.AppManager.Instance.BluetoothManager.StartPollingForEV3s ();
			Messaging.NotificationCenter.Instance.AvailableEV3sChanged += AvailableEV3sChangedDelegate;
			Messaging.NotificationCenter.Instance.ScanForEV3sCouldNotBeStarted += ScanForEV3sCouldNotBeStartedDelegate;
		}

		private void StopBluetoothPolling()
		{
			if (!startedAndInitialized) {
				return;
			}
			startedAndInitialized = false;
			Managers.AppManager.Instance.BluetoothManager.BluetoothManagerWrapper.StopScanningForEV3s ();

			Managers.AppManager.Instance.BluetoothManager.StopPollingForEV3s ();
			Messaging.NotificationCenter.Instance.AvailableEV3sChanged -= AvailableEV3sChangedDelegate;
			Messaging.NotificationCenter.Instance.ScanForEV3sCouldNotBeStarted -= ScanForEV3sCouldNotBeStartedDelegate;
		}
	}
}
