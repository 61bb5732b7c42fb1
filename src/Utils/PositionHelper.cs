/*
 * Converts points between touch, screen, world and local spaces. Screen and world conversions use
 * Camera.main, and canvas-relative depth uses AppManager.ProgrammingBlockCanvas. The rect helpers
 * build or grow rectangles from corner arrays.
 */
using UnityEngine;
using Managers;

namespace Utils
{
    public static class PositionHelper
    {
        public static Vector3 GetTouchPosition(int id = 0)
        {
            // Stays zero when there is neither a touch nor a mouse.
            Vector3 result = Vector3.zero;

            if (Input.touchCount > 0)
            {
                // An id beyond the touch count falls back to the first touch; with two touches, id
                // 3 reads touch 0.
                id = id >= Input.touchCount ? 0 : id;
                result = Input.GetTouch(id).position;
            }
            else if (Input.mousePresent)
            {
                result = Input.mousePosition;
            }

            return result;
        }

        public static Vector3 GetPointRelativeToOtherTransform(Vector3 point, Transform current, Transform other)
        {
            // Maps the point from current's local space to world space and then into other's local
            // space. The vector version below ignores position but keeps rotation and scale.
            Vector3 pointInUniverseSpace = current.TransformPoint(point);
            return other.InverseTransformPoint(pointInUniverseSpace);
        }

        public static Vector3 GetVectorRelativeToOtherTransform(Vector3 v, Transform current, Transform other)
        {
            return other.InverseTransformVector(current.TransformVector(v));
        }

        public static Vector3 WorldToScreenPoint(Vector3 p)
        {
            return Camera.main.WorldToScreenPoint(p);
        }

        public static Vector3 ScreenToWorldPoint(Vector3 p)
        {
            return Camera.main.ScreenToWorldPoint(p);
        }

        public static Rect RectTransformRectOnScreen(RectTransform t)
        {
            // GetWorldCorners fills the corners in the order bottom-left, top-left, top-right,
            // bottom-right, so indexes 0 and 2 are opposite corners. Abs keeps the width and
            // height positive.
            Vector3[] corners = new Vector3[4];
            t.GetWorldCorners(corners);
            Vector3 bottomLeft = WorldToScreenPoint(corners[0]);
            Vector3 topRight = WorldToScreenPoint(corners[2]);
            return new Rect(bottomLeft.x, bottomLeft.y, Mathf.Abs(bottomLeft.x - topRight.x), Mathf.Abs(bottomLeft.y - topRight.y));
        }

        public static Vector2 GetScreenToRectTransformPoint(Vector2 screenPos, RectTransform trans)
        {
            var localPoint = new Vector2();
            RectTransformUtility.ScreenPointToLocalPointInRectangle(trans, screenPos, Camera.main, out localPoint);
            return localPoint;
        }

        public static void AdjustLocalPositionZ(this Transform transform, float zPosition)
        {
            var pos = transform.localPosition;
            pos.z = zPosition;
            transform.localPosition = pos;
        }

        public static void AdjustLocalPositionRelativeToCanvas(Transform transform, float zPosition)
        {
            Transform canvasTransform = AppManager.ProgrammingBlockCanvas;
            // The position is expressed in canvas space, z is set there, and the result is mapped
            // back into the parent's local space, so transform must have a parent.
            Vector3 adjustedPosition = canvasTransform.InverseTransformPoint(transform.position);
            adjustedPosition.z = zPosition;
            transform.localPosition = transform.parent.InverseTransformPoint(canvasTransform.TransformPoint(adjustedPosition));
        }

        public static void ExpandRectToAccommodateRect(ref Rect bounds, Rect other)
        {
            // Grows bounds to the union of both rects; for example, (0,0)-(10,10) with
            // (5,-2)-(12,8) becomes (0,-2)-(12,10).
            bounds.xMin = Mathf.Min(bounds.xMin, other.xMin);
            bounds.yMin = Mathf.Min(bounds.yMin, other.yMin);
            bounds.xMax = Mathf.Max(bounds.xMax, other.xMax);
            bounds.yMax = Mathf.Max(bounds.yMax, other.yMax);
        }

        public static Rect WorldCornersToRect(Vector3[] worldCorners)
        {
            // Uses corners 0 and 2 in the GetWorldCorners order and drops z.
            return Rect.MinMaxRect(worldCorners[0].x, worldCorners[0].y, worldCorners[2].x, worldCorners[2].y);
        }
    }
}
