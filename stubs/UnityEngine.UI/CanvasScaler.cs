// Stand-in for UnityEngine.UI.CanvasScaler (Unity UI): holds the scale settings and passes them to the Canvas on the same GameObject.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode
        {
            ConstantPixelSize = 0
        }

        private float m_ScaleFactor = 1f;
        private float m_ReferencePixelsPerUnit = 100f;

        public ScaleMode uiScaleMode { get; set; }

        public float scaleFactor
        {
            get { return m_ScaleFactor; }
            set
            {
                m_ScaleFactor = value;
                Apply();
            }
        }

        public float referencePixelsPerUnit
        {
            get { return m_ReferencePixelsPerUnit; }
            set
            {
                m_ReferencePixelsPerUnit = value;
                Apply();
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            Apply();
        }

        /// <summary>While enabled, the Canvas takes the scale factor and reference pixels per unit.</summary>
        private void Apply()
        {
            if (!isActiveAndEnabled)
            {
                return;
            }
            Canvas canvas = GetComponent<Canvas>();
            if (canvas != null)
            {
                canvas.scaleFactor = m_ScaleFactor;
                canvas.referencePixelsPerUnit = m_ReferencePixelsPerUnit;
            }
        }
    }
}
