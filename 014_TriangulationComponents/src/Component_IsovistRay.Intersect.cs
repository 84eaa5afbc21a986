/*
 * Component_IsovistRay uses this to find where a segment first meets one obstacle. The obstacle's
 * Grasshopper wrapper type picks the RhinoCommon intersection routine, and every hit point goes
 * into one list. The point nearest the segment's start is then written back through the ref
 * parameter. The returned LineObstacleResult separates a null obstacle or null geometry, an
 * unsupported type, no hits, and a hit.
 */
using System.Collections.Generic;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;

namespace TriangulationComponents
{
    public partial class Component_IsovistRay
    {
        /// <summary>
        /// Intersects the line segment with one obstacle (a curve or line, a plane, a mesh or a brep)
        /// and writes the hit nearest to the line start into point. The point is left alone unless
        /// the result is Intersection.
        /// </summary>
        public static LineObstacleResult LineObstacleIntersect(Line line, IGH_GeometricGoo obstacle, ref Point3d point)
        {
            if (obstacle == null)
            {
                return LineObstacleResult.NullObstacle;
            }

            // The document's absolute tolerance drives the curve and brep tests; the plane and
            // mesh tests take none.
            double tolerance = GH_Component.DocumentTolerance();
            List<Point3d> hits = new List<Point3d>();

            if (obstacle is GH_Curve || obstacle is GH_Line)
            {
                // A line obstacle becomes a LineCurve so both kinds share one curve–curve test.
                Curve curve = obstacle is GH_Curve ? ((GH_Curve)obstacle).Value : new LineCurve(((GH_Line)obstacle).Value);
                if (curve == null)
                {
                    return LineObstacleResult.NullObstacle;
                }
                CurveIntersections events = Intersection.CurveCurve(new LineCurve(line), curve, tolerance, tolerance);
                if (events != null)
                {
                    for (int i = 0; i < events.Count; i++)
                    {
                        // PointA lies on the segment. For an overlap event it is the overlap's
                        // start, so an overlap counts once, by its first end.
                        hits.Add(events[i].PointA);
                    }
                }
            }
            else if (obstacle is GH_Plane)
            {
                // t is the segment parameter, 0 at From and 1 at To. A plane crossing at t = 1.5
                // lies past To and is dropped.
                double t;
                // Only hits on the segment count, not on the infinite line through it.
                if (Intersection.LinePlane(line, ((GH_Plane)obstacle).Value, out t) && t >= 0.0 && t <= 1.0)
                {
                    hits.Add(line.PointAt(t));
                }
            }
            else if (obstacle is GH_Mesh)
            {
                Mesh mesh = ((GH_Mesh)obstacle).Value;
                if (mesh == null)
                {
                    return LineObstacleResult.NullObstacle;
                }
                int[] faceIds;
                Point3d[] points = Intersection.MeshLine(mesh, line, out faceIds);
                if (points != null)
                {
                    hits.AddRange(points);
                }
            }
            else if (obstacle is GH_Brep)
            {
                Brep brep = ((GH_Brep)obstacle).Value;
                if (brep == null)
                {
                    return LineObstacleResult.NullObstacle;
                }
                Curve[] overlaps;
                Point3d[] points;
                if (Intersection.CurveBrep(new LineCurve(line), brep, tolerance, out overlaps, out points))
                {
                    if (points != null)
                    {
                        hits.AddRange(points);
                    }
                    if (overlaps != null)
                    {
                        foreach (Curve overlap in overlaps)
                        {
                            if (overlap != null)
                            {
                                // An overlap of segment and brep adds both of its ends, so
                                // whichever end is nearer can win.
                                hits.Add(overlap.PointAtStart);
                                hits.Add(overlap.PointAtEnd);
                            }
                        }
                    }
                }
            }
            else
            {
                return LineObstacleResult.UnhandledType;
            }

            if (hits.Count == 0)
            {
                return LineObstacleResult.NoResult;
            }
            // The first hit seeds the search, and only a strictly smaller distance replaces it, so
            // the earliest of equally near hits wins. For example, hits at distances 5, 2, 2 give
            // the first hit at 2.
            Point3d nearest = hits[0];
            foreach (Point3d hit in hits)
            {
                if (line.From.DistanceTo(hit) < line.From.DistanceTo(nearest))
                {
                    nearest = hit;
                }
            }
            point = nearest;
            return LineObstacleResult.Intersection;
        }
    }
}
