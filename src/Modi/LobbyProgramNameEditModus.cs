/*
 * An edit mode for renaming a lobby program. Entering fades the edit bar in and sets its title to
 * the localized string for the program-name label key, leaving fades the bar out, and pointer
 * events are ignored.
 */
using LEGO.WelraLor.Logger;
using Managers;
using UI.TopBar;
using UnityEngine;

namespace Modi
{
    /// <summary>
    /// A modus that is active during a single selected album in the lobby
    /// </summary>
    public class LobbyProgramNameEditModus : EditModus
    {
        public readonly EditBar editBar;

        public LobbyProgramNameEditModus(EditBar editBar)
        {
            this.editBar = editBar;
        }

        public override void OnEnter()
        {
            editBar.FadeIn();
            // The title is set once here, on enter, from the localization helper current at that
            // moment.
            editBar.title.text = BuildConfigurationManager.Instance.LocalizationHelper.LocalizedString("TabletStrings.LobbyEditProgramNameLabel");
        }

        public override void OnLeave()
        {
            // Only the bar is faded out here. The title text set in OnEnter is left as it is.
            editBar.FadeOut();
        }

        public override EditModus HandlePointerDownEvent(int touchCount, Vector2 p1, Vector2 p2)
        {
            return this; // no-op
        }

        public override EditModus HandlePointerEvent(int touchCount, Vector2 p1, Vector2 p2)
        {
            return this; // no-op 
        }

        public override EditModus HandlePointerUpEvent(int touchCount, Vector2 p1, Vector2 p2)
        {
            return this; // no-op
        }
    }
}
