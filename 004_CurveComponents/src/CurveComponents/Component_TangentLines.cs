/*
 * Finds the two lines from a point that touch a circle, requiring the point to lie within 1e-4 of
 * the circle's plane. SolveTangents first solves a canonical case with the circle at the world
 * origin and the point on the positive x-axis. It then moves both lines into the circle's plane
 * and rotates them about the circle's center to match the real point's direction. A point on or
 * inside the circle yields a warning and no output.
 */
using System;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace CurveComponents
{
    public class Component_TangentLines : GH_Component
    {
        public Component_TangentLines()
          : base("Tangent Lines", "Tan", "Create tangent lines between a point and a circle", "Curve", "Primitive")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Point", "P", "Point for tangent lines", GH_ParamAccess.item);
            pManager.AddCircleParameter("Circle", "C", "Base circle", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddLineParameter("Tangent 1", "T1", "Primary tangent", GH_ParamAccess.item);
            pManager.AddLineParameter("Tangent 2", "T2", "Secondary tangent", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Point3d p = Point3d.Unset;
            Circle c = Circle.Unset;

            if (!DA.GetData(0, ref p)) { return; }
            if (!DA.GetData(1, ref c)) { return; }

            if (!p.IsValid)
                return;
            if (!c.IsValid)
                return;

            if (Math.Abs(c.Plane.DistanceTo(p)) > 1e-4)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Point must be co-planar with circle");
                return;
            }

            Line tan0, tan1;
            string failure;
            if (SolveTangents(p, c, out tan0, out tan1, out failure))
            {
                DA.SetData(0, tan0);
                DA.SetData(1, tan1);
            }
            else
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, failure);
            }
        }

        public static bool SolveTangents(Point3d point, Circle circle, out Line tan0, out Line tan1, out string failure)
        {
            tan0 = Line.Unset;
            tan1 = Line.Unset;
            failure = null;

            // R is the circle radius and r is the point's distance from the circle's center.
            double R = circle.Radius;
            double r = point.DistanceTo(circle.Center);

            if (r <= R)
            {
                failure = "Circle contains point, no tangents are possible";
                return false;
            }

            // Solve for canonical solution, where point lies on x-axis
            Circle circle_T = new Circle(Plane.WorldXY, R);
            Point3d p = new Point3d(r, 0, 0);
            // The radius to a tangent point is perpendicular to the tangent line, so the angle at
            // the center satisfies cos(theta) = R/r. Example: R=1 and r=2 give theta=60 degrees
            // and tangent points at (0.5, ±0.866) in the canonical frame.
            double lambda = R / r;
            // Clamping keeps the argument to Acos inside its domain despite rounding.
            if (lambda <= -1.0)
                lambda = -1.0;
            else if (lambda >= 1.0)
                lambda = 1.0;
            double theta = Math.Acos(lambda);

            tan0.From = p;
            tan0.To = circle_T.PointAt(theta);

            tan1.From = p;
            tan1.To = circle_T.PointAt(-theta);

            // Adjust back to original orientation
            if (circle.Plane != Plane.WorldXY)
            {
                // This step is needed only when the circle does not already lie in the world XY
                // plane.
                Transform xform = Transform.ChangeBasis(circle.Plane, Plane.WorldXY);
                tan0.Transform(xform);
                tan1.Transform(xform);
            }

            // Realign to original circle_T
            double s, t;
            // s and t are the point's coordinates in the circle's plane, so atan2(t, s) is its
            // angle about the center, measured from the plane's x-axis. Rotating by that angle
            // swings the canonical point, which lay on the x-axis, around to the actual point; for
            // example, plane coordinates (0, 2) give a quarter turn.
            circle.Plane.ClosestParameter(point, out s, out t);
            // The rotation is skipped when the point projects onto the plane origin, where the
            // angle is undefined.
            if (s != 0 || t != 0)
            {
                double theta_align = Math.Atan2(t, s);
                Transform xform_align = Transform.Rotation(theta_align, circle.Normal, circle.Center);
                tan0.Transform(xform_align);
                tan1.Transform(xform_align);
            }

            return true;
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.primary | GH_Exposure.obscure; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{EA0F0996-AF7A-481d-8099-09C041E6C2D5}"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.CirclePointTan_24x24; }
        }
    }
}
