/*
 * Lets a start block's button run its program on a connected EV3 brick; with no connection, it
 * toggles a brick-list connect dialog near the block.
 */
using UnityEngine;
using BlockDefs;
using Model;
using Messaging;
using Managers;
using Views;

namespace UI
{
	public class StartButton : MonoBehaviour
	{
		private Instruction startInstruction;
		private AdornerContainerView container;
			
		void Start()
		{
			// Assumes the parent carries a BlockView, whose instruction is the start point later
			// passed to DownloadAndRun.
			var blockView = transform.parent.GetComponent<BlockView>();

			startInstruction = blockView.Instruction;
		}

		public void StartButtonPressed()
		{
			var managerWrapper = AppManager.Instance.BluetoothManager.BluetoothManagerWrapper;
			if (managerWrapper.EV3CommServer.IsConnected) 
			{
				DownloadAndRunManager.Instance.DownloadAndRun(startInstruction);
			} 
			else 
			{
				ShowConnectDialog();
			}
		}

		private void ShowConnectDialog()
		{
			var connectDialog = new BrickList(new BrickListDefinition(true), transform.parent as RectTransform);
			string noBrickEventName = "Canvas No Brick Connected Icon Tapped";
			// The event is logged on every disconnected tap, including the one that closes the
			// dialog.
			AppManager.Instance.Flurry.LogEvent(noBrickEventName, null);

			// A second tap while the dialog is open closes it instead of opening another.
			if (container != null)
			{
				container.DestroySelf(false);
				container = null;
				return;
			}

			AppManager.Instance.AdornerViewFactory.CreateAdorner(transform.parent as RectTransform, 
			                                                     connectDialog, 
			                                                     connectDialog.AdornerTypeDefinition, 
			                                                     out container,
			                                                     AdornerContainerView.AdjustPosition.ProgrammingCanvas);
			// Tapping outside the dialog also dismisses it.
			container.DestroyOnBackgroundClick();
		}
	}
}
