using System.Collections.Generic;

namespace Bluetooth
{
	/// <summary>
	/// A platform-neutral Bluetooth surface; a few members below apply to one platform only, so
	/// callers must guard them by platform.
	/// </summary>
	public interface IBluetoothManagerWrapper
	{
		bool IsBluetoothEnabled            { get; }
		bool IsBluetoothDisabled           { get; }
		bool EnableBluetooth();
		bool ResetBluetooth();
		
		// Bonded/Paired devices
		HashSet<PBrick> BondedPBricks       { get; }
		
		// Currently connected LGP devices; a LinkedList so we can easily control the removal of connections.
		
		LinkedList<PBrick> Connections      { get; }
		bool ShouldContinueScanning     { get; }
		
		
		void StartScanningForEV3s();
		void StopScanningForEV3s();
		bool IsPairedEV3Brick(PBrick pBrick);
		
		// Android-specific methods used during the scanning process.
		List<PBrick> CurrentlyAvailableEV3sAsPBrickList { get; }

		/*==============================================*
		 * Android Only
		 *==============================================*/
		void PairPBrick(PBrick pBrick);

		/*==============================================*
		 * iOS Only
		 *==============================================*/
		void ConnectEV3(PBrick pBrick);

		/// <summary>
		/// This returns the server itself, not a connection state; check its IsConnected before
		/// sending.
		/// </summary>
		IEV3CommServer EV3CommServer { get; }

		/// <summary>
		/// Ends the brick connection held here; IEV3CommServer has its own Disconnect variants too.
		/// </summary>
		void DisconnectEV3();

		// Cross-platform

		/**
	 * Show the steps needed to pair an EV3 brick with this device. Bluetooth does not need
	 * to be enabled at the time this method is called. The method will enable Bluetooth and
	 * then show the step to pair the brick with this device.
	 * 
	 * @param title
	 * 		The title for the steps dialog.
	 * @param firstPart
	 * 		The message indicating the first part of the connection process.
	 * @param secondPart
	 * 		The message indicating the second part of the connection process.
	 */ 
		void ShowAssistingSteps(string title, string firstPart, string secondPart);
		
		/**
	 * Close the dialog showing the steps to connect this device to the EV3.
	 */ 
		void DismissAssistingSteps();

		/**
	 * This method returns true only if the AssistingSteps have been shown or if the ShowAssistingSteps
	 * got canceled, for example, when a user chooses 'OK' in a pop-up alert dialog.
	 */ 
		bool IsAssistingStepsShown ();
	}
}
