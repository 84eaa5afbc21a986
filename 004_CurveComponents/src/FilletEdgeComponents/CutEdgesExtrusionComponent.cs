using Rhino;
using Rhino.Collections;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using System;
using System.Collections.Generic;

namespace FilletEdgeComponents
{
    /// <summary>
    /// Extrudes closed planar polylines at a chosen angle per segment.
    /// </summary>
    public sealed class CutEdgesExtrusionComponent : GH_Component
    {
        /// <summary>
        /// Cached once per solution because the angle input may be given in degrees.
        /// </summary>
        private bool _useDegrees;

        public CutEdgesExtrusionComponent() : base("Extrude Angled", "ExtrAng",
            "Extrude a planar polyline at angles", "Surface", "Freeform")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Polyline", "P", "Polyline base curve", GH_ParamAccess.item);
            pManager.AddNumberParameter("Base height", "Hb", "Height of vertical portion.", GH_ParamAccess.item, 1.0);
            pManager.AddNumberParameter("Top height", "Ht", "Height of top surface.", GH_ParamAccess.item, 2.0);
            pManager.AddAngleParameter("Angles", "A", "Angles per polyline edge.", GH_ParamAccess.list);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Shape", "S", "Extruded shape", GH_ParamAccess.item);
        }

        public override Guid ComponentGuid => new Guid("{AE57E09B-A1E4-4D05-8491-ABD232213BC9}");
        public override GH_Exposure Exposure => GH_Exposure.hidden;

