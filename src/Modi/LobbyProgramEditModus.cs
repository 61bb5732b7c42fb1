/*
 * An edit mode for the lobby's edit state. Pushing it finds the scene's LobbyBackground once,
 * raises its input blocker, fades the edit bar in and subscribes to locale changes; popping
 * reverses each of these. On a locale change the edit bar title is recomputed from the number of
 * selected programs. Pointer events are ignored and child modes are accepted.
 */
using LEGO.WelraLor.Logger;
using Managers;
using UI.TopBar;
using UnityEngine;

namespace Modi
{
    /// <summary>
    /// A modus that is active during a albumenabled state when the edit button is clicked. 
    /// Handles input while communicating with the EditBar. 
    /// </summary>
    public class LobbyProgramEditModus : EditModus
    {
        public readonly EditBar editBar;
        /// <summary>
        /// Looked up on the first push and cached, so later pushes skip the scene search.
        /// </summary>
        LobbyBackground lobbyBackground;

        public LobbyProgramEditModus(EditBar editBar)
        {
            this.editBar = editBar;
        }

        public override bool AcceptsModusChildren
        {
            get
            {
                return true;
            }
        }

        public override void OnPush()
        {
            if (lobbyBackground == null)
            {
                lobbyBackground = GameObject.FindObjectOfType<LobbyBackground>();
            }
            lobbyBackground.ToggleInputBlocker(true);
            editBar.FadeIn();
            // Subscribed on push and removed on pop using the same method group, so the removal
            // matches and the handler does not pile up across pushes.
            BuildConfigurationManager.Instance.OnLocaleChanged += LocalizeTopbarTitle;
        }

        public override void OnPop()
        {
            // Relies on OnPush having run first, since lobbyBackground is only assigned there.
            lobbyBackground.ToggleInputBlocker(false);
            editBar.FadeOut();
            BuildConfigurationManager.Instance.OnLocaleChanged -= LocalizeTopbarTitle;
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

        /// <summary>
        /// The localization argument is unused. The title is rebuilt from the current selection
        /// count.
        /// </summary>
        public void LocalizeTopbarTitle(BlockDefs.ILocalizationHelper localization)
        {
            editBar.SetTitleTextToMatchNumberOfSelectedPrograms();
        }
    }
}
