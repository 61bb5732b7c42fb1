/*
 * Static geometry helpers: quadratic Bezier evaluation and its inverse, Manhattan distance, line
 * and segment intersection built on one shared line solver, a rectangle-versus-segment test built
 * on the segment test, and a per-component Vector3 comparison.
 */
using System;
using UnityEngine;

public static partial class MathUtil
{

    #region Bezier

    /// <summary>
    /// Scratch buffer reused by every RectSegmentIntersects call instead of allocating corners each
    /// time.
    /// </summary>
    static Vector2[] corners = new Vector2[4];

    public static float Bezier3(float p0, float p1, float p2, float t)
    {
        t = Mathf.Clamp01(t);
        // Expanded form of (1-t)^2 p0 + 2t(1-t) p1 + t^2 p2; e.g. 0, 1, 0 at t 0.5 gives -0.5 + 1
        // = 0.5.
        return t * t * (p2 - 2f * p1 + p0) + t * 2f * (p1 - p0) + p0;
    }

    public static float InvBezier3(float p0, float p1, float p2, float k)
    {
        float a = p2 - 2f * p1 + p0, b = 2f * (p1 - p0), c = p0 - k;
        // Solves a t^2 + b t + c = 0 with c = p0 - k, unclamped; e.g. 0, 1, 0 and k 0.5 give a -2,
        // b 2, c -0.5, discriminant 0, t 0.5. A zero a divides by zero and a negative discriminant
        // gives NaN.
        return (-b + Mathf.Sqrt(b * b - 4f * a * c)) / (2f * a);
    }

    #endregion

    #region Wire

	public static float ManhattanDist(Vector2 a, Vector2 b)
    {
        return Mathf.Abs(a.x - b.x) + Mathf.Abs(a.y - b.y);
    }

    #endregion

    #region Collisions

    /// <summary>
    /// Intersects the unbounded lines through a0-a1 and b0-b1. Parallel lines, and a line given by
    /// two equal points, give false and hit = default.
    /// </summary>
    public static bool LineIntersection(Vector2 a0, Vector2 a1, Vector2 b0, Vector2 b1, out Vector2 hit)
    {
        Vector2 da = a1 - a0, db = b1 - b0;
        // 2D cross product of the directions; zero means parallel or degenerate.
        float denominator = da.x * db.y - da.y * db.x;
        if (denominator == 0f)
        {
            hit = default(Vector2);
            return false;
        }

        // t is the parameter along a; e.g. a (0,0)-(2,0) and b (1,-1)-(1,1) give denominator 4, t
        // 0.5, hit (1,0).
        float t = ((b0.x - a0.x) * db.y - (b0.y - a0.y) * db.x) / denominator;
        hit = a0 + t * da;
        return true;
    }

    public static bool SegmentIntersection(Vector2 a0, Vector2 a1, Vector2 b0, Vector2 b1, out Vector2 hit)
    {
        bool intersection = LineIntersection(a0, a1, b0, b1, out hit);
        if (!intersection)
            return false;

        float distA = Vector2.SqrMagnitude(a0 - a1);
        // A collinear hit lies on the segment, endpoints included, exactly when neither endpoint
        // is farther from it than the segment's length, compared squared.
        if ((Vector2.SqrMagnitude(hit - a0) > distA) || (Vector2.SqrMagnitude(hit - a1) > distA))
            return false;

        float distB = Vector2.SqrMagnitude(b0 - b1);
        if ((Vector2.SqrMagnitude(hit - b0) > distB) || (Vector2.SqrMagnitude(hit - b1) > distB))
            return false;

        return true;
    }

    public static bool LineSegmentIntersection(Vector2 a0, Vector2 a1, Vector2 b0, Vector2 b1, out Vector2 hit)
    {
        bool intersection = LineIntersection(a0, a1, b0, b1, out hit);
        if (!intersection)
            return false;

        // Only b is bounded here; line a stays infinite.
        float distB = Vector2.SqrMagnitude(b0 - b1);
        if ((Vector2.SqrMagnitude(hit - b0) > distB) || (Vector2.SqrMagnitude(hit - b1) > distB))
            return false;

        return true;
    }

    public static bool RectSegmentIntersects(Rect r, Vector2 a, Vector2 b)
    {
        if (r.Contains(a))
            return true;

        if (r.Contains(b))
            return true;

        corners[0] = new Vector2(r.xMin, r.yMin);
        corners[1] = new Vector2(r.xMin, r.yMax);
        corners[2] = new Vector2(r.xMax, r.yMin);
        corners[3] = new Vector2(r.xMax, r.yMax);

        Vector2 hit;
        // Tests the left edge, the right edge and both diagonals against the segment.
        if (SegmentIntersection(corners[0], corners[1], a, b, out hit)) return true;
        if (SegmentIntersection(corners[2], corners[3], a, b, out hit)) return true;
        if (SegmentIntersection(corners[0], corners[3], a, b, out hit)) return true;
        if (SegmentIntersection(corners[1], corners[2], a, b, out hit)) return true;

        return false;
    }

    #endregion

    public static bool Approximately(Vector3 a, Vector3 b)
    {
        if (Mathf.Approximately(a.x, b.x) && Mathf.Approximately(a.y, b.y) && Mathf.Approximately(a.z, b.z))
        {
            return true;            
        }
        return false;
    }
}
