// Stand-in for UnityEngine.Canvas and CanvasGroup (Unity engine): state holders. A canvas on a root
// RectTransform covers the screen: size = screen size / scaleFactor, scaled by scaleFactor and
// centred on the screen, so that its world units are screen pixels.
namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        private float m_ScaleFactor = 1f;

        public Camera worldCamera { get; set; }

        public float referencePixelsPerUnit { get; set; } = 100f;

        public float scaleFactor
        {
            get { return m_ScaleFactor; }
            set
            {
                m_ScaleFactor = value;
                FitToScreen();
            }
        }

        internal override void OnAttached()
        {
            FitToScreen();
        }

        private void FitToScreen()
        {
            RectTransform rt = transform as RectTransform;
            if (rt == null || rt.parent != null)
            {
                return;
            }
            float s = m_ScaleFactor > 0f ? m_ScaleFactor : 1f;
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.zero;
            rt.pivot = new Vector2(0.5f, 0.5f);
            rt.sizeDelta = new Vector2(Screen.width / s, Screen.height / s);
            rt.localScale = new Vector3(s, s, s);
            rt.anchoredPosition = new Vector2(Screen.width / 2f, Screen.height / 2f);
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;

        public bool interactable { get; set; } = true;

        public bool blocksRaycasts { get; set; } = true;

        public bool ignoreParentGroups { get; set; }
    }
}
