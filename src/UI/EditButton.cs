/*
 * Keeps the lobby edit button's interactivity and color in step with the program button count
 * reported by LobbyProgramContainer, subscribing in Awake and unsubscribing in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using LEGO.WelraLor.Logger;

namespace UI
{
	public class EditButton : MonoBehaviour
	{
		private Button button;
		private LobbyProgramContainer lobbyProgramContainer;

		private void Awake()
		{
			button = GetComponent<Button>();
			lobbyProgramContainer = FindObjectOfType<LobbyProgramContainer>();
			lobbyProgramContainer.onUpdatedButtonCount += OnButtonCountChanged;
		}

		private void OnDestroy()
		{
			lobbyProgramContainer.onUpdatedButtonCount -= OnButtonCountChanged;
		}

		private void OnButtonCountChanged(int count)
		{
			//this button is only enabled if there is at least one ProgramButton object
			if (count <= 1)
			{
				button.interactable = false;
				button.image.color = Consts.LightGrayColor;
			}
			else
			{
				button.interactable = true;
				button.image.color = Consts.LightBlueColor;
			}

		}
	}
}
