// Stand-in for UnityEngine.UI.ColorBlock (Unity UI): the tint colours of a Selectable.
namespace UnityEngine.UI
{
    public struct ColorBlock
    {
        public Color normalColor { get; set; }

        /// <summary>White normal colour, as a new Selectable starts with.</summary>
        internal static ColorBlock defaultColorBlock
        {
            get
            {
                ColorBlock block = new ColorBlock();
                block.normalColor = Color.white;
                return block;
            }
        }
    }
}
