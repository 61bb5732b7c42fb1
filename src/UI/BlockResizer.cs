/*
 * Keeps a resize overlay aligned with an IResizable's visual bounds and turns drags of its corner
 * buttons into new bounds. Initialize must run first: it stores the target and reparents the
 * overlay under the programming canvas content. After that, LateUpdate follows the visual bounds
 * each frame, drags change only the visual size, and OnResizeButtonCommit applies it.
 */
using Managers;
using UnityEngine;

namespace UI {
    public class BlockResizer : MonoBehaviour {
        public ResizeButton[] ResizeButtons;
        private IResizable resizable;
        private RectTransform rectTransform;

        public void Initialize(IResizable resizable) {
            this.resizable = resizable;
            rectTransform = transform as RectTransform;
            rectTransform.SetParent(AppManager.Instance.GUIManager.ProgrammingCanvasContent.transform);
            rectTransform.sizeDelta = resizable.VisualBounds.size;
            rectTransform.position = resizable.VisualBounds.center;
        }

        private void Start() {
            UpdateButtonOffsets();
        }

        private void LateUpdate() {
            rectTransform.position = resizable.VisualBounds.center;
            rectTransform.sizeDelta = resizable.VisualBounds.size;
        }

        public void UpdateButtonOffsets() {
            for (int i = 0; i < ResizeButtons.Length; ++i) {
                var button = ResizeButtons[i];
                RectTransform tr = button.transform as RectTransform;
                // Buttons sit at the negated offset and OnResizeButtonDrag adds the offset back,
                // so a dragged button maps to the bound it controls.
                tr.anchoredPosition = -resizable.ResizeButtonOffset(button.CornerVector);
            }
        }

        /// <summary>
        /// Moves only the edges the corner points to, starting from Bounds, and keeps the opposite
        /// edge fixed when clamping to the minimum size. For example, with Bounds x from 0 to 100
        /// and MinWidth 40, dragging a right corner to x 20 sets the right edge to 40.
        /// </summary>
        public void OnResizeButtonDrag(Vector3 newPosition, Vector2 corner) {
            newPosition += resizable.ResizeButtonOffset(corner);
            float leftBound, bottomBound, rightBound, topBound;
            leftBound = resizable.Bounds.xMin;
            bottomBound = resizable.Bounds.yMin;
            rightBound = resizable.Bounds.xMax;
            topBound = resizable.Bounds.yMax;
            if (corner.x > 0) {
                rightBound = newPosition.x;
                if (rightBound - leftBound < resizable.MinWidth) {
                    rightBound = leftBound + resizable.MinWidth;
                }
            } else {
                leftBound = newPosition.x;
                if (rightBound - leftBound < resizable.MinWidth) {
                    leftBound = rightBound - resizable.MinWidth;
                }
            }

            if (corner.y > 0) {
                topBound = newPosition.y;
                if (topBound - bottomBound < resizable.MinHeight) {
                    topBound = bottomBound + resizable.MinHeight;
                }
            } else {
                bottomBound = newPosition.y;
                if (topBound - bottomBound < resizable.MinHeight) {
                    bottomBound = topBound - resizable.MinHeight;
                }
            }

            Rect newBounds = Rect.MinMaxRect(leftBound, bottomBound, rightBound, topBound);
            resizable.SetVisualSizeFromResizeHandle(newBounds);
        }

        public void OnResizeButtonCommit() {
            resizable.CommitVisualResize();
        }
    }
}
