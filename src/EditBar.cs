using UnityEngine;
using System;
using System.Reflection;
using UnityEngine.UI;
using UI;
using Managers;
using UI.Dialogs;
using TMPro;
using Views;
using Undo;
using Modi;
using LEGO.WelraLor.Logger;
using System.Collections.Generic;
using BlockDefs;

/// <summary>
/// Class that handles interaction with the Edit Bar, which is displayed in Lobby Mode when a user is attempting to edit
/// multiple programs at a time (ex. duplicate, delete, etc.)
/// </summary>
public class EditBar : MonoBehaviour
{
	private static readonly ILog logger 	= LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
	/// <summary>
	/// Static, so the guard is shared by every EditBar instance.
	/// </summary>
	private static bool isDeleteInProgress 	= false;

	public GameObject defaultTopBar;

	public TextMeshProUGUI 	title;
	public Button 			selectBtn;
	public Button 			deselectBtn;
	public Button 			cancelBtn;
	public Button 			duplicateBtn;
	public Button		 	deleteBtn;

	private CanvasGroup editBarCanvas;

	private bool fullyLoaded;

	private PopupController 	popupController;
	public LobbyProgramContainer lobbyProgramContainer;
	public Views.BrickInformationView brickInformationView;

	private Dictionary<Button, string> buttonLocalizationKeys = new Dictionary<Button, string>();

	private void Awake()
	{
		editBarCanvas = GetComponent<CanvasGroup>();

		lobbyProgramContainer = FindObjectOfType<LobbyProgramContainer>();
		popupController = FindObjectOfType<PopupController>();
		brickInformationView = FindObjectOfType<Views.BrickInformationView>();

		selectBtn.onClick.AddListener(OnClickedSelectAll);
		deselectBtn.onClick.AddListener(OnClickedDeselectAll);
		cancelBtn.onClick.AddListener(OnClickedCancel);
		duplicateBtn.onClick.AddListener(OnClickedDuplicate);
		deleteBtn.onClick.AddListener(OnClickedDelete);

		buttonLocalizationKeys[selectBtn] 		= "TabletStrings.LobbySelectAllPrograms";
		buttonLocalizationKeys[deselectBtn] 	= "TabletStrings.LobbyDeselectAllPrograms";
		buttonLocalizationKeys[cancelBtn] 		= "TabletStrings.LobbyCancelCommandLabel";
		buttonLocalizationKeys[duplicateBtn] 	= "TabletStrings.LobbyDuplicateCommandLabel";
		buttonLocalizationKeys[deleteBtn] 		= "TabletStrings.LobbyDeleteCommandLabel";

		// Starts hidden; FadeIn shows it. The count events are wired here so they keep arriving
		// while it is inactive.
		gameObject.SetActive(false);
		lobbyProgramContainer.onUpdatedEditCount += OnSelectionCountUpdated;
		lobbyProgramContainer.onUpdatedButtonCount += UpdateSelectBtn;
	}

	private void OnEnable()
	{
		// Edit-mode listeners are on the program container only while this bar is active;
		// OnDisable puts the default listeners back.
		lobbyProgramContainer.AddEditModeListeners();
		BuildConfigurationManager.Instance.OnLocaleChanged += Localize;
	}

	private void OnDisable()
	{
		lobbyProgramContainer.AddDefaultModeListeners();
		BuildConfigurationManager.Instance.OnLocaleChanged -= Localize;
	}

	private void OnDestroy()
	{
		lobbyProgramContainer.onUpdatedEditCount -= OnSelectionCountUpdated;
		lobbyProgramContainer.onUpdatedButtonCount -= UpdateSelectBtn;
	}

	private void OnApplicationFocus(bool status)
	{
		var cancelText = cancelBtn.GetComponent<TextMeshProUGUI>();
		var color = cancelText.color;
		// Fades the cancel label out when the app loses focus and back in when it regains it.
		color.a = status ? 1 : 0;
		Go.to(cancelText, 0.4f, new GoTweenConfig().colorProp("color", color, false).setEaseType(GoEaseType.CubicOut));
	}

	#region options for editing programs

	/// <summary>
	/// Called when the button to select all programs is selected. This selects all the program buttons.
	/// </summary>
	public void OnClickedSelectAll()
	{
		lobbyProgramContainer.ToggleAllProgramButtons(true);
	}

	/// <summary>
	/// Called when the button to deselect all programs is selected. This deselects all the program buttons.
	/// </summary>
	public void OnClickedDeselectAll()
	{
		lobbyProgramContainer.ToggleAllProgramButtons(false);
	}

