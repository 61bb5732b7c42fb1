using Managers;
using UnityEngine;

namespace Modi
{
    /// <summary>
    /// Represents the transition of the lobby state
    /// </summary>
    public class LobbyTransitionModus : MainModus
    {
        private readonly LobbyAnimator lobbyAnimator;
        private System.Action<UserProgram> onAnimationFromLobbyDone;
        private UserProgram userProgram;

        /// <summary>
        /// userProgram is kept only to pass back to the callback when the animation ends.
        /// </summary>
        public LobbyTransitionModus(LobbyAnimator lobbyAnimator, UserProgram userProgram, System.Action<UserProgram> onAnimationFromLobbyDone)
        {
            this.lobbyAnimator = lobbyAnimator;
            this.userProgram = userProgram;
            this.onAnimationFromLobbyDone = onAnimationFromLobbyDone;
        }

        public override void OnEnter()
        {
            // Animate lobby to toggle away from the lobby.
            // When the animation is done call AnimationFromLobbyDone
            lobbyAnimator.AnimateToggleLobby(true, AnimationFromLobbyDone);
            
            // Ensure the overlay is hidden
            AppManager.Instance.GUIManager.HideOverlay();
        }

        /// <summary>
        /// Called after the animation, or earlier if this mode is left first, in which case the
        /// lobby is disabled even if the animation has not finished.
        /// </summary>
        public override void OnLeave()
        {
            // Disable the lobby
            lobbyAnimator.ToggleLobbyActive(false);
        }
        
        /// <summary>
        /// Invoked when the animation for toggling the lobby is done
        /// </summary>
        private void AnimationFromLobbyDone()
        {
            // Load the UserProgram
            onAnimationFromLobbyDone(userProgram);
        }
    }
}
