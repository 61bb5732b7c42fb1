/*
 * The lobby tile that creates a new program, built as a specialized ProgramButton. In default mode
 * the tile is clickable and shows its enabled sprite, and a click creates a program and opens it
 * in the programming canvas. In edit mode the button is disabled, its image hidden and the
 * disabled sprite shown, so nothing can be created while programs are being edited. Its label
 * follows locale-change events through SetText.
 */
using Managers;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI
{
    public class NewProgramButton : ProgramButton
    {
        private Sprite enabledSprite;
        private Sprite disabledSprite;

        private Image image;
        
        private void Awake()
        {
            image = GetComponent<Image>();
            // Unlike the base class, this looks up the Button among the children rather than on
            // this object itself.
            button = GetComponentInChildren<Button>();
            text = GetComponentInChildren<TextMeshProUGUI>();

            enabledSprite = AppManager.Instance.SpriteManager.Load("Gallery_CreateNew", string.Empty);
            disabledSprite = AppManager.Instance.SpriteManager.Load("Gallery_CreateNewDisabled", string.Empty);
        }

        private void Start()
        {
            BuildConfigurationManager.Instance.OnLocaleChanged += LocalizeText;
        }

        private void OnDestroy()
        {
            BuildConfigurationManager.Instance.OnLocaleChanged -= LocalizeText;
        }

        public override void SetDefaultMode()
        {
            // Listeners are cleared first so that switching modes repeatedly never stacks
            // duplicate handlers.
            button.onClick.RemoveAllListeners();
            button.image.enabled = true;
            button.enabled = true;

            button.onClick.AddListener(OnNewProgramButtonPressed);

            image.sprite = enabledSprite;
        }

        public override void SetEditMode()
        {
            button.onClick.RemoveAllListeners();
            button.image.enabled = false;
            button.enabled = false;
            
            image.sprite = disabledSprite;
        }
        
        private void OnNewProgramButtonPressed()
        {
            // Clicks are ignored unless the UI is in lobby mode.
            if (!(AppManager.UIMainModus.Modus is Modi.LobbyModus))
            {
                return;
            }

            var newProgram = AppManager.Instance.UserProgramManager.CreateNewUserProgram();

            AppManager.Instance.Flurry.LogEvent("Lobby Create New Program");

            // Opens the canvas on the program object returned just above, not on a name.
            AppManager.Instance.LobbyManager.ShowProgrammingCanvas(newProgram);
        }

        private void LocalizeText(BlockDefs.ILocalizationHelper localization)
        {
            // SetText also stores the label as ProgramName, so for this tile ProgramName holds the
            // localized caption.
            this.SetText(localization.LocalizedString("TabletStrings.LobbyCreateNewProgramButtonLabel"));
        }
    }
}
