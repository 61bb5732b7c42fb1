// Stand-in for UnityEngine.UI.Image (Unity UI): holds the sprite and fill state; sizes come from the sprite.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        public enum Type
        {
            Simple = 0,
            Sliced = 1,
            Tiled = 2
        }

        private const float DefaultReferencePixelsPerUnit = 100f;

        private float m_FillAmount = 1f;

        public Sprite sprite { get; set; }

        public Type type { get; set; }

        /// <summary>Fill fraction, kept between 0 and 1.</summary>
        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }

        /// <summary>Sprite pixels per UI unit: the sprite's pixelsPerUnit over the canvas reference (100 without a canvas).</summary>
        public float pixelsPerUnit
        {
            get
            {
                float spritePixelsPerUnit = sprite != null ? sprite.pixelsPerUnit : DefaultReferencePixelsPerUnit;
                Canvas parentCanvas = canvas;
                float referencePixelsPerUnit = parentCanvas != null ? parentCanvas.referencePixelsPerUnit : DefaultReferencePixelsPerUnit;
                return spritePixelsPerUnit / referencePixelsPerUnit;
            }
        }

        /// <summary>The sprite's width in UI units, or 0 without a sprite.</summary>
        public float preferredWidth
        {
            get { return sprite != null ? sprite.rect.width / pixelsPerUnit : 0f; }
        }

        /// <summary>The sprite's height in UI units, or 0 without a sprite.</summary>
        public float preferredHeight
        {
            get { return sprite != null ? sprite.rect.height / pixelsPerUnit : 0f; }
        }
    }
}
