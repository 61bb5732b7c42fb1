using System;
using UnityEngine;
using LEGO.WelraLor.Logger;
using Managers;
using Messaging;
using UI;

namespace Modi
{
    /// <summary>
    /// Main mode for the lobby; EditModus starts idle and holds the lobby's own input modes.
    /// </summary>
    public class LobbyModus : MainModus
    {
        private readonly LobbyAnimator lobbyAnimator;
        private Action onAnimationToLobbyDone;
        private bool animate;

        public readonly ExclusiveState<EditModus> EditModus = new ExclusiveState<EditModus>(new IdleEditModus());

        public LobbyModus(LobbyAnimator lobbyAnimator, Action onAnimationToLobbyDone, bool animate = true)
        {
            this.lobbyAnimator = lobbyAnimator;
            this.onAnimationToLobbyDone = onAnimationToLobbyDone;
            this.animate = animate;
        }

        public override void OnEnter()
        {
            // Activate the lobby
            lobbyAnimator.ToggleLobbyActive(true);
            
            // Disable multi-touch
            Input.multiTouchEnabled = false;

            // Start animating
            if (animate)
            {
                // With animate false, onAnimationToLobbyDone is never called from here.
                lobbyAnimator.AnimateToggleLobby(false, onAnimationToLobbyDone);
            }
            
            // Update topbar
            AppManager.Instance.GUIManager.UpdateTopBarToLobbyMode();
        }

        /// <summary>
        /// A LobbyTransitionModus still needs the lobby visible to animate it away, so the lobby is
        /// disabled only for other targets; LobbyTransitionModus.OnLeave disables it later.
        /// </summary>
        public override void OnTransitionTo(Modus other)
        {
            if (!(other is LobbyTransitionModus))
            {
                // Transitioning to another modus, and not transitioning out of the lobby.
                // Disable the lobby.
                lobbyAnimator.ToggleLobbyActive(false);
            }
        }

        /// <summary>
        /// Creates a Modus that handles the transition out of the lobby
        /// </summary>
        /// <param name="userProgram"> The UserProgram to load when the transition is done</param>
        /// <param name="onAnimationFromLobbyDone">Called when the transition is complete</param>
        /// <returns> The transition modus</returns>
        public LobbyTransitionModus CreateTransitionModus(UserProgram userProgram, Action<UserProgram> onAnimationFromLobbyDone)
        {
            return new LobbyTransitionModus(lobbyAnimator, userProgram, onAnimationFromLobbyDone);
        }
    }
}