	/// <summary>
	/// Called when the button to cancel is selected. This deselects all the program buttons and reverts the view
	/// back into the default mode.
	/// </summary>
	public void OnClickedCancel()
	{
		// Ignored until the FadeIn tween ends, so a tap during the fade cannot end the modus
		// halfway.
		if(fullyLoaded)
		{
			if(isHardwarePageModus())
			{
				if (brickInformationView == null)
				{
					brickInformationView = FindObjectOfType<Views.BrickInformationView>();
				}
				brickInformationView.CancelEditBrickName ();
			}
			else 
			{
				Type type = GetModusType ();

				if (type.Equals (typeof(LobbyProgramEditModus))) {
					//If there are multiple programs selected, cancel is used to deselect all selections.
					OnClickedDeselectAll();
				} else if (type.Equals (typeof(LobbyProgramNameEditModus))) {
					//Revert changes to program name
					lobbyProgramContainer.programNameEditor.CancelEdit ();
				}

				OnEndEditModus ();
			}
		}
	}

	public void Cancel()
	{
		OnClickedCancel ();
	}

	public Type GetModusType()
	{
		// Assumes the lobby is the main modus; otherwise the cast gives null and this throws.
		LobbyModus modus = (AppManager.UIMainModus.Modus) as LobbyModus;

		return modus.EditModus.Modus.GetType ();
	}

	/// <summary>
	/// Restores the top modus on the edit modus stack to the <see cref="IdleEditModus"/>
	/// </summary>
	/// <returns>The type of the top modus before it was restored.</returns>
	public Type OnEndEditModus()
	{
		// Outside the lobby nothing is replaced and null is returned.
		if (AppManager.UIMainModus.Modus is LobbyModus) {
			LobbyModus modus = (AppManager.UIMainModus.Modus) as LobbyModus;
			Type type = modus.EditModus.Modus.GetType ();
			modus.EditModus.ReplaceTopModus (new IdleEditModus ());

			return type;
		}

		return null;
	}


	/// <summary>
	/// Called when the button to duplicate all programs is selected. This makes copies of all the selected programs
	/// and then exits the edit bar mode
	/// </summary>
	public void OnClickedDuplicate()
	{
		//Duplicate will work with one program selected or with more than one.
		lobbyProgramContainer.DuplicateSelectedPrograms();
		OnEndEditModus ();
	}

	/// <summary>
	/// Called when the button to delete all programs is selected. This asks for confirmation, then removes all the
	/// selected programs and exits the edit bar mode.
	/// </summary>
	public void OnClickedDelete()
	{
		DeleteProgramPopup deleteProgramPopup = popupController.ActivatePopup (PopupController.PopupType.DeleteProgramConfirmation, true) as DeleteProgramPopup;

		// A subscription is added on each popup activation; the static flag makes a repeated
		// delete invocation log and return while one is running.
		deleteProgramPopup.onDelete += delegate {
			if (!isDeleteInProgress) {
				try {
					isDeleteInProgress = true;
					lobbyProgramContainer.DeleteSelectedPrograms ();
				} finally {
					isDeleteInProgress = false;
					// Runs in finally so the edit modus closes even if deletion throws.
					OnEndEditModus ();
				}
			} else {
				logger.Info ("Delete in progress - extra click ignored");
			}
		};
		AppManager.Instance.GUIManager.PopupController.PositionPopupAroundTransform (deleteProgramPopup, deleteBtn.transform as RectTransform, 0.0f, true);
	}

	#endregion

	/// <summary>
	/// Called when the edit button is selected. This puts the lobby into program edit mode.
	/// </summary>
	public void OnClickedEdit()
	{

		if (AppManager.UIMainModus.Modus is LobbyModus) {
			ToggleButtonsForProgramNameEditing(true);

			deselectBtn.gameObject.SetActive (false);

			LobbyModus modus = (AppManager.UIMainModus.Modus) as LobbyModus;

			modus.EditModus.ReplaceTopModus (new LobbyProgramEditModus (this));
		}
	}

	private void UpdateSelectBtn(int count)
	{
		// The count includes one non-program button, so Select All needs at least one real program
		// (count 2 or more).
		selectBtn.interactable = count > 1;
	}

