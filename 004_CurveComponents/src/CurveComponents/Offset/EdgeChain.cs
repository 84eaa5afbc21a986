/*
 * Holds an ordered list of straight edges that trace an offset outline, and runs the steps that
 * sort that outline out. The offset component fills the chain edge by edge, cuts every edge where
 * it crosses another, classifies each edge against the base polyline, and finally splits the chain
 * into sub-chains that are each turned into a polyline. All of these steps work on the same
 * private edge list and rely on consecutive edges meeting end to start. AddToRhino writes a
 * colour-coded view of the edges into the active Rhino document.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;

namespace CurveComponents.Offset
{
    public class EdgeChain
    {
        public int Count => _edges.Count;

        /// <summary>
        /// These four properties index the first and last edge, so they need a chain that is not
        /// empty.
        /// </summary>
        public Point3d PointAtStart => _edges[0].Node0.Point;
        public Point3d PointAtEnd => _edges[Count - 1].Node1.Point;

        public NodeType TypeAtStart => _edges[0].Node0.Type;
        public NodeType TypeAtEnd => _edges[Count - 1].Node1.Type;

        public bool IsClosed
        {
            get
            {
                // A single edge cannot close on itself; a chain of two or more edges counts as
                // closed when it ends within CoincidenceTolerance of its start.
                if (Count < 2) { return false; }
                return PointAtStart.DistanceTo(PointAtEnd) < Node.CoincidenceTolerance;
            }
        }

        public bool ContainsInvalidEdges
        {
            get
            {
                foreach (Edge edge in _edges)
                    if (edge.Validity != EdgeValidity.Valid)
                        return true;
                return false;
            }
        }

        public void AddEdge(Edge segment)
        {
            _edges.Add(segment);
        }

        public void ShatterSegments()
        {
            if (_edges.Count < 2) { return; }

            // Find intersections.
            var inters = new List<List<double>>();
            for (int i = 0; i < _edges.Count; i++)
            {
                inters.Add(new List<double>());
            }

            for (int i = 0; i < _edges.Count - 1; i++)
            {
                Line lineA = _edges[i].Line;
                for (int j = i + 1; j < _edges.Count; j++)
                {
                    Line lineB = _edges[j].Line;
                    double t0, t1;
                    var result = Intersection.LineLine(lineA, lineB, out t0, out t1, 0.0, true);
                    if (result == false) { continue; }
                    // Only strictly interior hits count. Consecutive edges touch at their shared
                    // endpoint, where t is 0 or 1, and must not be cut there.
                    if (t0 <= 0 || t0 >= 1) { continue; }
                    if (t1 <= 0 || t1 >= 1) { continue; }
                    // A crossing is recorded on both edges, each with its own parameter, so both
                    // edges get cut at the same point.
                    inters[i].Add(t0);
                    inters[j].Add(t1);
                }
            }

            var edges = new List<Edge>();
            for (int i = 0; i < _edges.Count; i++)
            {
                edges.AddRange(_edges[i].Shatter(inters[i]));
            }

            _edges.Clear();
            _edges.AddRange(edges);
        }

        public void ComputeValidity(Polyline baseShape, double offsetDistance)
        {
            for (int i = 0; i < _edges.Count; i++)
            {
                var edge = _edges[i];
                // Edges that already carry a flag, such as AntiParallel ones from the offset step,
                // keep it.
                if (edge.Validity != EdgeValidity.Unset)
                {
                    continue;
                }

                EdgeValidity result = EdgeValidity.Valid;

                // With an offset of 1, a minimum distance of 0.7 gives TooClose and 0 gives
                // Intersecting, while 0.9999995 stays Valid because of the ZeroLengthTolerance
                // slack.
                double distance = edge.DistanceTo(baseShape);
                if (distance < Node.CoincidenceTolerance)
                {
                    result = EdgeValidity.Intersecting;
                }
                else if (distance < offsetDistance - Node.ZeroLengthTolerance)
                {
                    result = EdgeValidity.TooClose;
                }

                _edges[i].Validity = result;
            }
        }

        public void RemoveInvalidEdges()
        {

        }

        /// <summary>
        /// Marks the edge at index and spreads outward until crossing nodes are reached. The first
        /// loop decrements fwd, wrapping from 0 to the last edge, until it meets an edge that
        /// starts at a Cross node; the second loop increments rev until it meets an edge that ends
        /// at one. Either walk also stops on an already marked edge, which ends it after one full
        /// turn of a chain without crossings.
        /// </summary>
        private void RemoveEdge(int index)
        {
            List<bool> map = new List<bool>();
            foreach (Edge edge in _edges) { map.Add(false); }

            map[index] = true;
            int fwd = index;
            while (true)
            {
                if (_edges[fwd].Node0.Type == NodeType.Cross) { break; }
                fwd--;
                if (fwd < 0) { fwd = _edges.Count - 1; }
                if (map[fwd]) { break; }
                map[fwd] = true;
            }

            int rev = index;
            while (true)
            {
                if (_edges[rev].Node1.Type == NodeType.Cross) { break; }
                rev++;
                if (rev >= _edges.Count) { rev = 0; }
                if (map[rev]) { break; }
                map[rev] = true;
            }

            for (int i = _edges.Count - 1; i >= 0; i--)
            {
                if (map[i]) { _edges.RemoveAt(i); }
            }
        }

        public void AddToRhino()
        {
            // Writes into Grasshopper's active Rhino document rather than a document handed in by
            // the caller.
            var doc = Instances.ActiveRhinoDoc;
            int g = -1;
            foreach (var edge in _edges)
            {
                g++;
                Line line = edge.Line;
                // Each edge gets its index at the midpoint, a green or crimson line depending on
                // validity, a validity label if it is invalid, and an x or v dot at its start for
                // Cross or other node types.
                AddDot(doc, g.ToString(), line.PointAt(0.5), Color.White);

                if (edge.IsValid)
                {
                    AddLine(doc, line, Color.SeaGreen);
                }
                else
                {
                    AddLine(doc, line, Color.Crimson);
                    AddDot(doc, edge.Validity.ToString(), line.PointAt(0.35), Color.DarkRed);
                }

                if (edge.Node0.Type == NodeType.Cross)
                {
                    AddDot(doc, "x", line.PointAt(0), Color.Indigo);
                }
                else
                {
                    AddDot(doc, "v", line.PointAt(0), Color.MediumOrchid);
                }
            }
        }

        private void AddLine(RhinoDoc doc, Line line, Color color)
        {
            var att = doc.CreateDefaultAttributes();
            att.ColorSource = ObjectColorSource.ColorFromObject;
            att.ObjectColor = color;
            doc.Objects.AddLine(line, att);
            att.Dispose();
        }

        private void AddDot(RhinoDoc doc, string text, Point3d point, Color color)
        {
            var att = doc.CreateDefaultAttributes();
            att.ColorSource = ObjectColorSource.ColorFromObject;
            att.ObjectColor = color;

            var dot = new TextDot(text, point);
            doc.Objects.AddTextDot(dot, att);
            dot.Dispose();
            att.Dispose();
        }

        public Polyline ToPolyline()
        {
            Polyline pline = new Polyline();
            // The polyline is the start point of the first edge followed by every edge's end
            // point, which matches the edges only when each edge starts where the previous one
            // ended.
            pline.Add(_edges[0].Node0.Point);
            foreach (Edge edge in _edges)
            {
                pline.Add(edge.Node1.Point);
            }
            return pline;
        }

        /// <summary>
        /// Find contiguous polylines from the chain of edges.
        /// </summary>
        /// <returns>A collection of contiguous edge chains.</returns>
        public List<EdgeChain> FindLoops()
        {
            List<EdgeChain> loops = new List<EdgeChain>();
            // Map of edge index to loop index.
            List<int> map = new List<int>(Count);
            for (int i = 0; i < Count; i++) { map.Add(-1); }
            // Total number of edges that were added to a loop.
            int n = 0;

            bool unplaced;
            do
            {
                if (n == Count) { break; }
                unplaced = false;
                for (int edgeI = 0; edgeI < Count; edgeI++)
                {
                    // Each unplaced edge seeds a new loop, which is then extended as far as
                    // FindNextEdge allows or until the loop closes.
                    if (map[edgeI] != -1) { continue; }
                    // Starting a new polyline.
                    unplaced = true;
                    int loopI = loops.Count;
                    var loop = new EdgeChain();
                    loops.Add(loop);

                    // Chain edges until we reach a dead-end.
                    int i = edgeI;
                    do
                    {
                        loop.AddEdge(_edges[i]);
                        map[i] = loopI;
                        n++;
                        if (loop.IsClosed) { break; }
                        i = FindNextEdge(i, map);
                    } while (i >= 0);
                }

                // If nothing was new this loop, jump out.
            } while (unplaced);
            
            return loops;
        }

        /// <summary>
        /// Returns the index of the edge that continues the path after edge index, or -1 at a dead
        /// end. After an Offset node, the next edge in the list follows, wrapping from the last
        /// edge to the first. After a Cross node, the path turns onto another unplaced edge that
        /// starts at a Cross node within CoincidenceTolerance of this one.
        /// </summary>
        int FindNextEdge(int index, List<int> map)
        {
            Edge current = _edges[index];
            int nextPotential = index;

            if (current.Node1.Type == NodeType.Offset)
            {
                nextPotential++;
                if (nextPotential >= Count) { nextPotential = 0; }
                RhinoApp.WriteLine("Connect edge {0} to {1}.", index, nextPotential);
                return nextPotential;
            }
            else if (current.Node1.Type == NodeType.Cross)
            {
                // Search for next available node0.Type == Cross
                for (int i=index+2; i<Int32.MaxValue; i++)
                {
                    // The search starts at index + 2 because the piece at index + 1, when cut from
                    // the same edge, begins at this very crossing and would carry the path
                    // straight through. Jumping to the other branch instead is what splits a
                    // figure-eight into two loops. The modulo wraps the scan, and the scan stops
                    // on returning to index.
                    int jj = i % Count;
                    if (jj == index) { break; }
                    if (map[jj] == -1 && _edges[jj].Node0.Type == NodeType.Cross)
                    {
                        double dist = current.Node1.Point.DistanceTo(_edges[jj].Node0.Point);
                        if (dist <= Node.CoincidenceTolerance)
                        {
                            RhinoApp.WriteLine("Connect edge {0} to {1}.", index, jj);
                            return jj;
                        }
                    }
                }
            }

            // Dead end
            return -1;
        }

        /// <summary>
        /// Find contiguous polylines from the chain of edges.
        /// </summary>
        /// <returns>A collection of contiguous edge chains.</returns>
        public List<EdgeChain> FindLoops2()
        {
            List<EdgeChain> results = new List<EdgeChain>();

            Stack<EdgeChain> eccumulator = new Stack<EdgeChain>();
            for (int i=0; i<_edges.Count; i++)
            {
                // This is a single pass with a stack. Edges go onto the top chain; a chain that
                // ends at a Cross node opens a new chain on top; and a chain that closes within
                // 1e-12 is moved to the results and popped, so the following edges resume the
                // chain beneath it.
                if (eccumulator.Count == 0)
                {
                    eccumulator.Push(new EdgeChain());
                }

                Edge current = _edges[i];
                EdgeChain ec = eccumulator.Peek();
                ec.AddEdge(current);

                Point3d p0 = ec.PointAtStart;
                Point3d p1 = ec.PointAtEnd;

                if (p0.DistanceTo(p1) < 1e-12)
                {
                    results.Add(ec);
                    eccumulator.Pop();
                }
                else if (ec.TypeAtEnd == NodeType.Cross)
                {
                    eccumulator.Push(new EdgeChain());
                }
            }

            // Chains that never closed follow the closed ones, in stack order from top to bottom.
            results.AddRange(eccumulator);

            return results;
        }

        private readonly List<Edge> _edges = new List<Edge>();
    }
}
