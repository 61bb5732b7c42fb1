/*
 * Shows or hides top bar buttons as an EV3 brick connects and disconnects. CommunicationButton
 * subscribes to the notification center's connect and disconnect events in Initialize and sets the
 * starting state from whether EV3CommServer already holds a brick. Both events are routed to
 * virtual callbacks that subclasses override. ConnectButton is visible only while no brick is
 * connected, and clicking it toggles an adorner that lists the bricks available for connection.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Messaging;
using Bluetooth;
using Views;
using BlockDefs;
using Managers;
using Modi;

namespace UI.TopBar
{
	public class CommunicationButton : TopBarButton
	{
		protected LayoutElement layoutElement;

		public CommunicationButton() : base() { } // to help out the debugging

		protected override void Initialize()
		{
			base.Initialize();
			layoutElement = gameObject.GetComponent<LayoutElement> ();

			NotificationCenter.Instance.PBrickConnected += (sender, e) =>
			{
				BTConnectCallback();
			};

			NotificationCenter.Instance.PBrickDisconnected += (sender,e) =>
			{
				var brick = AppManager.Instance.BluetoothManager.BluetoothManagerWrapper.EV3CommServer.PBrick;
				// Only a disconnect that leaves no current brick, or one flagged as the active
				// brick's, reaches the callback; other disconnects leave the buttons as they are.
				if ( brick == null || e.IsActiveBrickDisconnect)
				{
					BTDisconnectCallback(e.PBrickAddress);
				}

			};

			// This runs after the subscriptions so the button starts out matching the current
			// connection even if no event arrives.
			InitializeBTState();

		}


		private void InitializeBTState()
		{
			if(AppManager.Instance.BluetoothManager.BluetoothManagerWrapper.EV3CommServer.PBrick == null)
			{
				BTDisconnectCallback(null);
			}

			if(AppManager.Instance.BluetoothManager.BluetoothManagerWrapper.EV3CommServer.PBrick != null)
			{
				BTConnectCallback();
			}
		}


		protected bool IsHardwarePageModus ()
		{
			// This assumes the main modus is a ProgrammingCanvasModus; any other modus makes the
			// cast null, and the next line then throws.
			ProgrammingCanvasModus programmingCanvasModus = (AppManager.UIMainModus.Modus) as ProgrammingCanvasModus;
			return (programmingCanvasModus.EditModus.Modus is HardwarePageModus);
		}

		public virtual void BTDisconnectCallback(string brickAddress)
		{
			// to be overwritten
		}

		public virtual void BTConnectCallback()
		{
			// to be overwritten
		}

	}

	public class ConnectButton : CommunicationButton
	{

		private AdornerContainerView container;
			
		public ConnectButton() : base() { } // to help out the debugging

		protected override void Initialize()
		{
			this.SpriteName = "DownloadRunDisconnected";
			base.Initialize ();
		}



		/// <summary>
		/// Triggered when the user clicks on the connect button to show the bricks available for connection.
		/// </summary>
		public void OnClickedAvailableBricks()
		{
			// Show CONNECT adorner in <see cref="Views.AdornerContainerView"/>
			Model.BrickList model = new Model.BrickList (new BlockDefs.BrickListDefinition (gameObject.name.Equals ("AvailableBricksButton")), transform as RectTransform);
			ProgrammingCanvasModus modus = (AppManager.UIMainModus.Modus) as ProgrammingCanvasModus;

			if (!modus.CanTransitionTo (typeof (ParameterEditModus))) 
			{
				Logger.Debug ("Available bricks: Rejecting qua edit modus");
				return;
			}

			LogFlurryEvent (modus);

			// Clicking again while the adorner is open closes it instead of opening a second one.
			if (container != null) {
				container.DestroySelf ();
				container = null;
			} else {
				AppManager.Instance.AdornerViewFactory.CreateAdorner (transform as RectTransform, model, model.AdornerTypeDefinition, out container, AdornerContainerView.AdjustPosition.Screen);

				// Pop the edit modus if we're not in the Hardware page
				if (!(modus.EditModus.Modus is HardwarePageModus)) 
				{
					modus.EditModus.PopModus ();
				}

				container.DestroyOnBackgroundClick ();
			}
		}



		public override void BTDisconnectCallback(string brickAddress)
		{

			var ev3CommServer = AppManager.Instance.BluetoothManager.BluetoothManagerWrapper.EV3CommServer;
			
			// Because && binds tighter than ||, this holds when there is no current brick or no
			// address, or when the given address matches the current brick. For example, a
			// disconnect for another address while a brick stays connected leaves the button
			// hidden.
			if ( ev3CommServer.PBrick != null && brickAddress != null && ev3CommServer.PBrick.Address.Equals(brickAddress) || (ev3CommServer.PBrick == null || brickAddress == null) ) 
			{
				Image.enabled = true;
				Button.enabled = true;
				// Turning on ignoreLayout takes the hidden button out of its layout group's
				// arrangement, so its neighbors close the gap.
				layoutElement.ignoreLayout = false;
			}
		}

		public override void BTConnectCallback()
		{
			Image.enabled = false;
			Button.enabled = false;
			layoutElement.ignoreLayout = true;
		}


		/// <summary>
		/// Logs the flurry event.
		/// </summary>
		/// <param name="pcModus">Pc modus.</param>
		private static void LogFlurryEvent (ProgrammingCanvasModus pcModus)
		{
			string flurryEvent;
			
			if (pcModus.EditModus.Modus is HardwarePageModus) 
			{
				flurryEvent = "Hardware No Brick Connected Icon Tapped";
			} 
			else 
			{
				flurryEvent = "Canvas No Brick Connected Icon Tapped";
			}

			AppManager.Instance.Flurry.LogEvent (flurryEvent);

		}




	}
}
