/*
 * Download button that shows only while a brick is connected and no program runs. Execution
 * notifications set the programRunning flag and the visibility together, and the connect and
 * disconnect callbacks read or reset that flag, so reconnecting during a run keeps the button
 * hidden. A click leaves any canvas edit modus before asking DownloadAndRunManager to download.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Model;
using Views;
using Bluetooth;
using BlockDefs;
using Managers;
using Modi;

namespace UI.TopBar
{
	/// <summary>
	/// Class for the download button. The download button is hidden while a program is running or no brick is connected.
	/// </summary>
	public class DownloadProgramToEv3 : UI.TopBar.CommunicationButton
	{
		/// <summary>
		/// This is set true by execution start and false by execution stop or a matching
		/// disconnect.
		/// </summary>
		private bool programRunning = false;


		public DownloadProgramToEv3() : base() { } // to help out the debugging

		/// <summary>
		/// Initialize the class.
		/// </summary>
		protected override void Initialize()
		{
			this.SpriteName = "DownloadIcon";
			base.Initialize ();


			Messaging.NotificationCenter.Instance.ExecutionWasStopped += (sender, e) => 
			{
				ShowDownloadIcon();
				programRunning = false;
			};

			Messaging.NotificationCenter.Instance.ExecutionWasStarted += (sender, e) => 
			{
				HideDownloadIcon();
				programRunning = true;
			};



		}


		private void ShowDownloadIcon()
		{
			Image.enabled = true;
			Button.enabled = true;
			layoutElement.ignoreLayout = false;
		}

		private void HideDownloadIcon()
		{
			Image.enabled = false;
			Button.enabled = false;
			layoutElement.ignoreLayout = true;
		}



		public override void OnClickCallback()
		{

			if(!IsHardwarePageModus())
			{
				// Set current programming canvas modus to Idle
				ProgrammingCanvasModus programmingCanvasModus = (AppManager.UIMainModus.Modus) as ProgrammingCanvasModus;
				// Outside the hardware page, the top edit modus is replaced with an idle one
				// before the download starts.
				programmingCanvasModus.EditModus.ReplaceTopModus(new IdleEditModus());

			}
			DownloadAndRunManager.Instance.Download();
		}


		public override void BTConnectCallback()
		{
			if(programRunning)
			{
				HideDownloadIcon();
			}
			else
			{
				ShowDownloadIcon();
			}
		}

		public override void BTDisconnectCallback(string brickAddress)
		{
			var ev3CommServer = AppManager.Instance.BluetoothManager.BluetoothManagerWrapper.EV3CommServer;
			if(ev3CommServer.PBrick != null && brickAddress != null && ev3CommServer.PBrick.Address.Equals(brickAddress) || (ev3CommServer.PBrick == null || brickAddress == null))
			{
				// The flag is cleared on disconnect so that a later connect shows the button even
				// if no stop event arrived.
				programRunning = false;
				HideDownloadIcon();
			}
		}
	}
}
