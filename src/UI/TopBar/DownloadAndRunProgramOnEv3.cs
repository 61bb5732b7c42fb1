/*
 * Run/stop button for the top bar. It is visible only while a brick is connected, shows a stop
 * icon while execution runs and a run icon otherwise, and hands every click to
 * DownloadAndRunManager.
 */
using UnityEngine;
using Messaging;
using Bluetooth;
using BlockDefs;
using System;
using ICSharpCode.SharpZipLib.Zip;
using Managers;


namespace UI.TopBar
{
	public class DownloadAndRunProgramOnEv3 : UI.TopBar.CommunicationButton
	{
		public DownloadAndRunProgramOnEv3() : base() { } // to help out the debugging

		protected override void Initialize()
		{
			this.SpriteName = "RunIcon";
			base.Initialize ();

			// The sprite follows the execution start and stop notifications rather than the click
			// itself.
			NotificationCenter.Instance.ExecutionWasStarted += OnExecutionWasStarted;
			NotificationCenter.Instance.ExecutionWasStopped += OnExecutionWasStopped;
		}


		private void OnExecutionWasStopped(object sender, EventArgs e)
		{
			Image.sprite = SpriteManager.Load("RunIcon", string.Empty);
		}
		private void OnExecutionWasStarted(object sender, EventArgs eventArgs)
		{
			Image.sprite = SpriteManager.Load("StopIcon", string.Empty);
		}


		/// <summary>
		/// Trgerred by Button component. Called when the user clicks on the run/stop button (image/sprite view).
		/// </summary>
		public override void OnClickCallback()
		{
			Managers.DownloadAndRunManager.Instance.DownloadAndRun(null);
		}



		public override void BTDisconnectCallback(string brickAddress)
		{
			var ev3CommServer = AppManager.Instance.BluetoothManager.BluetoothManagerWrapper.EV3CommServer;
			if ( ev3CommServer.PBrick != null && brickAddress != null && ev3CommServer.PBrick.Address.Equals(brickAddress) || (ev3CommServer.PBrick == null || brickAddress == null) ) 
			{
				Image.enabled = false;
				Button.enabled = false;
				layoutElement.ignoreLayout = true;
			}
		}

		public override void BTConnectCallback()
		{
			Image.enabled = true;
			Button.enabled = true;
			layoutElement.ignoreLayout = false;

			// Reconnecting while a program runs puts the stop icon back; when nothing runs, the
			// sprite is left as it was.
			if(Managers.DownloadAndRunManager.Instance.IsRunning)
			{
				Image.sprite = SpriteManager.Load("StopIcon", string.Empty);
			}
		}
	}




}
