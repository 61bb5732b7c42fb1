// Stand-in for UnityEngine.Font (Unity engine): a named placeholder; no glyphs.
namespace UnityEngine
{
    public sealed class Font : Object
    {
        internal Font(string name)
        {
            this.name = name;
        }

        /// <summary>Dynamic (size-independent) like the engine's built-in font; 0 as for a dynamic font.</summary>
        public int fontSize
        {
            get { return 0; }
        }

        public bool dynamic
        {
            get { return true; }
        }
    }
}
