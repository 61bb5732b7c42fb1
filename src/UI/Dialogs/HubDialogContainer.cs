/*
 * Runs a Bluetooth connection dialog. On Awake it places its body panel under itself, colours the
 * cancel text, refreshes the header and cancel texts on every locale change, and shows the search
 * indicator if scanning should continue. Between Start and OnDestroy it listens to
 * NotificationCenter events. A change in the robot list or Bluetooth turning on shows the
 * indicator, and turning on also starts scanning; Bluetooth turning off stops scanning and hides
 * it. Each pairing or connection failure hides the indicator and opens an error dialog through the
 * DialogController. Cancelling, or the app pausing, hides the indicator, closes the parent
 * DialogPanel and closes any open ConnectHelpAdorner.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using BlockDefs;
using Messaging;
using TMPro;
using Managers;

namespace UI.Dialogs
{
	public class HubDialogContainer : MonoBehaviour
	{
		public GameObject HubDialogPanelPrefab;
		public TextMeshProUGUI CancelButtonText;		
		public Image SearchIndicator;
		public TextMeshProUGUI HeaderText;
		public GameObject programErrorDialogPanelPrefab;
		public GameObject dialogPanelProgressPrefab;

		private void Awake()
		{
			// Instantiate body for dialog
			GameObject hubDialogPanel = Instantiate(HubDialogPanelPrefab) as GameObject;
			hubDialogPanel.transform.SetParent(transform, false);

			CancelButtonText.color = Consts.BlueTextColor;

			// When a new locale is registered thru the buildconfigurationmanager this
			// gets fired; the texts may already be destroyed, hence the null checks.
			BuildConfigurationManager.Instance.OnLocaleChanged += (localization) =>
            {
				if (HeaderText != null){
					HeaderText.text = localization.LocalizedString("Android.ConnectDialogHeader");
				}
				if (CancelButtonText != null){
					CancelButtonText.text = localization.LocalizedString("GeneralEditor.CancelButton");
				}
            };

			ToggleRotation (AppManager.Instance.BluetoothManager.BluetoothManagerWrapper.ShouldContinueScanning);
		}

		private void Start()
		{
			// Subscribing here and unsubscribing in OnDestroy must stay matched one for one, since
			// a handler left on the NotificationCenter singleton would still be called after this
			// object is destroyed.
			RegisterNotifications();
		}

		private void OnDestroy()
		{
			UnregisterNotifications();
		}

		private void RegisterNotifications() {
			NotificationCenter.Instance.AvailableEV3sChanged += AvailableEV3sChanged;
			NotificationCenter.Instance.BluetoothOn += BluetoothOn;
			// BluetoothTurningOff and BluetoothOff share one handler, so scanning stops and the
			// indicator hides as soon as Bluetooth starts turning off, and the same steps repeat
			// once it is fully off.
			NotificationCenter.Instance.BluetoothTurningOff += BluetoothOff;
			NotificationCenter.Instance.BluetoothOff += BluetoothOff;
			NotificationCenter.Instance.PBrickConnectFailure += ShowErrorDialogConnectFailure;
			NotificationCenter.Instance.PBrickPairingFailed += ShowErrorDialogPairingFailure;
			NotificationCenter.Instance.PBrickPairingWrongBluetoothMode += ShowErrorDialogWrongBluetoothMode;
			NotificationCenter.Instance.PBrickPairingPossiblyWrongBluetoothMode += ShowErrorDialogPossiblyWrongBluetoothMode;
		}

		private void UnregisterNotifications() {
			NotificationCenter.Instance.AvailableEV3sChanged -= AvailableEV3sChanged;
			NotificationCenter.Instance.BluetoothOn -= BluetoothOn;
			NotificationCenter.Instance.BluetoothTurningOff -= BluetoothOff;
			NotificationCenter.Instance.BluetoothOff -= BluetoothOff;
			NotificationCenter.Instance.PBrickConnectFailure -= ShowErrorDialogConnectFailure;
			NotificationCenter.Instance.PBrickPairingFailed -= ShowErrorDialogPairingFailure;
			NotificationCenter.Instance.PBrickPairingWrongBluetoothMode -= ShowErrorDialogWrongBluetoothMode;
			NotificationCenter.Instance.PBrickPairingPossiblyWrongBluetoothMode -= ShowErrorDialogPossiblyWrongBluetoothMode;
		}
		
		private void AvailableEV3sChanged(object sender, NotificationCenter.AvailableEV3sChangedEventArgs e)
		{
			ToggleRotation (true);
		}

		private void ShowErrorDialogConnectFailure(object sender, System.EventArgs e) {
			ShowErrorDialog("MessagesWarningsErrors.BluetoothOperationFailed", "MessagesWarningsErrors.ConnectionToDeviceLost");
		}

		private void ShowErrorDialogPairingFailure (object sender, System.EventArgs e) {
			ShowErrorDialog ("MessagesWarningsErrors.BluetoothOperationFailed", "MessagesWarningsErrors.DeviceManagerBrickConnFailedError");
		}

		private void ShowErrorDialogWrongBluetoothMode (object sender, System.EventArgs e) {
			ShowErrorDialog ("Android.BluetoothWrongModeTitle", "Android.BluetoothWrongMode");
		}

		private void ShowErrorDialogPossiblyWrongBluetoothMode (object sender, System.EventArgs e) {
			ShowErrorDialog ("Android.BluetoothPossiblyWrongModeTitle", "Android.BluetoothPossiblyWrongMode");
		}

		private void BluetoothOn (object sender, System.EventArgs e) {
			ToggleRotation (true);
			StartCoroutine(Delay(0.5f));
			AppManager.Instance.BluetoothManager.BluetoothManagerWrapper.StartScanningForEV3s();
		}

		private void BluetoothOff (object sender, System.EventArgs e) {
			AppManager.Instance.BluetoothManager.BluetoothManagerWrapper.StopScanningForEV3s();
			ToggleRotation (false);
		}

		/// <summary>
		/// The search indicator is hidden before the error is shown. No close callback is passed,
		/// so closing the error dialog only dismisses it.
		/// </summary>
		private void ShowErrorDialog(string titleKey, string textKey, string buttonTextKey = "DeviceManager.CloseButton") {
			ToggleRotation (false);
			AppManager.Instance.GUIManager.DialogController.DisplayErrorDialog(titleKey, textKey, buttonTextKey);
		}

		IEnumerator Delay(float delayInSecs) {
			yield return new WaitForSeconds(delayInSecs);
		}

		/// <summary>
		/// Toogles the rotation.
		/// </summary>
		/// <param name="enable">If set to <c>true</c> enable.</param>
		public void ToggleRotation(bool enable){
			// SearchIndicator is a serialized field and may be unassigned, so a missing reference
			// makes this method do nothing instead of throwing.
			if (SearchIndicator != null) {
				SearchIndicator.gameObject.SetActive (enable);
			}
		}

		/// <summary>
		/// Raises the clicked cancel event.
		/// </summary>
		public void OnClickedCancel()
		{
			ToggleRotation(false);
			// The parent must hold the DialogPanel, because CreateDialogContainer attaches this
			// container directly under the base dialog object. The close is animated, and
			// DialogPanel disables the dialog canvas when it ends.
			transform.parent.GetComponent<DialogPanel>().CloseDialog();
			CloseConnectHelpAdorner();
		}

		/// <summary>
		/// Static, so it can be called without a container instance. FindObjectOfType returns null
		/// when no adorner is active, and then nothing is closed.
		/// </summary>
		public static void CloseConnectHelpAdorner()
		{
			// Close the connect help adorner if it's open
			Views.ConnectHelpAdorner connectAdorner = FindObjectOfType<Views.ConnectHelpAdorner>();
			if (connectAdorner != null)
			{
				connectAdorner.Close();
			}
		}
		
		/// <summary>
		/// This is a method that is meant only for Android. 
		/// It gets called whenever the app is minimized or restored.
		/// </summary>
		private void OnApplicationPause(bool isPaused)
		{
			// Only pausing cancels; resuming leaves the dialog closed rather than reopening it.
			if (isPaused)
			{
				OnClickedCancel();
			}
		}
		
	}
}
