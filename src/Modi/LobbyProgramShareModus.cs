/*
 * An edit mode for the lobby's share state, working like the edit mode but on the share bar.
 * Pushing it finds the scene's LobbyBackground once, raises its input blocker, fades the share bar
 * in and subscribes to locale changes; popping reverses each of these. Locale changes recompute
 * the share bar title from the number of selected programs, pointer events are ignored and child
 * modes are accepted.
 */
using LEGO.WelraLor.Logger;
using Managers;
using UI.TopBar;
using UnityEngine;

namespace Modi
{
    /// <summary>
    /// A modus that is active during a albumenabled state when the share button is clicked. 
    /// Handles input while communicating with the ShareBar. 
    /// </summary>
    public class LobbyProgramShareModus : EditModus
    {
        public readonly ShareBar shareBar;
        /// <summary>
        /// Looked up on the first push and cached for later pushes.
        /// </summary>
        LobbyBackground lobbyBackground;

        public LobbyProgramShareModus(ShareBar shareBar)
        {
            this.shareBar = shareBar;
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
            shareBar.FadeIn();
            // Subscribed on push and removed on pop with the same method group, so every push
            // needs a matching pop to avoid duplicate handlers.
            BuildConfigurationManager.Instance.OnLocaleChanged += LocalizeTopbarTitle;
        }

        public override void OnPop()
        {
            // Relies on OnPush having assigned lobbyBackground first.
            lobbyBackground.ToggleInputBlocker(false);
            shareBar.FadeOut();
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
            shareBar.SetTitleTextToMatchNumberOfSelectedPrograms();
        }
    }
}
