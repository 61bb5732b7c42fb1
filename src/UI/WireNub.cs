/*
 * Wiring handle that forwards pointer down, enter and exit to the WireModus assigned to it.
 * EnablePressed switches between the pressed and released sprites. Disabling the handle always
 * returns it to the released sprite.
 */
using Modi;
using Model;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI
{
    [RequireComponent(typeof(Image))]
    public class WireNub : MonoBehaviour, IPointerDownHandler, IPointerExitHandler, IPointerEnterHandler
    {
        public WireModus WireModus;

        public Image Image;

        public Sprite downSprite;
        public Sprite upSprite;
        public Instruction Instruction;
        public RectTransform WireTerminal;

        public bool IsInput = true;

        /// <summary>
        /// The default of true shows the down sprite, and false shows the up sprite.
        /// </summary>
        public void EnablePressed(bool enabled = true)
        {
            Image.sprite = enabled ? downSprite : upSprite;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            WireModus.OnNubPressed(this);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            WireModus.OnNubEnter(this);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            WireModus.OnNubExit(this);
        }

        public void OnDisable()
        {
            EnablePressed(false);
        }
    }
}
