/*
 * An edit mode held while the lobby animates. Entering turns off interaction on the given lobby
 * program container, leaving turns it back on, and every pointer event in between returns this
 * unchanged.
 */
using UnityEngine;
using UI;
using Managers;

namespace Modi
{
    /// <summary>
    /// A modus that is active while the lobby is animating. 
    /// </summary>
    public class LobbyAnimationModus : EditModus
    {
        /// <summary>
        /// The same container is used in OnEnter and OnLeave, so the two toggles pair up. Both
        /// calls dereference it, so it must be non-null.
        /// </summary>
        private readonly LobbyProgramContainer lobbyProgramContainer;

        public LobbyAnimationModus(LobbyProgramContainer lobbyProgramContainer)
        {
            this.lobbyProgramContainer = lobbyProgramContainer;
        }

        public override void OnEnter()
        {
            lobbyProgramContainer.ToggleInteraction(false);
        }

        public override void OnLeave()
        {
            lobbyProgramContainer.ToggleInteraction(true);
        }

        public override EditModus HandlePointerDownEvent(int touchCount, Vector2 p1, Vector2 p2)
        {
            return this; // no-op during animation
        }

        public override EditModus HandlePointerEvent(int touchCount, Vector2 p1, Vector2 p2)
        {
            return this; // no-op during animation
        }

        public override EditModus HandlePointerUpEvent(int touchCount, Vector2 p1, Vector2 p2)
        {
            return this; // no-op during animation
        }
    }
}
