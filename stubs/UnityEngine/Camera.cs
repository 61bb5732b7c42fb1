// Stand-in for UnityEngine.Camera (Unity engine): an orthographic camera with a plain screen<->world
// mapping: world = camera position + (screen - screen centre) * (2 * orthographicSize / Screen.height).
// Render does nothing.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                foreach (Object o in EngineLoop.FindLiveObjects(typeof(Camera), false))
                {
                    Camera c = (Camera)o;
                    if (!c.enabled)
                    {
                        continue;
                    }
                    if (c.gameObject.tag == "MainCamera")
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        public float orthographicSize { get; set; } = 5f;

        public int cullingMask { get; set; } = -1;

        public RenderTexture targetTexture { get; set; }

        private int pixelWidth
        {
            get { return targetTexture != null ? targetTexture.width : Screen.width; }
        }

        private int pixelHeight
        {
            get { return targetTexture != null ? targetTexture.height : Screen.height; }
        }

        public float aspect
        {
            get { return pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f; }
        }

        private float UnitsPerPixel
        {
            get { return pixelHeight > 0 ? 2f * orthographicSize / pixelHeight : 0f; }
        }

        /// <summary>
        /// Both conversions assume an unrotated orthographic camera and offset z from the camera's
        /// z. Unity uses the camera's rotation and projection, and reads z as the distance along
        /// the camera's forward axis.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 camPos = transform.position;
            float u = UnitsPerPixel;
            return new Vector3(camPos.x + (position.x - pixelWidth / 2f) * u, camPos.y + (position.y - pixelHeight / 2f) * u, camPos.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 camPos = transform.position;
            float u = UnitsPerPixel;
            if (u == 0f)
            {
                return new Vector3(pixelWidth / 2f, pixelHeight / 2f, position.z - camPos.z);
            }
            return new Vector3((position.x - camPos.x) / u + pixelWidth / 2f, (position.y - camPos.y) / u + pixelHeight / 2f, position.z - camPos.z);
        }

        /// <summary>
        /// Unity's Render draws the camera's view; this one does nothing.
        /// </summary>
        public void Render()
        {
        }
    }

}
