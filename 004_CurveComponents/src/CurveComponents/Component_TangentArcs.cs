/*
 * Builds two arcs of a given radius that connect two coplanar circles, each arc touching both
 * circles from outside. SolveInstance validates and flattens the inputs, and then SolveFilletArcs
 * uses the canonical solve in SolveFilletArc to locate the two fillet centers. Each arc is defined
 * by three points: its tangent point on A, its tangent point on B, and a middle point on the
 * fillet circle facing the midpoint between the base centers. Solver failures return a reason,
 * which is shown as an error.
 */
using System;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace CurveComponents
{
    public class Component_TangentArcs : GH_Component
    {
        public Component_TangentArcs()
          : base("Tangent Arcs", "TArc", "Create tangent arcs between circles", "Curve", "Primitive")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCircleParameter("Circle A", "A", "First base circle", GH_ParamAccess.item);
            pManager.AddCircleParameter("Circle B", "B", "Second base circle", GH_ParamAccess.item);
            pManager.AddNumberParameter("Radius", "R", "Radius of tangent arcs", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddArcParameter("Arc A", "A", "First tangent arc solution", GH_ParamAccess.item);
            pManager.AddArcParameter("Arc B", "B", "Second tangent arc solution", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Circle cA = Circle.Unset;
            Circle cB = Circle.Unset;
            double R = 0;

            if (!DA.GetData(0, ref cA)) { return; }
            if (!DA.GetData(1, ref cB)) { return; }
            if (!DA.GetData(2, ref R)) { return; }

            if (!cA.IsValid)
                return;
            if (!cB.IsValid)
                return;
            if (!Rhino.RhinoMath.IsValidDouble(R))
                return;

            // B's center must lie within 1e-6 of A's plane; otherwise an error is reported.
            if (Math.Abs(cA.Plane.DistanceTo(cB.Center)) > 1e-6)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input circles must be co-planar");
                return;
            }

            Vector3d zA = cA.Plane.ZAxis;
            Vector3d zB = cB.Plane.ZAxis;
            // Zero from IsParallelTo means the normals are parallel in neither direction; normals
            // facing opposite ways are accepted.
            if (zA.IsParallelTo(zB) == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input circles must be co-planar");
                return;
            }

            // Project circle B onto the plane of A.
            cB = new Circle(cA.Plane, cA.Plane.ClosestPoint(cB.Center), cB.Radius);

            Arc arcA, arcB;
            string failure;
            if (SolveFilletArcs(cA, cB, R, out arcA, out arcB, out failure))
            {
                DA.SetData(0, arcA);
                DA.SetData(1, arcB);
            }
            else
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failure: " + failure);
            }
        }

        /// <summary>
        /// Cosine of the angle opposite side c in the triangle a, b, c; NaN signals that a or b is
        /// zero.
        /// </summary>
        public static double CosineRule(double a, double b, double c)
        {
            double ab2 = 2.0 * a * b;
            if (ab2 == 0) { return double.NaN; }
            double numerator = a * a + b * b - c * c;
            return numerator / ab2;
        }

        /// <summary>
        /// Works in a frame where A's center is the origin and B's center sits at (Bx, 0); Ra, Rb
        /// and Rc are the radii of A, B and the fillet. On success, (Cx, Cy) is the fillet center
        /// above the x-axis.
        /// </summary>
        public static bool SolveFilletArc(
                double Bx, double Ra, double Rb, double Rc,
                out double Cx, out double Cy,
                out string failure_reason)
        {
            Cx = 0;
            Cy = 0;
            failure_reason = null;

            if (Bx == 0)
            {
                failure_reason = "A and B are concentric.";
                return false;
            }

            // This case means B lies inside A.
            if (Bx + Rb <= Ra)
            {
                failure_reason = "Circle B is contained in Circle A.";
                return false;
            }

            // Rearranged, this is Bx + Ra <= Rb, meaning A lies inside B.
            if (Bx - Rb <= -Ra)
            {
                failure_reason = "Circle A is contained in Circle B.";
                return false;
            }

            // If the gap between the circles is at least the fillet diameter, no circle of radius
            // Rc can touch both.
            if (Bx - (Ra + Rb) >= 2.0 * Rc)
            {
                failure_reason = "Gap between A and B too large for fillet radius.";
                return false;
            }

            // The fillet center is Ra+Rc from A and Rb+Rc from B, so the angle at A comes from the
            // cosine rule. Example: Ra=2, Rb=1, Rc=1 and Bx=4 give kappa=(9+16-4)/24=0.875,
            // theta≈0.505, Cx=2.625 and Cy≈1.452, which lies 2 from B as required.
            double kappa = CosineRule(Ra + Rc, Bx, Rb + Rc);
            if (double.IsNaN(kappa))
            {
                failure_reason = "Invalid denominator in cosine rule.";
                return false;
            }

            double theta = Math.Acos(kappa);
            Cx = (Ra + Rc) * Math.Cos(theta);
            Cy = (Ra + Rc) * Math.Sin(theta);
            return true;
        }

        public static bool SolveFilletArcs(
                Circle A, Circle B, double fillet_radius,
                out Arc fillet_pos, out Arc fillet_neg,
                out string failure_reason)
        {
            fillet_pos = Arc.Unset;
            fillet_neg = Arc.Unset;

            double Cx, Cy;
            if (!SolveFilletArc(A.Center.DistanceTo(B.Center),
                    A.Radius, B.Radius, fillet_radius,
                    out Cx, out Cy, out failure_reason))
                return false;

            Vector3d AB = B.Center - A.Center;
            Vector3d zAxis = A.Normal;
            Vector3d xAxis = Vector3d.CrossProduct(AB, zAxis);
            // The plane's x-axis runs from A to B and its y-axis lies in A's plane at right
            // angles. The Plane constructor normalizes both axes, so PointAt with canonical
            // coordinates gives world points.
            Plane A_plane = new Plane(A.Center, AB, xAxis);

            Point3d pt_pos = A_plane.PointAt(Cx, Cy);
            Point3d pt_neg = A_plane.PointAt(Cx, -Cy);

            // The closest point on each base circle to a fillet center lies on the line joining
            // the two centers, which is where the circles touch, so these points become the arc
            // end points.
            Point3d A_start = A.ClosestPoint(pt_pos);
            Point3d A_end = A.ClosestPoint(pt_neg);

            Point3d B_start = B.ClosestPoint(pt_pos);
            Point3d B_end = B.ClosestPoint(pt_neg);

            // This is the midpoint of the two base centers, taken from the circle plane origins.
            Point3d center = new Point3d(
                    0.5 * (A.Plane.OriginX + B.Plane.OriginX),
                    0.5 * (A.Plane.OriginY + B.Plane.OriginY),
                    0.5 * (A.Plane.OriginZ + B.Plane.OriginZ));
            Vector3d intermediate_a = center - pt_pos;
            Vector3d intermediate_b = center - pt_neg;
            intermediate_a.Unitize();
            intermediate_b.Unitize();
            // Stepping one fillet radius from each fillet center toward that midpoint lands on the
            // fillet circle on the side facing the base circles. That third point fixes which
            // portion of the circle the three-point arc covers.
            Point3d mid_a = pt_pos + intermediate_a * fillet_radius;
            Point3d mid_b = pt_neg + intermediate_b * fillet_radius;

            fillet_pos = new Arc(A_start, mid_a, B_start);
            fillet_neg = new Arc(A_end, mid_b, B_end);
            return true;
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.tertiary | GH_Exposure.obscure; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{F1C0783B-60E9-42a7-8081-925BC755494C}"); }
        }

         protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.CircleTT_24x24; }
        }
    }
}
