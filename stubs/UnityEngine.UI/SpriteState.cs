// Stand-in for UnityEngine.UI.SpriteState (Unity UI): the swap sprites of a Selectable.
namespace UnityEngine.UI
{
    public struct SpriteState
    {
        public Sprite highlightedSprite { get; set; }

        public Sprite pressedSprite { get; set; }

        public Sprite disabledSprite { get; set; }
    }
}
