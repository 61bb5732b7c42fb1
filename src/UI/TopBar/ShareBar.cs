/*
 * Runs the top bar shown while the user picks a lobby program to share. It switches between tablet
 * and desktop export formats, localizes its labels and title, and fades in over the default top
 * bar. Pressing share replaces the top of the lobby's edit modus with a share modus. While the bar
 * is enabled it listens to the program container's edit-selection count. When exactly one program
 * is selected, it shows that program's export in the chosen format, returns the lobby to idle, and
 * clears the selection one frame later. Cancel is ignored until the fade-in tween finishes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using BlockDefs;
using LEGO.WelraLor.Logger;
using Managers;
using Model;
using Modi;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Views;

namespace UI.TopBar
{
    public class ShareBar : MonoBehaviour
    {
        public GameObject defaultTopBar;

        public TextMeshProUGUI title;
        public TextMeshProUGUI titleOffCenter;
        public Button cancelBtn;
        public TextMeshProUGUI shareWithLabel;

        public Button desktopBtn;
        public Image desktopBackground;
        public TextMeshProUGUI desktopText;
        public Button tabletBtn;
        public Image tabletBackground;
        public TextMeshProUGUI tabletText;

        public Button helpBtn;

        public Sprite leftEnabled;
        public Sprite leftDisabled;
        public Sprite rightEnabled;
        public Sprite rightDisabled;

        private CanvasGroup shareBarCanvas;

        /// <summary>
        /// Set to false when FadeIn starts and to true only when its tween completes.
        /// OnCancelClicked does nothing while it is false.
        /// </summary>
        private bool fullyLoaded;

        /// <summary>
        /// Maps each button to the key whose localized string Localize writes into that button's
        /// first TextMeshProUGUI child.
        /// </summary>
        private Dictionary<Selectable, string> buttonLocalizationKeys = new Dictionary<Selectable, string>();

        private LobbyProgramContainer lobbyProgramContainer;

        public BrickInformationView brickInformationView;

        private ExportMode _selectedExportMode;

        private enum ExportMode
        {
            Tablet,
            Desktop
        };

        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Every assignment restyles both toggle halves through UpdateToggle, even when the value
        /// does not change.
        /// </summary>
        private ExportMode SelectedExportMode
        {
            get { return _selectedExportMode; }
            set
            {
                _selectedExportMode = value;
                UpdateToggle();
            }
        }

        /// <summary>
        /// Wires the buttons, registers the label keys and the locale listener, then deactivates
        /// the object so the bar stays hidden until FadeIn activates it.
        /// </summary>
        private void Awake()
        {
            shareBarCanvas = GetComponent<CanvasGroup>();
            lobbyProgramContainer = FindObjectOfType<LobbyProgramContainer>();
            brickInformationView = FindObjectOfType<BrickInformationView>();

            cancelBtn.onClick.AddListener(OnCancelClicked);
            tabletBtn.onClick.AddListener(OnSetShareTablet);
            desktopBtn.onClick.AddListener(OnSetShareDesktop);
            helpBtn.onClick.AddListener(OnOpenHelp);
            buttonLocalizationKeys[cancelBtn] = "TabletStrings.LobbyCancelCommandLabel";
            buttonLocalizationKeys[tabletBtn] = "TabletStrings.LobbyShareFormatMobile";
            buttonLocalizationKeys[desktopBtn] = "TabletStrings.LobbyShareFormatDesktop";

            BuildConfigurationManager.Instance.OnLocaleChanged += Localize;

            gameObject.SetActive(false);
        }

        void Start()
        {

        }

        /// <summary>
        /// Switches the program container to its edit-mode listeners and subscribes to the
        /// selection count, so picking a program drives the export. Labels are relocalized on every
        /// show.
        /// </summary>
        void OnEnable()
        {
            Localize(BuildConfigurationManager.Instance.LocalizationHelper);

            lobbyProgramContainer.AddEditModeListeners();
            lobbyProgramContainer.onUpdatedEditCount += OnSelectionCountUpdated;
            //Always open in Tablet mode
            SelectedExportMode = ExportMode.Tablet;
        }

        /// <summary>
        /// Reverses OnEnable by putting the program container back on its default-mode listeners.
        /// </summary>
        void OnDisable()
        {
            BuildConfigurationManager.Instance.OnLocaleChanged -= Localize;
            lobbyProgramContainer.onUpdatedEditCount -= OnSelectionCountUpdated;
            lobbyProgramContainer.AddDefaultModeListeners();
        }

        void OnDestroy()
        {
            lobbyProgramContainer.onUpdatedEditCount -= OnSelectionCountUpdated;
        }

        /// <summary>
        /// Triggered when the share button is pressed.
        /// </summary>
        public void OnClickedShare()
        {
            // Outside the lobby this does nothing. The share modus receives this bar so that it
            // can drive it.
            if (AppManager.UIMainModus.Modus is LobbyModus)
            {
                var lobbyModus = AppManager.UIMainModus.Modus as LobbyModus;
                lobbyModus.EditModus.ReplaceTopModus(new LobbyProgramShareModus(this));
            }
        }

        public void Cancel()
        {
            OnCancelClicked();
        }

        private void OnCancelClicked()
        {
            if (fullyLoaded)
            {
                // On the programming canvas's hardware page, cancel only ends brick-name editing
                // and leaves the modus unchanged.
                if (isHardwarePageModus())
                {
                    brickInformationView.CancelEditBrickName();
                }
                else
                {
                    System.Type modusType = GetModusType();
                    // If the program name editor is the current modus, its edit is cancelled
                    // before the lobby returns to idle.
                    if (modusType.Equals(typeof(LobbyProgramNameEditModus)))
                    {
                        lobbyProgramContainer.programNameEditor.CancelEdit();
                    }
                    OnEndShareModus();
                }
            }
        }

        private void OnOpenHelp()
        {
            AdornerContainerView adornerContainerView;
            // Builds a share-help adorner that opens below the help button with a localized label.
            // DestroyOnBackgroundClick closes it when the user taps elsewhere.
            AdornerTypeDefinition adornerInfo = new AdornerTypeDefinition(AdornerType.ShareHelp, null, AdornerSpawnDirection.Down, BuildConfigurationManager.Instance.LocalizationHelper.LocalizedString("TabletStrings.LobbyExtrasHelpLabel"));
            AppManager.Instance.AdornerViewFactory.CreateAdorner(helpBtn.transform as RectTransform, null, adornerInfo, out adornerContainerView, AdornerContainerView.AdjustPosition.Screen);
            adornerContainerView.DestroyOnBackgroundClick();
        }

        /// <summary>
        /// Handles what happens when the tablet button is pressed on the extras toolbar.
        /// </summary>
        public void OnSetShareTablet()
        {
            SelectedExportMode = ExportMode.Tablet;
        }
        /// <summary>
        /// Handles what happens when the desktop button is pressed on the extras toolbar.
        /// </summary>
        public void OnSetShareDesktop()
        {
            SelectedExportMode = ExportMode.Desktop;
        }

        /// <summary>
        /// Desktop is the right half of the toggle and tablet the left. The selected half gets its
        /// enabled sprite and blue text, and the other half gets its disabled sprite and white
        /// text. Sliced is set again after each swap so the new sprite stretches by its borders.
        /// </summary>
        private void UpdateToggle()
        {
            if (SelectedExportMode == ExportMode.Desktop)
            {
                desktopBackground.sprite = rightEnabled;
                desktopBackground.type = Image.Type.Sliced;
                desktopText.color = Consts.BlueTextColor;
                tabletBackground.sprite = leftDisabled;
                tabletBackground.type = Image.Type.Sliced;
                tabletText.color = Consts.WhiteColor;
            }
            else
            {
                desktopBackground.sprite = rightDisabled;
                desktopBackground.type = Image.Type.Sliced;
                desktopText.color = Consts.WhiteColor;
                tabletBackground.sprite = leftEnabled;
                tabletBackground.type = Image.Type.Sliced;
                tabletText.color = Consts.BlueTextColor;
            }
        }

        /// <summary>
        /// Shows the export for the selected program once a single program is selected.
        /// </summary>
        private void OnSelectionCountUpdated()
        {
            int selection = lobbyProgramContainer.SelectedForEditCount;
            // Only a count of exactly one starts the export. The flag passed is true for the
            // tablet format.
            if (selection == 1)
            {
                lobbyProgramContainer.ShowExportForSelectedProgram(SelectedExportMode == ExportMode.Tablet);
                OnEndShareModus();
                //Deselect Programs in a coroutine to give time for other listeners
                StartCoroutine(DeselectPrograms());
            }
            // Runs on every count change and writes the same localized title whatever the count.
            SetTitleTextToMatchNumberOfSelectedPrograms();
        }

        private IEnumerator DeselectPrograms()
        {
            yield return null;
            lobbyProgramContainer.ToggleAllProgramButtons(false);
        }

        public void Localize(BlockDefs.ILocalizationHelper localization)
        {
            // The share-with label is read from the global helper, while the button strings come
            // from the helper passed in.
            shareWithLabel.text = BuildConfigurationManager.Instance.LocalizationHelper.LocalizedString("TabletStrings.LobbyShareFormatLabel");
            foreach (KeyValuePair<Selectable, string> kv in buttonLocalizationKeys)
            {
                TextMeshProUGUI[] txts = kv.Key.GetComponentsInChildren<TextMeshProUGUI>(true);
                if (txts.Length > 0)
                {
                    // Only the first text child, inactive ones included, gets the string. A button
                    // with no text logs an error and the loop moves on.
                    txts[0].text = localization.LocalizedString(kv.Value);
                }
                else
                {
                    logger.Error($"Unable to find TextMeshProUGUI component in {kv.Key}, cannot localize");
                }
            }
            // Started on AppManager rather than on this bar, because Localize can run from a
            // locale change while the bar is inactive, and an inactive object cannot start a
            // coroutine.
            AppManager.Instance.StartCoroutine(ResizeButtons());
        }

        public void SetTitleTextToMatchNumberOfSelectedPrograms()
        {
            var localizedShareTitle = BuildConfigurationManager.Instance.LocalizationHelper.LocalizedString("TabletStrings.LobbyShareTitleLabel");
            title.text = localizedShareTitle;
            titleOffCenter.text = localizedShareTitle;
        }

        /// <summary>
        /// Gives both format buttons the same minimum width, equal to the wider label plus 10. For
        /// example, labels 80 and 95 wide give 105. The title is then activated and, after one
        /// frame, its rect is tested against the share-with label's rect. On overlap, the
        /// off-centre title is shown in its place.
        /// </summary>
        private IEnumerator ResizeButtons()
        {
            yield return null; //allow layout to update
            //Need to allow some padding so the text isn't right on the edge
            float minWidth = MinWidthForShareButtons() + 10;
            LayoutElement tabletLayout = tabletBackground.GetComponent<LayoutElement>();
            tabletLayout.minWidth = minWidth;
            LayoutElement desktopLayout = desktopBackground.GetComponent<LayoutElement>();
            desktopLayout.minWidth = minWidth;

            //If the title and share with text overlaps move title
            title.gameObject.SetActive(true);
            yield return null; //allow text to calculate

            bool overlaps = title.rectTransform.rect.Overlaps(shareWithLabel.rectTransform.rect);
            if (!overlaps)
            {
                title.gameObject.SetActive(true);
                titleOffCenter.gameObject.SetActive(false);
            }
            else
            {
                title.gameObject.SetActive(false);
                titleOffCenter.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Measures the labels' current text, so it gives the right result only after Localize has
        /// set that text.
        /// </summary>
        private float MinWidthForShareButtons()
        {
            return Mathf.Max(tabletText.GetWidthForString(tabletText.text), desktopText.GetWidthForString(desktopText.text));
        }

        /// <summary>
        /// True only when the main modus is the programming canvas and its current edit modus is
        /// the hardware page.
        /// </summary>
        private bool isHardwarePageModus()
        {
            MainModus mainModus = AppManager.UIMainModus.Modus;

            if (mainModus is ProgrammingCanvasModus)
            {
                ProgrammingCanvasModus canvasModus = mainModus as ProgrammingCanvasModus;
                if (canvasModus.EditModus.Modus is HardwarePageModus)
                {
                    return true;
                }
            }
            return false;
        }
        public System.Type GetModusType()
        {
            LobbyModus lobbyModus = AppManager.UIMainModus.Modus as LobbyModus;
            return lobbyModus.EditModus.Modus.GetType();
        }

        /// <summary>
        /// Returns the type of the modus it replaced with idle, or null outside the lobby. Callers
        /// in this class ignore the result.
        /// </summary>
        public System.Type OnEndShareModus()
        {
            if (AppManager.UIMainModus.Modus is LobbyModus)
            {
                LobbyModus lobbyModus = AppManager.UIMainModus.Modus as LobbyModus;
                System.Type modusType = lobbyModus.EditModus.Modus.GetType();
                lobbyModus.EditModus.ReplaceTopModus(new IdleEditModus());
                return modusType;
            }
            return null;
        }

        /// <summary>
        /// Activates the bar first so the tween is visible, then tweens the canvas alpha to 1 over
        /// 0.4 s from its current value. The default bar is hidden, and cancel unlocked, only when
        /// the tween completes.
        /// </summary>
        public void FadeIn()
        {
            gameObject.SetActive(true);
            fullyLoaded = false;
            Go.to(shareBarCanvas, .4f, new GoTweenConfig()
                .floatProp("alpha", 1f)
                .setEaseType(GoEaseType.CubicOut)
                .onComplete(tween =>
                {
                    defaultTopBar.SetActive(false);
                    fullyLoaded = true;
                }));
        }

        /// <summary>
        /// Shows the default bar at once beneath the fading bar. This bar is deactivated only when
        /// its 0.4 s tween to alpha 0 completes.
        /// </summary>
        public void FadeOut()
        {
            defaultTopBar.SetActive(true);
            Go.to(shareBarCanvas, .4f, new GoTweenConfig()
                .floatProp("alpha", 0f)
                .setEaseType(GoEaseType.CubicOut)
                .onComplete(tween =>
                {
                    gameObject.SetActive(false);
                }));
        }
    }
}
