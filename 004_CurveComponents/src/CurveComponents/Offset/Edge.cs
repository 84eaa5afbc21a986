/*
 * Represents one straight segment of an offset chain as two nodes plus a validity flag. Shatter
 * cuts the segment at normalized parameters into pieces whose interior endpoints are marked as
 * crossings. DistanceTo measures how close the segment comes to a polyline, and that distance is
 * what chain validity is decided from.
 */
using System;
using System.Collections.Generic;
using Rhino;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;

namespace CurveComponents.Offset
{
    public class Edge
    {
        public Edge(Node node0, Node node1, EdgeValidity validity)
        {
            Node0 = node0;
            Node1 = node1;
            Validity = validity;
        }

        public Node Node0 { get; set; }
        public Node Node1 { get; set; }
        public EdgeValidity Validity { get; set; }

        public bool IsValid => Validity == EdgeValidity.Valid;

        /// <summary>
        /// The line is rebuilt from the node points on each access, so it follows any change to
        /// either node.
        /// </summary>
        public Line Line => new Line(Node0.Point, Node1.Point);

        public List<Edge> Shatter(IEnumerable<double> parameters)
        {
            List<Edge> edges = new List<Edge>();
            edges.Add(this);
            if (parameters == null) { return edges; }

            List<double> pars = new List<double>(parameters);

            for (int i = pars.Count - 1; i >= 0; i--)
            {
                // Only parameters within [0,1] lie on the segment; all others are dropped.
                if (pars[i] < 0 || pars[i] > 1) { pars.RemoveAt(i); }
            }
            if (pars.Count == 0) { return edges; }

            pars.Add(0);
            pars.Add(1);
            pars.Sort();

            // After sorting, exact duplicates sit next to each other and are removed, and a cut at
            // exactly 0 or 1 merges with the added ends.
            for (int i = pars.Count - 1; i > 0; i--)
            {
                if (pars[i] == pars[i - 1]) { pars.RemoveAt(i); }
            }
            // Only the two ends remaining means there was no interior cut, and the one-item list
            // with this same edge is returned.
            if (pars.Count <= 2) { return edges; }

            // Overwrite
            edges.Clear();
            Line line = Line;

            // For cuts {0.5, 1.2, 0.25} the list becomes [0, 0.25, 0.5, 1], which gives three
            // pieces: the first keeps Node0's type at its start, the interior endpoints become
            // Cross, and the last piece keeps Node1's type at its end.
            for (int i = 0; i < pars.Count - 1; i++)
            {
                double t0 = pars[i];
                double t1 = pars[i + 1];

                Point3d p0 = line.PointAt(t0);
                Point3d p1 = line.PointAt(t1);
                if (p0 == p1) { continue; }

                NodeType nodeType0 = Node0.Type;
                NodeType nodeType1 = Node1.Type;
                if (t0 != 0 && t0 != 1) { nodeType0 = NodeType.Cross; }
                if (t1 != 0 && t1 != 1) { nodeType1 = NodeType.Cross; }

                Node node0 = new Node(p0, nodeType0);
                Node node1 = new Node(p1, nodeType1);
                // Each piece after the first starts at the previous piece's end node object, so
                // neighbouring pieces share one Node.
                if (i > 0) { node0 = edges[i - 1].Node1; }
                edges.Add(new Edge(node0, node1, Validity));
            }

            return edges;
        }

        public double DistanceTo(Polyline polyline)
        {
            Line a = Line;
            double distance = double.MaxValue;
            foreach (Line b in polyline.GetSegments())
            {
                double dist = Distance(a, b);
                // A crossing is the smallest possible answer, so the search stops at the first
                // one.
                if (dist <= 0) { return 0; }
                distance = Math.Min(distance, dist);
            }
            return distance;
        }

        /// <summary>
        /// Calculate the distance between two lines.
        /// </summary>
        /// <returns>
        /// 0 If the lines intersect.
        /// Otherwise the smallest distance from an endpoint to the other line.</returns>
        double Distance(Line A, Line B)
        {
            double t0, t1;
            // With finite segments the closest points are clamped to both segments, so this
            // returns 0 just when those points coincide and the segments actually cross.
            var result = Intersection.LineLine(A, B, out t0, out t1, 0.0, true);
            if (result && t0 >= 0 && t0 <= 1 && t1 >= 0 && t1 <= 1
                && A.PointAt(t0).DistanceTo(B.PointAt(t1)) <= RhinoMath.ZeroTolerance)
            {
                return 0; // Intersection
            }

            double distance = double.MaxValue;
            // When the segments do not cross and lie in one plane, the closest pair involves an
            // endpoint, so these four clamped endpoint-to-segment distances give the distance
            // between the segments.
            distance = Math.Min(distance, A.DistanceTo(B.From, true));
            distance = Math.Min(distance, A.DistanceTo(B.To, true));
            distance = Math.Min(distance, B.DistanceTo(A.From, true));
            distance = Math.Min(distance, B.DistanceTo(A.To, true));
            return distance;
        }
    }
}
