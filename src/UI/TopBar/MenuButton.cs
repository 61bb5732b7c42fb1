using System;
using BlockDefs;
using Managers;
using Model;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Views;
using UI.Dialogs;

namespace UI.TopBar
{
	public class MenuButton : MonoBehaviour
	{
		public MenuList menulist;
		private AdornerContainerView container;


		public void OnClickedMenu()
		{

			// A second tap while the menu is open closes it and discards the model.
			if (menulist != null && container != null) 
			{
				container.DestroySelf (true);
				container = null;	
				menulist = null;
			} 
			else 
			{
				//Create the menu model
				menulist = new MenuList(new MenuListDefinition(gameObject.name.Equals("MenuButton")));

				//create the adorner container on the screen
				AppManager.Instance.AdornerViewFactory.CreateAdorner (transform as RectTransform, menulist, menulist.AdornerTypeDefinition, out container, AdornerContainerView.AdjustPosition.Screen);

				// enable clicking anywhere to dismiss the menu
				container.DestroyOnBackgroundClick ();

				//delete the help button of the menu adorner
				UnityEngine.Object.Destroy(container.HelpButton.gameObject);


				//add a callback to process the menu item selected
				container.SetDestroyEvent(OnAdornerClose);
			}
		}


		/// <summary>
		/// Called when the container is about to be destroyed. Respond to any button that was clicked in the adorner.
		/// </summary>
		/// <param name="i">the data returned they're are passing it back as a string</param>
		/// <param name="view">View.</param>
		public void OnAdornerClose(object i, AdornerContainerView view)
		{

	
			// The adorner sends back the chosen item's index as a string; any other value or null
			// does nothing.
			string value = i as string;
			if (value != null) 
			{
				switch (value) 
				{

				case "0":
				{
					AppManager.Instance.Flurry.LogEvent("Lobby Help Menu", null);

					AppManager.Instance.GUIManager.DialogController.DisplayWebDialog(WebDialog.DialogType.Helper);
					break;
				}
				case "1":
				{
					
					AppManager.Instance.GUIManager.DialogController.DisplayWebDialog(WebDialog.DialogType.Copyright);


					break;
				}
				case "2":
				{
					AppManager.Instance.Flurry.LogEvent("Lobby Languages Menu", null);

					

					AppManager.Instance.GUIManager.DialogController.DisplayLanguageDialog();
		
					break;
				}
				}
			}
		}

	}
}	
