/*
 * Finds the two circles of a given radius that touch two coplanar base circles from outside and
 * outputs them as A and B. SolveInstance checks that the circles share a plane, projects B's
 * center onto A's plane, and then calls SolveFilletCircles. That method measures the center
 * distance and hands it to SolveFilletCircle, which solves the problem in a frame with A at the
 * origin and B on the positive x-axis. The answer is then mapped back onto a plane whose x-axis
 * runs from A toward B, and any failure comes back as a text reason shown as an error.
 */
using System;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace CurveComponents
{
    public class Component_CircleFit_OBSOLETE : GH_Component
    {
        public Component_CircleFit_OBSOLETE()
          : base("Circle Fit [OBSOLETE]", "CFit", "Create tangent circles", "Curve", "Spline")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCircleParameter("Circle A", "A", "First base circle", GH_ParamAccess.item);
            pManager.AddCircleParameter("Circle B", "B", "Second base circle", GH_ParamAccess.item);
            pManager.AddNumberParameter("Radius", "R", "Radius of tangent circles", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCircleParameter("Fit A", "A", "First tangent solution", GH_ParamAccess.item);
            pManager.AddCircleParameter("Fit B", "B", "Second tangent solution", GH_ParamAccess.item);
        }

        public override GH_Exposure Exposure
        {
            // Hidden exposure keeps the component off the toolbar, while definitions that already
            // use it still load.
            get { return GH_Exposure.hidden; }
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Circle cA = Circle.Unset;
            Circle cB = Circle.Unset;
            double R = double.NaN;

            if (!DA.GetData(0, ref cA)) { return; }
            if (!DA.GetData(1, ref cB)) { return; }
            if (!DA.GetData(2, ref R)) { return; }

            if (!cA.IsValid)
                return;
            if (!cB.IsValid)
                return;
            if (!Rhino.RhinoMath.IsValidDouble(R))
                return;

            // B's center must lie within 1e-6 of A's plane.
            if (Math.Abs(cA.Plane.DistanceTo(cB.Center)) > 1e-6)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input circles must be co-planar");
                return;
            }

            Vector3d zA = cA.Plane.ZAxis;
            Vector3d zB = cB.Plane.ZAxis;
            // IsParallelTo returns 0 when the normals are neither parallel nor antiparallel, so
            // circles whose normals face opposite ways still pass.
            if (zA.IsParallelTo(zB) == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input circles must be co-planar");
                return;
            }

            // Project circle B onto the plane of A.
            cB = new Circle(cA.Plane, cA.Plane.ClosestPoint(cB.Center), cB.Radius);

            Circle fit0, fit1;
            string failure;
            if (SolveFilletCircles(cA, cB, R, out fit0, out fit1, out failure))
            {
                DA.SetData(0, fit0);
                DA.SetData(1, fit1);
            }
            else
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failure: " + failure);
            }
        }

        /// <summary>
        /// Returns the cosine of the angle opposite side c in a triangle with sides a, b and c. It
        /// returns NaN when a or b is zero, so callers can detect the degenerate case.
        /// </summary>
        public static double CosineRule(double a, double b, double c)
        {
            double ab2 = 2.0 * a * b;
            if (ab2 == 0) { return double.NaN; }
            double numerator = a * a + b * b - c * c;
            return numerator / ab2;
        }

        public static bool SolveFilletCircle(
                double Bx, double Ra, double Rb, double Rc,
                out double Cx, out double Cy,
                out string failure_reason)
        {
            Cx = 0;
            Cy = 0;
            failure_reason = null;

            // Bx is the distance from A's center to B's center; this check and the ones below
            // reject layouts that have no externally tangent solution.
            if (Bx == 0)
            {
                failure_reason = "A and B are concentric.";
                return false;
            }

            if (Bx + Rb <= Ra)
            {
                failure_reason = "Circle B is contained in circle A.";
                return false;
            }

            // This is equivalent to Bx + Ra <= Rb, meaning A lies inside B.
            if (Bx - Rb <= -Ra)
            {
                failure_reason = "Circle A is contained in circle B.";
                return false;
            }

            // The fillet circle must span the gap: if the space between the base circles is at
            // least its diameter, it cannot touch both.
            if (Bx - (Ra + Rb) >= 2.0 * Rc)
            {
                failure_reason = "Gap between A and B too large for fillet radius.";
                return false;
            }

            // The fillet center C lies Ra+Rc from A and Rb+Rc from B, so triangle A, B, C has
            // known sides and the cosine rule gives the angle at A. Example: Ra=Rb=Rc=1 and Bx=3
            // give kappa=(4+9-4)/12=0.75, theta≈0.723, Cx=1.5 and Cy≈1.323, which is halfway
            // between the centers as symmetry requires.
            double kappa = CosineRule(Ra + Rc, Bx, Rb + Rc);
            if (double.IsNaN(kappa))
            {
                failure_reason = "Invalid denominator in cosine rule.";
                return false;
            }

            double theta = Math.Acos(kappa);
            Cx = (Ra + Rc) * Math.Cos(theta);
            // Only the solution above the x-axis is returned; the caller mirrors it by negating
            // Cy.
            Cy = (Ra + Rc) * Math.Sin(theta);
            return true;
        }

        public static bool SolveFilletCircles(
                Circle A, Circle B, double fillet_radius,
                out Circle fillet_pos, out Circle fillet_neg,
                out string failure_reason)
        {
            fillet_pos = Circle.Unset;
            fillet_neg = Circle.Unset;

            double Cx, Cy;
            if (!SolveFilletCircle(A.Center.DistanceTo(B.Center),
                    A.Radius, B.Radius, fillet_radius,
                    out Cx, out Cy, out failure_reason))
                return false;

            Plane plane = A.Plane;
            Vector3d old_x = plane.Origin - B.Center; // reverse of original X-axis
            old_x.Unitize();
            old_x.Reverse();
            Vector3d new_y = Vector3d.CrossProduct(old_x, plane.ZAxis);
            // The new frame has its origin at A's center, its x-axis pointing toward B and its
            // y-axis in A's plane at right angles to it, so (Cx, Cy) from the canonical solve map
            // directly onto it.
            plane = new Plane(plane.Origin, old_x, new_y);

            fillet_pos = new Circle(plane, plane.Origin + plane.XAxis * Cx + plane.YAxis * Cy, fillet_radius);
            // The second circle is the mirror of the first across the line through both base
            // centers.
            fillet_neg = new Circle(plane, plane.Origin + plane.XAxis * Cx - plane.YAxis * Cy, fillet_radius);
            return true;
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{0A80E903-E15B-4992-9675-19B2C488E853}"); }
        }
    }
}
