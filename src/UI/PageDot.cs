/*
 * Swaps one page indicator's image between its on and off sprites.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class PageDot : MonoBehaviour
    {
        public Sprite onSprite;
        public Sprite offSprite;

        private Image image;

        private void Awake()
        {
            // The Image is cached in Awake, so Activate and Deactivate need Awake to have run.
            image = GetComponent<Image>();
        }

        public void Activate()
        {
            image.sprite = onSprite;
        }

        public void Deactivate()
        {
            image.sprite = offSprite;
        }
    }
}
