/*
 * Prepares a polyline for offsetting and builds its raw offset outline. The constructor flattens
 * the polyline to Z = 0, drops repeated points and closes it, then stores one OffsetVertex per
 * point holding that corner's offset direction. CreateOffsetChain moves every vertex along its
 * direction and joins neighbouring vertices into edges with Offset nodes.
 */
using System;
using System.Collections.Generic;
using Rhino.Geometry;

namespace CurveComponents.Offset
{
    public class OffsetShape
    {
        public OffsetShape(Polyline polyline, out List<string> messages)
        {
            FixPolyline(polyline, out messages);

            int numSides = polyline.Count - 1;
            // The polyline is closed, so its last point repeats the first. For i = 0 the previous
            // point is the one before that repeat, and for i = numSides the next point is point 1.
            // A closed square of 5 points therefore gives 5 vertices, with the first and last
            // identical.
            for (int i = 0; i <= numSides; i++)
            {
                Point3d p0;
                if (i == 0) { p0 = polyline[numSides - 1]; }
                else { p0 = polyline[i - 1]; }
                Point3d p1 = polyline[i];
                Point3d p2;
                if (i == numSides) { p2 = polyline[1]; }
                else { p2 = polyline[i + 1]; }

                Vector3d a = p1 - p0; a.Unitize();
                Vector3d b = p2 - p1; b.Unitize();

                Vector3d d = a + b; d.Unitize();
                // The bisector of the two edge directions, turned 90° about Z, points to the left
                // of travel, which is the inside of a counterclockwise outline.
                d.Rotate(Math.PI / 2, Vector3d.ZAxis);

                _vertices.Add(new OffsetVertex(p1, d, b));
            }
        }

        static void FixPolyline(Polyline polyline, out List<string> messages)
        {
            if (polyline == null)
            {
                throw new ArgumentNullException("polyline");
            }
            if (polyline.Count < 3)
            {
                throw new ArgumentException("Polyline has too few vertices");
            }

            messages = new List<string>();
            for (int i = 0; i < polyline.Count; i++)
            {
                polyline.Z[i] = 0;
            }

            // Walking backwards keeps the indices that are still to be checked valid after a
            // removal.
            for (int i = polyline.Count - 1; i > 0; i--)
            {
                Point3d p = polyline[i];
                Point3d q = polyline[i - 1];
                if (p.DistanceTo(q) < 1e-12)
                {
                    polyline.RemoveAt(i);
                    messages.Add("Short segment removed.");
                }
            }

            if (!polyline.IsClosed)
            {
                polyline.Add(polyline[0]);
            }

            // A closed triangle already has 4 points, because the first point is repeated at the
            // end.
            if (polyline.Count < 4)
            {
                throw new ArgumentException("Polyline must be at least a triangle");
            }
        }

        public EdgeChain CreateOffsetChain(double distance)
        {
            EdgeChain ec = new EdgeChain();

            for (int i = 0; i < _vertices.Count - 1; i++)
            {
                OffsetVertex v0 = _vertices[i];
                OffsetVertex v1 = _vertices[i + 1];

                Point3d p0 = v0.Point + v0.Factor * distance * v0.Direction;
                Point3d p1 = v1.Point + v1.Factor * distance * v1.Direction;
                Node n0 = new Node(p0, NodeType.Offset);
                Node n1 = new Node(p1, NodeType.Offset);

                var vec0 = v1.Point - v0.Point;
                var vec1 = p1 - p0;
                // With an angle tolerance of 90°, -1 means the offset edge points more than 90°
                // away from its source edge, which happens when the offset ends have passed each
                // other.
                bool parallel = vec0.IsParallelTo(vec1, Math.PI / 2) == -1;
                var validity = EdgeValidity.Unset;
                if (parallel) { validity = EdgeValidity.AntiParallel; }

                ec.AddEdge(new Edge(n0, n1, validity));
            }

            return ec;
        }

        private readonly List<OffsetVertex> _vertices = new List<OffsetVertex>();
    }
}
