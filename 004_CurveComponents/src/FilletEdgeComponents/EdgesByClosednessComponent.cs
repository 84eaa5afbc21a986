/*
 * Splits a brep's edges into closed and open groups and outputs duplicated curves with their edge
 * indices. Without the tangency flag, each edge is judged alone by whether its ends meet. With the
 * flag, edges that close on themselves tangentially are set aside first. The remaining edges are
 * then chained: Link tests whether one edge continues another at the document's distance and angle
 * tolerances, and Links is an immutable chain that a backtracking search grows into a loop. Edges
 * in a chain that closes are output as closed, and all others as open.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FilletEdgeComponents
{
    public sealed class EdgesByClosednessComponent : GH_Component
    {
        public EdgesByClosednessComponent() : base("Closed Edges", "EdgesCls",
            "Select closed edges.", "Surface", "Util")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("Brep", "B", "Brep for edge extraction", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Tangency", "T", "If true, consecutive tangent edges will be taken into account.", GH_ParamAccess.item, false);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Closed", "C", "Closed edge curves", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Closed Indices", "Ci", "Closed edge indices.", GH_ParamAccess.list);
            pManager.AddCurveParameter("Open", "O", "Open edge curves.", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Open Indices", "Oi", "Open edge indices.", GH_ParamAccess.list);
        }

        protected override System.Drawing.Bitmap Icon { get { 
                return CurveComponents.Properties.Resources.EdgesByClosedness_24x24; } }
        public override Guid ComponentGuid => new Guid("{70905BE1-E22F-4FA8-B9AE-E119D417904F}");
        public override GH_Exposure Exposure => GH_Exposure.hidden;

        protected override void SolveInstance(IGH_DataAccess access)
        {
            Brep brep = null;
            bool consecutiveTangency = false;

            if (!access.GetData(0, ref brep))
                return;

            if (brep == null)
                return;

            if (!access.GetData(1, ref consecutiveTangency))
                return;


            double tolerance = DocumentTolerance();
            double angleTolerance = DocumentAngleTolerance();

            if (!consecutiveTangency)
            {
                List<BrepEdge> edges0 = new List<BrepEdge>();
                List<BrepEdge> edges1 = new List<BrepEdge>();

                foreach (var edge in brep.Edges)
                {
                    var link = new Link(edge);
                    // An edge counts as closed when its end meets its own start within tolerance,
                    // whatever the tangents, so this branch counts only single edges that close
                    // on themselves.
                    if (link.Point0.DistanceTo(link.Point1) <= tolerance)
                        edges0.Add(edge);
                    else
                        edges1.Add(edge);
                }

                // Outputs 0 and 1 line up item by item, as do outputs 2 and 3, because each pair
                // is built from the same list in the same order.
                access.SetDataList(0, edges0.ConvertAll(edge => edge.DuplicateCurve()));
                access.SetDataList(1, edges0.ConvertAll(edge => edge.EdgeIndex));

                access.SetDataList(2, edges1.ConvertAll(edge => edge.DuplicateCurve()));
                access.SetDataList(3, edges1.ConvertAll(edge => edge.EdgeIndex));
            }
            else
            {
                var chains = new List<Link>(brep.Edges.Count);

                var edges0 = new List<Link>();
                for (int edgeIndex = 0; edgeIndex < brep.Edges.Count; edgeIndex++)
                {
                    var link = new Link(brep.Edges[edgeIndex]);
                    // Passing a link to itself tests whether its end meets its own start with
                    // matching tangents. Chain candidates get a fresh Link so each one starts
                    // unreversed.
                    if (link.Continues(link, tolerance, angleTolerance))
                        edges0.Add(link);
                    else
                        chains.Add(new Link(brep.Edges[edgeIndex]));
                }

                var edges1 = new List<Link>();

                // primers holds the edges not yet placed in a group. Each pass removes at least
                // its starting link, so the loop ends.
                Links primers = new Links(chains);
                while (primers.Count > 0)
                {
                    // This edge already failed the self-closing test, and no other edge is left to
                    // join it, so it cannot close.
                    if (primers.Count == 1)
                    {
                        // We're left with the last edge, which should be an open chain
                        edges1.Add(primers.First);
                        break;
                    }

                    // The pool excludes the starting link, so the search cannot append it again.
                    var first = primers.First;
                    var pool = primers.Pop(first);

                    var loop = new Links(first);
                    // Example: a circle split into arcs A and B, with first = A and pool = [B]. B
                    // continues A's end, so the chain becomes [A, B]. A then continues B's end, so
                    // the chain closes, and both arcs leave primers as closed edges.
                    loop = loop.GrowLoop(pool, tolerance, angleTolerance);
                    foreach (var link in loop.All)
                    {
                        primers = primers.Pop(link);
                    }

                    // If no closing chain is found, GrowLoop returns the one-link chain it started
                    // from. Only that starting edge is classed as open, and the other edges remain
                    // in primers for later passes.
                    if (loop.IsClosedLoop(tolerance, angleTolerance))
                        edges0.AddRange(loop.All);
                    else
                        edges1.AddRange(loop.All);
                }

                access.SetDataList(0, edges0.ConvertAll(link => link.Edge.DuplicateCurve()));
                access.SetDataList(1, edges0.ConvertAll(link => link.Edge.EdgeIndex));

                access.SetDataList(2, edges1.ConvertAll(link => link.Edge.DuplicateCurve()));
                access.SetDataList(3, edges1.ConvertAll(link => link.Edge.EdgeIndex));
            }
        }

        /// <summary>
        /// Caches an edge's end points and tangents. Reversed swaps which end counts as the start
        /// and negates the tangents, so the tangents still point along the direction of travel.
        /// </summary>
        public sealed class Link
        {
            private readonly Point3d _point0, _point1;
            private readonly Vector3d _tangent0, _tangent1;

            public Link(BrepEdge edge)
            {
                Edge = edge ?? throw new ArgumentNullException(nameof(edge));
                _point0 = edge.PointAtStart;
                _point1 = edge.PointAtEnd;
                _tangent0 = edge.TangentAtStart;
                _tangent1 = edge.TangentAtEnd;
                Reversed = false;
            }

            public BrepEdge Edge { get; }

            public bool Reversed { get; private set; }

            public Point3d Point0 => Reversed ? _point1 : _point0;
            public Point3d Point1 => Reversed ? _point0 : _point1;

            public Vector3d Tangent0 => Reversed ? -_tangent1 : _tangent0;
            public Vector3d Tangent1 => Reversed ? -_tangent0 : _tangent1;

            /// <summary>
            /// Tests whether this link starts where the given link ends, with tangents inside
            /// angleTolerance, trying this link reversed first. Reversed is left at whichever
            /// orientation matched, so in GrowLoop the next link attaches at the right end. On
            /// failure, Reversed ends false.
            /// </summary>
            public bool Continues(Link link, double tolerance, double angleTolerance)
            {
                Reversed = true;
                if (IsG1(link.Point1, Point0, link.Tangent1, Tangent0, tolerance, angleTolerance))
                    return true;

                Reversed = false;
                if (IsG1(link.Point1, Point0, link.Tangent1, Tangent0, tolerance, angleTolerance))
                    return true;

                return false;
            }

            /// <summary>
            /// Both the gap between the points and the angle between the tangents must be within
            /// tolerance. A value exactly at the tolerance counts as a match.
            /// </summary>
            private static bool IsG1(Point3d p0, Point3d p1, Vector3d t0, Vector3d t1, double tol, double angTol)
            {
                if (p0.DistanceTo(p1) > tol)
                    return false;

                if (Vector3d.VectorAngle(t0, t1) > angTol)
                    return false;

                return true;
            }
        }

        /// <summary>
        /// Push and Pop return new chains and leave this one unchanged, so GrowLoop can backtrack
        /// by simply dropping a failed branch.
        /// </summary>
        public sealed class Links
        {
            private readonly Link[] _array;
            public Links(Link link) : this(new[] { link })
            {
                if (link == null)
                    throw new ArgumentNullException(nameof(link));
            }
            public Links(IEnumerable<Link> links) : this(links.ToArray())
            {
                foreach (var link in _array)
                    if (link == null)
                        throw new ArgumentNullException(nameof(links));
            }

            private Links(Link[] array)
            {
                _array = array;
                Count = array.Length;
            }

            public int Count { get; }

            public int[] Indices
            {
                get
                {
                    if (_array == null || _array.Length == 0)
                        return new int[0];

                    var indices = new int[_array.Length];
                    for (int i = 0; i < _array.Length; i++)
                        indices[i] = _array[i].Edge.EdgeIndex;

                    return indices;
                }
            }

            public IEnumerable<Link> All { get { foreach (var l in _array) yield return l; } }

            public Links Push(Link link)
            {
                if (link == null)
                    throw new ArgumentNullException(nameof(link));

                if (Count == 0)
                    return new Links(new[] { link });

                var tmp = new Link[Count + 1];
                Array.Copy(_array, tmp, Count);
                tmp[Count] = link;
                return new Links(tmp);
            }
            /// <summary>
            /// Matches by object reference, not by edge. If the link is absent or the chain is
            /// empty, the same instance is returned.
            /// </summary>
            public Links Pop(Link link)
            {
                if (Count == 0)
                    return this;

                int found = -1;
                for (int i = 0; i < _array.Length; i++)
                {
                    if (ReferenceEquals(link, _array[i]))
                    {
                        found = i;
                        break;
                    }
                }

                if (found < 0)
                    return this;

                var arr = new Link[Count - 1];
                int item = 0;
                for (int i = 0; i < _array.Length; i++)
                {
                    if (i != found)
                        arr[item++] = _array[i];
                }

                return new Links(arr);
            }

            public Link First
            {
                get
                {
                    if (Count == 0)
                        throw new InvalidOperationException("Chain is empty.");

                    return _array[0];
                }
            }

            public Link Last
            {
                get
                {
                    if (Count == 0)
                        throw new InvalidOperationException("Chain is empty.");

                    return _array[_array.Length - 1];
                }
            }

            /// <summary>
            /// Continues can flip First's orientation, so this check can change First.Reversed. For
            /// a one-link chain, First and Last are the same object.
            /// </summary>
            public bool IsClosedLoop(double tolerance, double angleTolerance)
            {
                if (Count == 0)
                    return false;

                return First.Continues(Last, tolerance, angleTolerance);
            }

            /// <summary>
            /// Depth-first search: each pool link that continues Last is appended, and the search
            /// recurses with that link removed from the pool. The first chain that closes is
            /// returned. If no branch closes, the unchanged chain is returned.
            /// </summary>
            public Links GrowLoop(Links pool, double tolerance, double angleTolerance)
            {
                if (Count == 0)
                    throw new InvalidOperationException("This method requires at least a single link.");

                if (IsClosedLoop(tolerance, angleTolerance))
                    return this;

                foreach (Link link in pool.All)
                {
                    if (link.Continues(Last, tolerance, angleTolerance))
                    {
                        Links newPool = pool.Pop(link);
                        Links newLoop = Push(link);
                        newLoop = newLoop.GrowLoop(newPool, tolerance, angleTolerance);
                        if (newLoop.IsClosedLoop(tolerance, angleTolerance))
                            return newLoop;
                    }
                }
                return this;
            }
        }
    }
}
