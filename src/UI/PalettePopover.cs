/*
 * Sizes and places a text popover with an arrow above a palette view. SetText widens the popover
 * to the label's preferred width plus padding. SetPosition centres it above the view's top edge,
 * then pushes it right to stay at least 10 screen pixels from the left edge, moving the arrow back
 * by the same amount so it still points at the view.
 */
using UnityEngine;
using Utils;

namespace UI {
    public class PalettePopover : MonoBehaviour
    {
        public RectTransform arrow;
        public float leftRightPadding = 5f;

        private float arrowOffset;

        private TMPro.TextMeshProUGUI label;
        private RectTransform rectTransform;
        private Vector2 arrowBaseAnchoredPos;

        void Awake()
        {
            label = GetComponentInChildren<TMPro.TextMeshProUGUI>();
            rectTransform = GetComponent<RectTransform>();
            arrowBaseAnchoredPos = arrow.anchoredPosition;
            // Distance the popover is raised so the arrow's tip, not the box, meets the view's top
            // edge.
            arrowOffset = arrow.sizeDelta.y - arrow.anchoredPosition.y;
        }

        public void SetText(string text)
        {
            label.text = text;
            // Forces a text rebuild so preferredWidth reflects the new text.
            label.ForceMeshUpdate();
            rectTransform.sizeDelta = new Vector2(Mathf.Ceil(label.preferredWidth) + leftRightPadding, rectTransform.sizeDelta.y);
        }

        public void SetPosition(Views.PaletteView paletteView)
        {
            // reset position in cases where view has moved to lower screen
            arrow.anchoredPosition = arrowBaseAnchoredPos;

            Vector3[] corners = new Vector3[4];
            (paletteView.transform as RectTransform).GetWorldCorners(corners);
            // GetWorldCorners fills bottom-left, top-left, top-right and bottom-right, so this is
            // the middle of the top edge.
            Vector3 midTop = new Vector3(corners[1].x + Mathf.Abs(corners[1].x - corners[2].x)*0.5f, corners[1].y, 0.0f);
            transform.position = midTop;
            rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x, rectTransform.anchoredPosition.y + arrowOffset);

            Rect screenRect = PositionHelper.RectTransformRectOnScreen(rectTransform);
            // Only a left overflow is corrected. A popover starting at x 4 moves 6 pixels right,
            // converted to world and then parent units.
            Vector2 diff = new Vector2(Mathf.Max(0, 10 - screenRect.xMin), 0);
            diff = PositionHelper.ScreenToWorldPoint(diff) - PositionHelper.ScreenToWorldPoint(Vector3.zero);
            if (rectTransform.parent != null)
            {
                diff = rectTransform.parent.InverseTransformVector(diff);
            }
            rectTransform.anchoredPosition += diff;
            arrow.anchoredPosition -= diff;
        }

    }
}
