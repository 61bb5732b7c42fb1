// Stand-in for UnityEngine.Screen and Resolution (Unity engine): a fixed tablet-sized screen.
namespace UnityEngine
{
    public static class Screen
    {
        private const int s_Width = 1024;
        private const int s_Height = 768;

        public static int width
        {
            get { return s_Width; }
        }

        public static int height
        {
            get { return s_Height; }
        }

        public static float dpi { get; set; } = 132f;

        /// <summary>
        /// Only stored here, while setting it in Unity switches the display mode.
        /// </summary>
        public static bool fullScreen { get; set; } = true;

        public static Resolution currentResolution
        {
            get { return new Resolution { width = s_Width, height = s_Height }; }
        }
    }

    public struct Resolution
    {
        public int width { get; set; }

        public int height { get; set; }
    }

}
