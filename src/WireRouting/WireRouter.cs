/*
 * Routes orthogonal wires around rectangular blocks with an A*-style search. Each block is kept as
 * a BlockPointCloud of eight graph points: four border-offset corners, the wire start and end
 * points on the block edges, and one point just outside each of those. For a query, both clouds
 * are reset to their own edges. The start cloud is then linked to the end cloud through direct or
 * one-bend legs that miss both rectangles. The search expands SearchPoints by path cost plus
 * Manhattan distance to the end. The found path, or a three-leg fallback, is then stripped of
 * duplicate and collinear points.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace WireRouting
{
    public class WireRouter
    {
        /// <summary>
        /// Point clouds keyed by block id; AddBlock updates an existing entry in place instead of
        /// replacing it.
        /// </summary>
        private Dictionary<string, BlockPointCloud> blocks = new Dictionary<string, BlockPointCloud>();

        /// <summary>
        /// Clearance kept around every block, in the same units as the block rects; 15 by default.
        /// </summary>
        private readonly float border;

        /// <summary>
        /// Open set of the search, keyed by cost so far plus heuristic.
        /// </summary>
        private Heap<SearchPoint> fringe = new Heap<SearchPoint>(1024);
        /// <summary>
        /// Closed set keyed by the hash of a point's rounded position, so each position is expanded
        /// at most once per search.
        /// </summary>
        private HashSet<int> expandedSearchPoints = new HashSet<int>();
        private Dictionary<SearchPoint, SearchPoint> addToFringeLater = new Dictionary<SearchPoint, SearchPoint>();

        private Vector2 endPos;
        /// <summary>
        /// Reused across queries: GetWirePath returns this same list, so its contents are
        /// overwritten by the next query.
        /// </summary>
        private readonly List<Vector2> searchResult = new List<Vector2>(128);

        public IEnumerable<BlockPointCloud> BlockPointClouds
        {
            get { return blocks.Values; }
        }

        public WireRouter(float border = 15f)
        {
            this.border = border;
        }

        public void AddBlock(string id, string scopeId, Rect blockDims, float linkPointHeight)
        {
            if (blocks.ContainsKey(id))
            {
                // Updating an existing block also resets its graph to internal edges and clears
                // its end flag.
                blocks[id].UpdatePointCloud(scopeId, blockDims, linkPointHeight, border);
            }
            else
            {
                blocks[id] = new BlockPointCloud(id, scopeId, blockDims, linkPointHeight, border);
            }
        }

        public void RemoveBlock(string id)
        {
            blocks.Remove(id);
        }

        /// <summary>
        /// Both ids must already be added, because the dictionary lookups throw otherwise.
        /// </summary>
        public List<Vector2> GetWirePath(string startBlockId, string endBlockId)
        {
            BlockPointCloud start = blocks[startBlockId];
            BlockPointCloud end = blocks[endBlockId];

            // Unlinking first drops edges and the end flag left by an earlier query. Only then
            // does LinkTowards add fresh start-to-end edges and SetAsEnd mark the point where the
            // search stops.
            start.UnlinkFromOtherBlocks();
            end.UnlinkFromOtherBlocks();
         
            start.LinkTowards(end);
            end.SetAsEnd();

            SearchPoint startPoint = start.GetSearchStart();
            endPos = end.linkPointEnd.v2;

            DoSearch(startPoint);

            RemoveDuplicateLinePoints();
            return searchResult;
        }

        /// <summary>
        /// Compares the start block's wire start with the end block's wire end; points closer than
        /// 10 units count as too close.
        /// </summary>
        public bool AreEndPointsTooClose(string startBlockId, string endBlockId)
        {
            return blocks[startBlockId].AreEndPointsTooCloseTo(blocks[endBlockId]);
        }

        /// <summary>
        /// All shared search collections are cleared so each query starts fresh.
        /// </summary>
        private void DoSearch(SearchPoint startPoint)
        {
            searchResult.Clear();
            expandedSearchPoints.Clear();
            addToFringeLater.Clear();
            fringe.Clear();

            fringe.Push(startPoint, 0);

            while (fringe.Length > 0)
            {
                SearchPoint sp = fringe.Pop();

                // The goal is tested when a point is popped rather than pushed, so a path is
                // accepted only once it carries the best priority in the fringe.
                if (sp.gp.isEnd)
                {
                    SearchPrintResult(sp);
                    return;
                }

                // A position already expanded through a cheaper path is skipped.
                if (expandedSearchPoints.Contains(sp.GetHashCode()))
                {
                    continue;
                }

                expandedSearchPoints.Add(sp.GetHashCode());
                List<SearchPoint> validNext = sp.gp.Expand(sp);

                foreach (SearchPoint next in validNext)
                {
                    // Priority is accumulated path cost plus Manhattan distance to the end point.
                    fringe.Push(next, next.distance + SearchHeuristic(next.v2));
                }
            }

            // fallback start to end direct line
            Vector2 a = startPoint.v2;
            // Reached only when the fringe empties without reaching the end. It builds a step
            // path: horizontal to the midpoint x, vertical to the end's y, then on to the end.
            // Example: a=(0,0) and h=(100,40) give (0,0),(50,0),(50,40),(100,40).
            Vector2 h = endPos;

            searchResult.Add(a);
            searchResult.Add(new Vector2((a.x + h.x) / 2f, a.y));
            searchResult.Add(new Vector2((a.x + h.x) / 2f, h.y));
            searchResult.Add(h);
        }

        private float SearchHeuristic(Vector2 p)
        {
            return MathOnFloats.ManhattanDist(p, endPos);
        }

        /// <summary>
        /// Walks prev links from the end back to the start, then reverses the list so it runs from
        /// start to end.
        /// </summary>
        private void SearchPrintResult(SearchPoint p)
        {
            while (p != null)
            {
                searchResult.Add(p.v2);
                p = p.prev;
            };

            searchResult.Reverse();
        }

        /// <summary>
        /// The first pass drops points equal to their predecessor within Mathf.Approximately. The
        /// second drops interior points whose two neighbours share its x or its y, so that straight
        /// runs collapse. Example: (0,0),(5,0),(10,0),(10,8) becomes (0,0),(10,0),(10,8).
        /// </summary>
        private void RemoveDuplicateLinePoints()
        {
            List<int> idsToRemove = new List<int>();

            for (int i = 1; i < searchResult.Count; i++)
            {
                Vector2 curr = searchResult[i];


                if (Mathf.Approximately(curr.x, searchResult[i - 1].x) &&
                    Mathf.Approximately(curr.y, searchResult[i - 1].y))
                {
                    idsToRemove.Add(i);
                }
            }

            // Indices are removed from highest to lowest, so earlier removals don't shift indices
            // still pending.
            idsToRemove.Reverse();
            foreach (int id in idsToRemove)
            {
                searchResult.RemoveAt(id);
            }
            idsToRemove.Clear();

            // The first and last points are never candidates, so the path always keeps its
            // endpoints.
            for (int i = 1; i < searchResult.Count - 1; i++)
            {
                Vector2 curr = searchResult[i];


                if ((Mathf.Approximately(curr.x, searchResult[i - 1].x) && Mathf.Approximately(curr.x, searchResult[i + 1].x)) ||
                    (Mathf.Approximately(curr.y, searchResult[i - 1].y) && Mathf.Approximately(curr.y, searchResult[i + 1].y)))
                {
                    idsToRemove.Add(i);
                }
            }

            idsToRemove.Reverse();
            foreach (int id in idsToRemove)
            {
                searchResult.RemoveAt(id);
            }
        }
    }

    /// <summary>
    /// LineIntersection and SegmentIntersection pass their hit through the static currentHit, so
    /// each call overwrites the previous hit.
    /// </summary>
    static class MathOnFloats
    {
        /* for intersection routines */
        public  static Vector2 currentHit;

        public static float ManhattanDist(Vector2 a, Vector2 b)
        {
            return Mathf.Abs(a.x - b.x) + Mathf.Abs(a.y - b.y);
        }

        /// <summary>
        /// Intersects the infinite lines through both point pairs with the determinant form.
        /// Near-parallel lines (|det| below 0.01) report no hit and zero currentHit. Example:
        /// (0,0)-(2,2) against (0,2)-(2,0) gives det=-8, a=0, b=-4 and a hit at (1,1).
        /// </summary>
        public static bool LineIntersection(Vector2 a0, Vector2 a1, Vector2 b0, Vector2 b1)
        {
            float dxa = a0.x - a1.x;
            float dxb = b0.x - b1.x;
            float dya = a0.y - a1.y;
            float dyb = b0.y - b1.y;
            float det = dxa * dyb - dya * dxb;

            if (Mathf.Abs(det) < 0.01)
            {
                currentHit = Vector2.zero;
                return false;
            }

            float a = a0.x * a1.y - a0.y * a1.x;
            float b = b0.x * b1.y - b0.y * b1.x;
            float x = (a * dxb - b * dxa) / det;
            float y = (a * dyb - b * dya) / det;

            currentHit = new Vector2(x, y);
            return true;
        }

        /* altered line intersection routine to answer the problem whether or not two segments intersect */
        public static bool SegmentIntersection(Vector2 a0, Vector2 a1, Vector2 b0, Vector2 b1)
        {
            // The line hit lies on a segment when it is no farther from either endpoint than the
            // segment's own length. Squared lengths avoid square roots, and both segments are
            // checked in turn.
            bool intersect = LineIntersection(a0, a1, b0, b1);
            if (!intersect)
                return false;

            Vector2 tmp;
            tmp.x = a0.x - a1.x;
            tmp.y = a0.y - a1.y;
            float distanceSquared = Vector2.SqrMagnitude(tmp);

            tmp.x = currentHit.x - a0.x;
            tmp.y = currentHit.y - a0.y;
            if (Vector2.SqrMagnitude(tmp) > distanceSquared)
                return false;

            tmp.x = currentHit.x - a1.x;
            tmp.y = currentHit.y - a1.y;
            if (Vector2.SqrMagnitude(tmp) > distanceSquared)
                return false;

            tmp.x = b0.x - b1.x;
            tmp.y = b0.y - b1.y;
            distanceSquared = Vector2.SqrMagnitude(tmp);

            tmp.x = currentHit.x - b0.x;
            tmp.y = currentHit.y - b0.y;
            if (Vector2.SqrMagnitude(tmp) > distanceSquared)
                return false;

            tmp.x = currentHit.x - b1.x;
            tmp.y = currentHit.y - b1.y;
            if (Vector2.SqrMagnitude(tmp) > distanceSquared)
                return false;

            return true;
        }

        public static bool RectSegmentIntersects(Rect r, Vector2 a, Vector2 b)
        {
            // An endpoint inside the rect counts as intersecting, with no segment test.
            if (r.Contains(a))
                return true;
            if (r.Contains(b))
                return true;

            corners[0].x = r.xMin;
            corners[0].y = r.yMin;
            corners[1].x = r.xMin;
            corners[1].y = r.yMax;

            if (SegmentIntersection(corners[0], corners[1], a, b))
                return true;

            corners[3].x = r.xMax;
            corners[3].y = r.yMax;

            if (SegmentIntersection(corners[0], corners[3], a, b))
                return true;

            corners[2].x = r.xMax;
            corners[2].y = r.yMin;

            if (SegmentIntersection(corners[2], corners[3], a, b))
                return true;

            if (SegmentIntersection(corners[1], corners[2], a, b))
                return true;

            return false;
        }

        /** only works for Axis-aligned segments, breaks on non-axis-aligned ones :( */
        public static bool RectSegmentAAIntersects(Rect r, Vector2 a, Vector2 b)
        {
            if (r.Contains(a))
                return true;
            if (r.Contains(b))
                return true;
            // Rejects only segments lying wholly left, right, above or below the rect. Example:
            // rect x 0..10, y 0..10 against segment (-5,5)-(15,5) passes all four checks and
            // returns true.
            if (r.xMin > a.x && r.xMin > b.x)
                return false;
            if (r.xMax < a.x && r.xMax < b.x)
                return false;
            if (r.yMin > a.y && r.yMin > b.y)
                return false;
            if (r.yMax < a.y && r.yMax < b.y)
                return false;

            return true;
        }

        /// <summary>
        /// Scratch storage shared by every RectSegmentIntersects call.
        /// </summary>
        private static Vector2[] corners = new Vector2[4];

    }

    /// <summary>
    /// Indices: 0 is the wire start on the right edge and 1 the point just outside it. 7 is the
    /// wire end on the left edge and 6 the point just outside it. 2 to 5 are the border-offset
    /// corners.
    /// </summary>
    public class BlockPointCloud
    {
        public readonly string id;
        public string scopeId;

        public Rect rect { get; private set; }

        /// <summary>
        /// True while edges to other blocks may exist; when false, UnlinkFromOtherBlocks skips the
        /// rebuild.
        /// </summary>
        bool isLinkedToOtherBlocks;

        GraphPoint[] corners = new GraphPoint[8];

        public BlockPointCloud(string id, string scopeId, Rect blockDims, float linkPointHeight, float border)
        {
            this.id = id;

            for (int i = 0; i < 8; i++)
            {
                corners[i] = new GraphPoint(0, 0);
            }
            // Starts true so that the UpdatePointCloud call below builds the internal edges.
            isLinkedToOtherBlocks = true;
            UpdatePointCloud(scopeId, blockDims, linkPointHeight, border);
        }

        public Vector2 wireStartPos
        {
            get { return linkPointStart.v2; }
        }

        public Vector2 wireEndPos
        {
            get { return linkPointEnd.v2; }
        }

        internal GraphPoint linkPointStart
        {
            get { return corners[0]; }
        }

        internal GraphPoint linkPointEnd
        {
            get { return corners[7]; }
        }

        /// <summary>
        /// Example: rect x 100..200, y 50..90, linkPointHeight 20 and border 15 give wire start
        /// (200,70), its outer point (215,70), wire end (100,70) and its outer point (85,70). The
        /// corners sit at x 85 or 215 and y 35 or 105.
        /// </summary>
        public void UpdatePointCloud(string scopeId, Rect blockDims, float linkPointHeight, float border)
        {
            this.scopeId = scopeId;
            rect = blockDims;

            // Whatever the constant names say, index 5 ends at (xMin-border, yMin-border), 4 at
            // (xMin-border, yMax+border), 2 at (xMax+border, yMax+border) and 3 at (xMax+border,
            // yMin-border).
            const int TOP_LEFT = 5;
            const int BOT_LEFT = 4;
            const int TOP_RIGHT = 2;
            const int BOT_RIGHT = 3;

            corners[TOP_LEFT].x = rect.xMin - border;
            corners[TOP_LEFT].y = rect.yMin - border;
            corners[BOT_LEFT].x = rect.xMin - border;
            corners[BOT_LEFT].y = rect.yMax + border;
            corners[TOP_RIGHT].x = rect.xMax + border;
            corners[TOP_RIGHT].y = rect.yMax + border;
            corners[BOT_RIGHT].x = rect.xMax + border;
            corners[BOT_RIGHT].y = rect.yMin - border;

            float wireHeight = rect.yMin + linkPointHeight;

            corners[6].x = rect.xMin - border;
            corners[6].y = wireHeight;
            corners[7].x = rect.xMin;
            corners[7].y = wireHeight;
            corners[0].x = rect.xMax;
            corners[0].y = wireHeight;
            corners[1].x = rect.xMax + border;
            corners[1].y = wireHeight;

            // Rebuilds the edges for the new positions and clears the end flag.
            UnlinkFromOtherBlocks();
        }

        public void SetAsEnd()
        {
            linkPointEnd.isEnd = true;
        }

        internal SearchPoint GetSearchStart()
        {
            return new SearchPoint(linkPointStart, null);
        }

        public bool AreEndPointsTooCloseTo(BlockPointCloud other)
        {
            // Compares squared distance against 10*10 to avoid a square root. Example: points 6
            // and 8 units apart on x and y are exactly 10 apart and so not too close.
            return (linkPointStart.v2 - other.linkPointEnd.v2).sqrMagnitude < 10*10;
        }

        public void UnlinkFromOtherBlocks()
        {
            // The end flag is cleared even when the edges are left alone.
            linkPointEnd.isEnd = false;
            if (!isLinkedToOtherBlocks)
            {
                return;
            }

            for (int i = 0; i < 8; i++)
            {
                corners[i].Unlink();
            }

            LinkInternalGraph();
        }

        /// <summary>
        /// Edges are one-way: 0→1 leaves the wire start, 6→7 enters the wire end, 1 fans out to
        /// corners 2 and 3, and corners 4 and 5 feed 6. The corner pairs 2-3, 2-4, 3-5 and 4-5 link
        /// both ways.
        /// </summary>
        private void LinkInternalGraph()
        {
            isLinkedToOtherBlocks = false;
            corners[0].Add(corners[1]);
            corners[6].Add(corners[7]);

            // clock wise, top to wires
            corners[1].Add(corners[2]);
            corners[1].Add(corners[3]);
            corners[4].Add(corners[6]);
            corners[5].Add(corners[6]);

            // counter clock wise, top to bot
            corners[2].Add(corners[3]);
            corners[3].Add(corners[2]);
            corners[2].Add(corners[4]);
            corners[4].Add(corners[2]);
            corners[5].Add(corners[3]);
            corners[3].Add(corners[5]);
            corners[5].Add(corners[4]);
            corners[4].Add(corners[5]);
        }

        /// <summary>
        /// Adds edges from this block's points 1 to 5 toward the other block's points 6 down to 2,
        /// never the reverse. Aligned pairs get a direct edge. Other pairs get up to two one-bend
        /// routes through a new point, horizontal-first and vertical-first, each kept only if no
        /// leg hits either rect.
        /// </summary>
        public void LinkTowards(BlockPointCloud other)
        {
            isLinkedToOtherBlocks = true;
            other.isLinkedToOtherBlocks = true;

            for (int i = 1; i <= 5; i++)
            {
                for (int o = 6; o >= 2; o--)
                {
                    // Exact float comparison works here because every coordinate has been rounded
                    // to a whole number.
                    if (corners[i].x == other.corners[o].x || corners[i].y == other.corners[o].y)
                    {
                        if (CanPathDirectWire(this.rect, other.rect, corners[i].v2, other.corners[o].v2))
                        {
                            corners[i].Add(other.corners[o]);
                        }
                    }
                    else
                    {
                        GraphPoint p0 = new GraphPoint(other.corners[o].x, corners[i].y);
                        if (CanPathDirectWire(rect, other.rect, corners[i].v2, p0.v2, other.corners[o].v2))
                        {
                            corners[i].Add(p0);
                            p0.Add(other.corners[o]);
                        }

                        GraphPoint p1 = new GraphPoint(corners[i].x, other.corners[o].y);
                        if (CanPathDirectWire(rect, other.rect, corners[i].v2, p1.v2, other.corners[o].v2))
                        {
                            corners[i].Add(p1);
                            p1.Add(other.corners[o]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks both legs, start to mid and mid to end, against both rects; an ignore flag skips
        /// the test against its rect.
        /// </summary>
        private static bool CanPathDirectWire(Rect a, Rect b, Vector2 start, Vector2 mid, Vector2 end, bool ignoreStart = false, bool ignoreEnd = false)
        {
            return (ignoreStart || !(MathOnFloats.RectSegmentAAIntersects(a, start, mid) || MathOnFloats.RectSegmentAAIntersects(a, end, mid))) &&
                (ignoreEnd || !(MathOnFloats.RectSegmentAAIntersects(b, start, mid) || MathOnFloats.RectSegmentAAIntersects(b, end, mid)));
        }

        private static bool CanPathDirectWire(Rect a, Rect b, Vector2 start, Vector2 end, bool ignoreStart = false, bool ignoreEnd = false)
        {
            return (ignoreStart || !(MathOnFloats.RectSegmentAAIntersects(a, start, end))) && (ignoreEnd || !(MathOnFloats.RectSegmentAAIntersects(b, start, end)));
        }
    }

    /// <summary>
    /// One node of a search path: a graph point, the link to its predecessor, and the cost
    /// accumulated along that path.
    /// </summary>
    class SearchPoint
    {
        public SearchPoint prev;
        public GraphPoint gp;

        public SearchPoint(Vector2 p, SearchPoint prev)
        {
            gp = new GraphPoint(p);
            this.prev = prev;
            ComputeDistance();
        }

        public SearchPoint(GraphPoint gp, SearchPoint prev)
        {
            this.gp = gp;
            this.prev = prev;
            ComputeDistance();
        }

        public Vector2 v2
        {
            get { return gp.v2; }
        }

        public float distance { get; private set; }

        private int segmentCount = 0;

        /// <summary>
        /// Each step costs its Manhattan length plus 5. A step that changes x adds 5 per segment so
        /// far, and one that keeps x adds 100 minus that. Example: from (0,0), a step to (30,0) is
        /// segment 1 and costs 40; a further step to (30,20) costs 20+5+100-10, for 155 in total.
        /// </summary>
        private void ComputeDistance()
        {
            const float cost = 5f;
            if (prev == null)
            {
                distance = 0f;
                segmentCount = 0;
                return;
            }

            segmentCount = prev.segmentCount + 1;
            distance = prev.distance + MathOnFloats.ManhattanDist(v2, prev.v2) + cost;
            if (v2.x != prev.v2.x)
            {
                distance += segmentCount * cost;
            }
            else {
				distance += 100 - segmentCount * cost;
            }
        }

        public bool Equals(SearchPoint other)
        {
            return Mathf.Approximately(v2.x, other.v2.x) && Mathf.Approximately(v2.y, other.v2.y);
        }

        public bool Equals(Vector2 other)
        {
            return Mathf.Approximately(v2.x, other.x) && Mathf.Approximately(v2.y, other.y);
        }

        public override int GetHashCode()
        {
            // Built from truncated coordinates; the router uses this value alone to decide which
            // positions were already expanded.
            return ((int) v2.x * 666013) + ((int) v2.y % 666013);
        }
    }

    /// <summary>
    /// Node of the routing graph holding its outgoing edges; both constructors and the x/y setters
    /// round coordinates to whole numbers.
    /// </summary>
    class GraphPoint
    {
        public Vector2 v2;

        public List<GraphPoint> next;

        public bool isEnd;

        public string id;

        public GraphPoint(Vector2 v2, string id="", bool isEnd = false)
        {
            this.v2 = new Vector2(Mathf.Round(v2.x), Mathf.Round(v2.y));
            this.next = new List<GraphPoint>(8);
            this.isEnd = isEnd;
            this.id = id;
        }

        public GraphPoint(float x, float y, string id = null, bool isEnd = false)
        {
            this.x = x;
            this.y = y;
            this.next = new List<GraphPoint>(8);
            this.isEnd = isEnd;
            this.id = id;
        }

        public float x
        {
            get { return v2.x; }
            set { v2.x = Mathf.Round(value); }
        }

        public float y
        {
            get { return v2.y; }
            set { v2.y = Mathf.Round(value); }
        }

        /// <summary>
        /// Clears only this point's outgoing edges; edges from other points into it are untouched.
        /// </summary>
        public void Unlink()
        {
            next.Clear();
        }

        public void Add(GraphPoint other)
        {
            next.Add(other);
        }

        public bool Equals(GraphPoint other)
        {
            return Mathf.Approximately(v2.x, other.x) && Mathf.Approximately(v2.y, other.y);
        }

        public bool Equals(Vector2 other)
        {
            return Mathf.Approximately(v2.x, other.x) && Mathf.Approximately(v2.y, other.y);
        }

        /// <summary>
        /// Wraps each neighbour in a new SearchPoint whose cost is computed from parent at
        /// creation; the GraphPoint itself is shared, not copied.
        /// </summary>
        public List<SearchPoint> Expand(SearchPoint parent)
        {
            List<SearchPoint> expansion = new List<SearchPoint>();
            foreach (GraphPoint next in next)
            {
                expansion.Add(new SearchPoint(next, parent));
            }
            return expansion;
        }
    }
}
