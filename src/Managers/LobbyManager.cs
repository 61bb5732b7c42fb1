using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UI;
using UnityEngine;
using Utils;
using BlockDefs;
using Model;
using Modi;
using Persistence;
using TMPro;

namespace Managers
{
    /// <summary>
    /// Manages the lobby screen and programming canvas. Also provides access to user programs.
    /// </summary>
    public class LobbyManager : Manager
    {
        #region unity inspector variables

        // References to objects specifically used in Lobby Screen UI.
        public TextMeshProUGUI programNameText;

        #endregion

        #region runtime variables

        private UserProgramManager userProgramManager;
        public LobbyAnimator lobbyAnimator;

        private LobbyProgramContainer lobbyProgramContainer;
        #endregion


        #region Overridden methods

        /// <summary>
        /// Set up references to objects and populate the list of user programs in the lobby screen.
        /// </summary>
        public override void Initialize()
        {
            // Initialize must run after AppManager has created its UserProgramManager, and after
            // the scene holds the lobby objects, because Find throws on a missing object.
            userProgramManager = AppManager.Instance.UserProgramManager;

            lobbyAnimator = FindObjectOfType<LobbyAnimator>();
            lobbyProgramContainer = FindObjectOfType<LobbyProgramContainer>();
            programNameText = GameObject.Find("ProgramName").GetComponent<TextMeshProUGUI>();

            lobbyProgramContainer.PopulateUserPrograms(userProgramManager.GetSortedList());
        }

        /// <summary>
        /// The Escape check runs only when no popup is open, so a popup takes the key first.
        /// </summary>
        void Update()
        {
            // Cancel editing if escape key is pressed. ALT will not be handled.
            if (Input.GetKeyDown(KeyCode.Escape)
                && AppManager.UIMainModus != null
                && AppManager.UIMainModus.Modus is LobbyModus
                && AppManager.Instance.GUIManager.ActivePopups.Length == 0
                )
            {
                LobbyModus lobbyModus = AppManager.UIMainModus.Modus as LobbyModus;

                if (lobbyModus.EditModus.Modus is LobbyProgramEditModus)
                {
                    (lobbyModus.EditModus.Modus as LobbyProgramEditModus).editBar.Cancel();
                }
                else if (lobbyModus.EditModus.Modus is LobbyProgramShareModus)
                {
                    (lobbyModus.EditModus.Modus as LobbyProgramShareModus).shareBar.Cancel();
                }
                else if (lobbyModus.EditModus.Modus is LobbyProgramNameEditModus)
                {
                    (lobbyModus.EditModus.Modus as LobbyProgramNameEditModus).editBar.Cancel();
                }
            }
        }

        #endregion


        #region public methods

        public void ShowLobby(bool animate = true)
        {
            ProgrammingCanvasModus programmingCanvasModus;
            // Leaves without effect unless the canvas is showing and allows leaving, so the
            // current program is closed only after both checks pass.
            if (!AppManager.UIMainModus.IsInProgrammingCanvasMode(out programmingCanvasModus))
            {
                return;
            }
            if (!programmingCanvasModus.CanLeave())
            {
                return;
            }
            userProgramManager.CloseCurrentProgram();

            AppManager.Instance.Flurry.LogEvent("Lobby Screen Appears", null);

            AppManager.UIMainModus.ReplaceTopModus(CreateLobbyModus(animate));
            //Temporary solution: Refresh the lobby when going back from another view. A smarter solution would be to check which view has focus.
            lobbyProgramContainer.ShowPrograms(false);
            // The camera size is set after the frame ends, so the modus replacement on the line
            // above takes effect first.
            StartCoroutine(_changeCameraSize(7.5f));
        }

        #endregion

        private IEnumerator _changeCameraSize(float value)
        {
            yield return new WaitForEndOfFrame ();
            Camera.main.orthographicSize = value;
        }
        
        private void OnAnimationToLobbyDone()
        {
            lobbyProgramContainer.ShowPrograms(false);

            AppManager.Instance.LobbyManager.SetBackgroundCanvasesActive(false);
        }

        public void SetBackgroundCanvasesActive(bool active)
        {
            AppManager.Instance.GUIManager.PaletteCanvas.SetActive(active);
            AppManager.Instance.GUIManager.PortViewCanvas.SetActive(active);

        }

        /// <summary>
        ///  Set up modus stack for animation from Lobby to the ProgrammingCanvas
        /// </summary>
        /// <param name="userProgramName">user program name to display,</param>

        public void ShowProgrammingCanvas(string userProgramName)
        {
            UserProgram userProgram = AppManager.Instance.UserProgramManager.GetSavedUserProgram(userProgramName);
            ShowProgrammingCanvas(userProgram);
        }

        /// <summary>
        /// Starts the animation from the Lobby to the Programming canvas. Is called from the LobbyProgramContainer when a particular program thumbnail is clicked
        /// </summary>
        /// <param name="userProgram"></param>

        public void ShowProgrammingCanvas(UserProgram userProgram)
        {
            AppManager.Instance.LobbyManager.SetBackgroundCanvasesActive(true);

            // The program is loaded only once the transition animation finishes, in
            // OnAnimationToProgrammingCanvasDone.
            AppManager.UIMainModus.ReplaceTopModus(new LobbyTransitionModus(lobbyAnimator, userProgram, OnAnimationToProgrammingCanvasDone)); 
        }

        public MainModus CreateLobbyModus(bool animate = true)
        {
            return new LobbyModus(lobbyAnimator, OnAnimationToLobbyDone, animate);
        }

        /// <summary>
        /// After the 'Lobby' to 'Programming Canvas' animation is done, load the user program that is to be opened and display it on to the screen
        /// </summary>

        private void OnAnimationToProgrammingCanvasDone(UserProgram userProgram)
        {
            AppManager.Instance.Flurry.LogEvent("Canvas Screen Appears", null); 
            UserProgramManager.ProgramLoadResult result = AppManager.Instance.UserProgramManager.LoadProgram(userProgram);
            //Disable the 'working' fader when we are done loading
            StartCoroutine(lobbyAnimator.programLoadIndicator.Fade(true));

            // After a failed load the canvas still opens; the user only sees the error dialog.
            if (result == UserProgramManager.ProgramLoadResult.LoadError || result == UserProgramManager.ProgramLoadResult.NotFound)
            {
                AppManager.Instance.GUIManager.DialogController.DisplayProgramErrorDialog();
            }

            var deepNesting = AppManager.Instance.InstructionManager.GetDeepestNestingLevel();
            // Programs nested 8 or more scopes deep still open, but show a warning.
            if (deepNesting >= 8)
            {
                AppManager.Instance.GUIManager.DialogController.DisplayNestingLevelErrorDialog(false);
            }
            
            AppManager.UIMainModus.ReplaceTopModus(new ProgrammingCanvasModus(userProgram.Name));
        }

        public static bool IsInLobbyEditModus()
        {
            if (AppManager.UIMainModus != null && AppManager.UIMainModus.Modus is LobbyModus)
            {
                LobbyModus modi = AppManager.UIMainModus.Modus as LobbyModus;
                if (modi.EditModus.Modus is LobbyProgramEditModus)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