        protected override void BeforeSolveInstance()
        {
            // Input 3 is the angle parameter, which is a Param_Number that carries the degrees
            // flag.
            _useDegrees = ((Param_Number)Params.Input[3]).UseDegrees;
        }
        protected override void SolveInstance(IGH_DataAccess access)
        {
            Curve curve = null;
            double height0 = 0, height1 = 0;
            var angles = new List<double>();

            if (!access.GetData(0, ref curve))
                return;

            if (!access.GetData(1, ref height0))
                return;

            if (!access.GetData(2, ref height1))
                return;

            if (!access.GetDataList(3, angles))
                return;

            if (_useDegrees)
            {
                for (int i = 0; i < angles.Count; i++)
                    angles[i] = RhinoMath.ToRadians(angles[i]);
            }

            Polyline polyline;
            if (!curve.TryGetPolyline(out polyline))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "This component only deals with polylines");
                return;
            }

            try
            {
                Brep brep = ExtrudeAngled(polyline, height0, height1, angles.ToArray());
                access.SetData(0, brep);
            }
            catch (Exception ex)
            {
                AddRuntimeMessage (GH_RuntimeMessageLevel.Error, ex.Message);
            }
        }

        /// <summary>
        /// Extrudes a closed, planar polyline into a brep with a top face parallel to the polyline's
        /// plane, where the extrusion angle is freely chosen on a per-segment basis.
        /// </summary>
        /// <remarks>
        /// - polyline must be closed.
        /// - height1 must be positive and significantly greater than 0.
        /// - angles.Length must equal polyline.SegmentCount.
        /// - each angle must be larger than a certain small tolerance > 0, and not greater than 180 degrees.
        /// </remarks>
        /// <param name="polyline">The base polyline.</param>
        /// <param name="height0">The base height (which will cause some angles to be slightly altered to fit); zero is valid.</param>
        /// <param name="height1">The total height.</param>
        /// <param name="angles">The angles, per segment, of the extrude to the upper face.</param>
        /// <returns></returns>
        public static Brep ExtrudeAngled(Polyline polyline, double height0, double height1, double[] angles)
        {
            // Sanity checks
            if (!polyline.IsClosed)
                throw new ArgumentException("Polyline must be closed");

            // The top plane sits at height1, so a near-zero value would collapse the side faces.
            if (height1 < 1e-6)
                throw new ArgumentException("Top height must be a significantly positive number.");

            int segmentCount = polyline.SegmentCount;
            if (segmentCount != angles.Length)
                throw new ArgumentException("The angles array must contain one value per polyline segment.");

            // Early check on angles
            foreach (var angle in angles)
            {
                if (angle < 1e-6)
                    throw new ArgumentException("Negative or zero angles are not allowed.");

                // Angles run from just above 0 to just below pi. At pi/2 the side is vertical, and
                // smaller values lean the face toward the segment's left normal.
                if (angle > Math.PI - 1e-6)
                    throw new ArgumentException("Angle too big.");
            }

            // We work in the polyline's plane for ease of calculation
            var basePlane = PolylinePlane(polyline);
            // All construction happens in world XY; invxf maps the finished brep back onto the
            // polyline's plane.
            var xform = Transform.PlaneToPlane(basePlane, Plane.WorldXY);
            var invxf = Transform.PlaneToPlane(Plane.WorldXY, basePlane);

            // Transform and flatten the polylines        
            polyline = new Polyline(polyline);
            polyline.Transform(xform);
            // The projection drops any out-of-plane deviation so every vertex sits at z = 0.
            polyline.Transform(Transform.PlanarProjection(Plane.WorldXY));

            // Extract each segment as a line
            var lines = new Line[segmentCount];
            for (int i = 0; i < lines.Length; i++)
                lines[i] = polyline.SegmentAt(i);


            var planes = new Plane[segmentCount];
            for (int i = 0; i < planes.Length; i++)
            {
                var pt = lines[i].PointAt(0.5);
                var x = lines[i].UnitTangent;
                // This is the segment's left normal in XY, rotated about the segment by its angle.
                // For an angle of pi/4, y equals (left + Z)/sqrt(2), giving a 45 degree slope.
                var y = new Vector3d(-x.Y, x.X, 0);
                y.Rotate(angles[i], x);
                planes[i] = new Plane(pt, x, y);
            }

            // From each pair of plane, we intersect two lines which we call a 'side edge'.
            // Each edge is then capped at the top plane.
            // We then end up with a bunch of side edges which we then stitch together with rectangles.
            // the final angle is then forced by aligning the 'to' of the bottom edge with the 'from' 
            // of the side edge (which usually violates the angle a bit).

            // A little trick: we put a marker in the middle via PointAt(0.5) to easily get the base normal and tangent.

            var basePlaneZero = Plane.WorldXY;

            var topPlane = basePlaneZero;
            topPlane.OriginZ = height1;

            var sideEdges = new Line[segmentCount];
            for (int i = 0; i < sideEdges.Length; i++)
            {
                // we have one extra angle since this is closed
                int prevIndex = (i + segmentCount - 1) % segmentCount;
                var basePlaneI = planes[i];
                var basePlanePrev = planes[prevIndex];

                Line sideEdge;
                // Adjacent side planes that are parallel have no intersection line, so this case
                // is reported as an error.
                if (!Intersection.PlanePlane(basePlaneI, basePlanePrev, out sideEdge))
                    throw new ArgumentException(string.Format("Angles [{0}] and [{1}] do not yield a valid intersection.", prevIndex, i));

                double param;
                if (!Intersection.LinePlane(sideEdge, topPlane, out param))
                    throw new ArgumentException(string.Format("Edge [{0}] does not intersect the top plane.", i));
                // From is replaced by the exact segment start so the base vertices match the
                // polyline, while To is where the intersection line meets the top plane.
                sideEdge = new Line(lines[i].From, sideEdge.PointAt(param));

                sideEdges[i] = sideEdge;
            }

            var buildingBlocks = new List<Brep>();
            // Side edge i starts at vertex i and side edge j at vertex i+1, so each quad spans
            // segment i.
            for (int i = 0; i < segmentCount; i++)
            {
                int j = (i + 1) % segmentCount;
                var qn0 = sideEdges[i].From;
                var qn1 = sideEdges[i].To;
                var qn2 = sideEdges[j].To;
                var qn3 = sideEdges[j].From;

                var surface = NurbsSurface.CreateFromCorners(qn0, qn1, qn2, qn3);
                buildingBlocks.Add(surface.ToBrep());

                // Draw the bottom part
                if (height0 > 0)
                {
                    // This vertical strip hangs height0 below the base. The translate after
                    // joining lifts everything by height0, leaving the top at height0 + height1.
                    qn1 = new Point3d(qn0.X, qn0.Y, qn0.Z - height0);
                    qn2 = new Point3d(qn3.X, qn3.Y, qn3.Z - height0);
                    surface = NurbsSurface.CreateFromCorners(qn0, qn1, qn2, qn3);
                    buildingBlocks.Add(surface.ToBrep());
                }
            }

            var breps = Brep.JoinBreps(buildingBlocks, 1e-5);
            if (breps == null || breps.Length == 0)
                throw new InvalidOperationException("Could not join faces into a brep.");

            if (breps.Length > 1)
                throw new InvalidOperationException("Could not join faces into a single brep.");

            var result = breps[0];
            // Caps the planar openings at the bottom and the top.
            result = result.CapPlanarHoles(1e-5);
            result.Translate(0, 0, height0);
            result.Transform(invxf);

             return result;
        }

        /// <summary>
        /// x points from vertex 0 to the first vertex that differs from it. y sums the vectors to
        /// the vertices after that one; for a square, x = p1 - p0 and y = (p2 - p0) + (p3 - p0).
        /// The Plane constructor only uses y to pick the side.
        /// </summary>
        private static Plane PolylinePlane(Polyline polyline)
        {
            Vector3d x = Vector3d.Zero;
            int i = 1;
            for (; i < polyline.SegmentCount; i++)
            {
                if (!x.IsZero)
                    break;

                x = polyline[i] - polyline[0];
            }

            if (x.IsZero)
                throw new ArgumentException("No non-zero x-axis direction could be found on this polyline.");

            Vector3d y = Vector3d.Zero;
            for (; i < polyline.SegmentCount; i++)
            {
                y += polyline[i] - polyline[0];
            }

            if (y.IsZero)
                throw new ArgumentException("No non-zero y-axis direction could be found on this polyline.");

            x.Unitize();
            y.Unitize();
            return new Plane(polyline[0], x, y);
        }
    }
}
