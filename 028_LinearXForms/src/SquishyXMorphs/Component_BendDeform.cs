/*
 * Bends geometry along an arc by mapping a straight segment onto it. The segment starts at the
 * arc's start point, runs along the start tangent and is as long as the arc. SolveInstance works
 * in two passes when task-capable. In the pre-solve pass it reads inputs, duplicates the geometry
 * and queues Compute on a background task. In the second pass it collects that result, or runs
 * Compute directly if no result is available. Compute checks the inputs and wraps the arc in a
 * BendMorph. BendMorph projects each point onto the segment: points before its start stay put,
 * points past its end move rigidly with the arc's end, and points in between are rotated and moved
 * onto the matching spot on the arc.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace SquishyXMorphs
{
    public class Component_BendDeform : GH_TaskCapableComponent<IGH_GeometricGoo>
    {
        public Component_BendDeform() : base("Bend Deform", "Bend",
            "Deform a shape by bending it", "Transform", "Morph")
        {

        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "G", "Geometry to deform", GH_ParamAccess.item);
            pManager.AddArcParameter("Bending Arc", "B", "Bending arc segment", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "G", "Deformed geometry", GH_ParamAccess.item);           
        }

        private IGH_GeometricGoo Compute(IGH_GeometricGoo geometry, Arc arc)
        {
            // A null result is not an error here: SolveInstance simply leaves the output empty
            // when Compute returns null.
            if (geometry == null) { return null; }
            if (!arc.IsValid) { return null; }
            // Arcs with a near-zero radius are rejected with an error instead of being morphed.
            if (arc.Radius < 1e-8)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Bending arc segment is too small");
                return null;
            }

            // Turning PreserveStructure off lets the morph refine the geometry rather than only
            // moving existing control points; turning QuickPreview off asks for the full-quality
            // result.
            var morph = new BendMorph(arc)
            {
                PreserveStructure = false,
                QuickPreview = false
            };
            return geometry.Morph(morph);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Pre-solve pass: only gather inputs and queue work, so the geometry is morphed off
            // the UI thread.
            if (InPreSolve)
            {
                // Collect data.
                var arc = Arc.Unset;
                IGH_GeometricGoo geo = null;

                // A missing geometry is tolerated and a missing arc forces geo to null, so Compute
                // returns null and the second pass finds an empty result for this iteration.
                DA.GetData(0, ref geo); // Do not fail if cannot get data.
                if (!DA.GetData(1, ref arc)) { geo = null; }

                // Duplicate the geometry because the rest of our task will run in a background thread.
                geo = geo?.DuplicateGeometry();

                // The task gets the component's cancel token, so the queued work can be cancelled
                // if the solution is abandoned.
                var task = Task.Run(() => Compute(geo, arc), CancelToken);
                TaskList.Add(task);
                return;
            }

            IGH_GeometricGoo morphedGeo;
            // GetSolveResults is false when no queued result exists for this iteration; the morph
            // is then computed synchronously with the same Compute.
            if (!GetSolveResults(DA, out morphedGeo))
            {
                // Compute right here/right now.
                var arc = Arc.Unset;
                IGH_GeometricGoo geo = null;
                // In the synchronous path, either input being missing ends the solve with no
                // output.
                if (!DA.GetData(0, ref geo)) { return; }
                if (!DA.GetData(1, ref arc)) { return; }

                geo = geo.DuplicateGeometry();
                morphedGeo = Compute(geo, arc);
            }

            // Produce the output.
            if (morphedGeo != null)
            {
                DA.SetData(0, morphedGeo);
            }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.secondary;
            }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{539F5564-4FC0-4FC1-A7D3-B802FA2EF072}"); }
        }

        protected override Bitmap Icon
        {
            get { return XformComponents.Properties.Resources.BendMorph_24x24; }
        }

        public class BendMorph : SpaceMorph
        {
            // Sides of trapezium
            private readonly Vector3d T0;
            private readonly Vector3d T1;
            private readonly double length;

            // Arm of trapezium
            private readonly Point3d A;
            private readonly Point3d B;
            private readonly Point3d C;

            // Altitude of trapezium
            private readonly Point3d K;
            private readonly Point3d L;
            private readonly Point3d M;

            // Curve
            private readonly Arc arc;

            // Lines
            private readonly Line AK;
            private readonly Line AB;
            private readonly Line BL;
            private readonly Line CM;

            // Transform
            private readonly Transform transform;

            public BendMorph(Arc bendingArc)
            {
                arc = bendingArc;
                T0 = arc.TangentAt(arc.StartAngle);
                T1 = arc.TangentAt(arc.EndAngle);
                length = arc.Length;

                A = arc.StartPoint;
                B = A + T0 * length;
                C = arc.EndPoint;

                K = A - T0;
                L = B + T0;
                M = C + T1;

                AK = new Line(A, K);
                AB = new Line(A, B);
                BL = new Line(B, L);
                CM = new Line(C, M);

                // Rigid transform for points past the end of the segment. It rotates about B by
                // the in-plane angle from T0 to T1, then moves B onto C. Example: a quarter arc of
                // radius 1 from (1,0,0) counterclockwise in XY gives A=(1,0,0), T0=(0,1,0) and
                // B≈(1,1.571,0). The 90° rotation turns T0 into T1=(-1,0,0), and the translation
                // moves B to C=(0,1,0).
                var rotation = Transform.Rotation(Vector3d.VectorAngle(T0, T1, arc.Plane), arc.Plane.ZAxis, B);
                var translation = Transform.Translation(C - B);
                // Product order matters: the rotation is applied first, then the translation.
                transform = translation * rotation;
            }

            public override Point3d MorphPoint(Point3d point)
            {
                // The parameter is not clamped: it is 0 at A, 1 at B, and outside that range for
                // points beyond either end of AB.
                double t = AB.ClosestParameter(point);

                // Points on or before A's side of the segment are left unchanged.
                if (t <= 0.0)
                {
                    return point;
                }
                // Points at or beyond B all get the same end transform, so that part of the
                // geometry stays straight and follows the arc's end tangent.
                if (t >= 1.0)
                {
                    point.Transform(transform);
                    return point;
                }

                point.Transform(BendTransform(t));
                return point;
            }

            /// <summary>
            /// Builds the bend for fraction t. The point at t on AB is rotated by the angle between
            /// AB's direction and the arc tangent at the same fraction of the arc's angle domain,
            /// then moved onto the arc. Arc length is proportional to angle, so equal fractions
            /// cover equal lengths. Example with the quarter arc above: at t=0.5,
            /// pbase≈(1,0.785,0), the rotation is 45°, and pcurve≈(0.707,0.707,0).
            /// </summary>
            private Transform BendTransform(double t)
            {
                var pbase = AB.PointAt(t);
                var pcurve = arc.PointAt(arc.AngleDomain.ParameterAt(t));

                var basetangent = B - A;
                var curvetangent = arc.TangentAt(arc.AngleDomain.ParameterAt(t));

                var rotation = Transform.Rotation(Vector3d.VectorAngle(basetangent, curvetangent, arc.Plane), arc.Plane.ZAxis, pbase);
                var translation = Transform.Translation(pcurve - pbase);

                return translation * rotation;
            }
        }
    }
}