	private bool isHardwarePageModus()
	{
		MainModus modus = AppManager.UIMainModus.Modus;
		if(modus is ProgrammingCanvasModus)
		{
			ProgrammingCanvasModus pcModus = modus as ProgrammingCanvasModus;
			if(pcModus.EditModus.Modus is HardwarePageModus)
			{
				return true;
			}
		}
		return false;
	}
	public void OnEditNameActivated(string programName)
	{
		if (AppManager.UIMainModus.Modus is LobbyModus) {
			LobbyModus modus = (AppManager.UIMainModus.Modus) as LobbyModus;

			//EditName mode allows for editing of the program name only. Cancel should return the modus to the edit modus.
			modus.EditModus.ReplaceTopModus (new LobbyProgramNameEditModus (this));

			ToggleButtonsForProgramNameEditing(false);
		} else if(isHardwarePageModus()) {
			cancelBtn.gameObject.SetActive(true);
			ToggleButtonsForBrickNameEditing(false);
		}
	}

	/// <summary>
	/// Called when the selection count is updated. This is called when the user clicks to either select or deselect a program
	/// thumbnail.
	/// </summary>
	private void OnSelectionCountUpdated()
	{
		int selectedCount = lobbyProgramContainer.SelectedForEditCount;

		// Subtracts the one container button that is not a program; for example 4 buttons give 3
		// programs.
		int totalProgramsCount = lobbyProgramContainer.ProgramButtonCount - 1;

		// With no programs, Select All stays shown, because 0 selected of 0 would otherwise count
		// as all selected.
		bool selectAllToggle = (totalProgramsCount == 0 || selectedCount < totalProgramsCount );

		// if not all programs are selected then show select all
		selectBtn.gameObject.SetActive(selectAllToggle);
		deselectBtn.gameObject.SetActive(!selectAllToggle);

		duplicateBtn.interactable = selectedCount > 0;
		deleteBtn.interactable = selectedCount > 0;

		SetTitleTextToMatchNumberOfSelectedPrograms ();
	}

	private void ToggleButtonsForProgramNameEditing(bool enable)
	{
		selectBtn.gameObject.SetActive (enable);
		deselectBtn.gameObject.SetActive (enable);
		deleteBtn.gameObject.SetActive (enable);
		duplicateBtn.gameObject.SetActive (enable);
	}

	private void ToggleButtonsForBrickNameEditing(bool enable)
	{
		selectBtn.gameObject.SetActive (enable);
		deselectBtn.gameObject.SetActive (enable);
		deleteBtn.gameObject.SetActive (enable);
		duplicateBtn.gameObject.SetActive (enable);
	}
	/// <summary>
	/// Called when the localization has changed. Updates all the text for the buttons.
	/// </summary>
	/// <param name="localization">Localization.</param>
	public void Localize(ILocalizationHelper localization)
	{
		foreach(KeyValuePair<Button, string> entry in buttonLocalizationKeys)
		{
			TextMeshProUGUI[] textMeshes = entry.Key.GetComponentsInChildren<TextMeshProUGUI>(true);

			if (textMeshes.Length > 0) {
				textMeshes[0].text = localization.LocalizedString(entry.Value);
			} else {
				logger.Error ("Unable to find TextMeshProUGUI component in " + entry.Key + ", cannot localize" );
			}
		}

	}

	public void SetTitleTextToMatchNumberOfSelectedPrograms ()
	{
		int count = lobbyProgramContainer.SelectedForEditCount;
		ILocalizationHelper localization = BuildConfigurationManager.Instance.LocalizationHelper;

		string titleText;
		// Zero selected shows the plain prompt; otherwise the pluralized title gets the count as
		// its argument.
		if (count == 0) {
			titleText = localization.LocalizedString ("TabletStrings.LobbySelectTitleLabel");
		} else {
			titleText = localization.LocalizedStringPluralized ("TabletStrings.LobbySelectedProgramTitle", count, new string[] {count.ToString()});
		}

		title.text = titleText;
	}

	public void FadeIn()
	{
		gameObject.SetActive (true);
		fullyLoaded = false;
		// The default bar is hidden and cancel is enabled together when the tween finishes.
		Go.to (editBarCanvas, 0.4f, new GoTweenConfig ().floatProp ("alpha", 1f, false).setEaseType (GoEaseType.CubicOut)
			.onComplete(delegate(AbstractGoTween tween) {
				defaultTopBar.SetActive(false);
				fullyLoaded = true;
			})
		);
	}

	public void FadeOut()
	{
		// The default bar is shown at once so no gap appears while this bar fades out.
		defaultTopBar.SetActive(true);

		Go.to (editBarCanvas, 0.4f, new GoTweenConfig ().floatProp ("alpha", 0f, false).setEaseType (GoEaseType.CubicOut)
			.onComplete(delegate(AbstractGoTween tween) {
				gameObject.SetActive(false);
			} )
		);

	}
}
