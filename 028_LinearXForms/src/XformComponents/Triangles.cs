/*
 * Two triangle components built on AbstractTriangle, each overriding SolveTriangle, which receives
 * the corners a, b, c, the edge lines ab, bc, ca and a plane. Each component builds one line from
 * every edge to the opposite corner and passes the three lines to TripleMeet for the point output.
 * It then writes the point and the lines to outputs 0 to 3 in the order RegisterOutputParams
 * declares them.
 */
using System;
using System.Drawing;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

using Rhino.Geometry;

namespace XformComponents
{
    public class TriangleOrthocentre : AbstractTriangle
    {
        public TriangleOrthocentre() : base("Orthocentre", "OCentre",
          "Generate the triangle orthocentre from altitudes.")
        { }

        public override Guid ComponentGuid => new Guid("{36DD5551-B6BD-4246-BD2F-1FD91EB2F02D}");

        protected override Bitmap Icon => Properties.Resources.TriangleOrthoCentre_24x24;

        /// <summary>
        /// One point and three lines, at the indexes 0 to 3 that SolveTriangle writes into.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Orthocentre", "C", "Orthocentre point for triangle", GH_ParamAccess.item);
            pManager.AddLineParameter("Altitude AB", "AB", "Altitude line connecting edge AB with corner C", GH_ParamAccess.item);
            pManager.AddLineParameter("Altitude BC", "BC", "Altitude line connecting edge BC with corner A", GH_ParamAccess.item);
            pManager.AddLineParameter("Altitude CA", "CA", "Altitude line connecting edge CA with corner B", GH_ParamAccess.item);
        }

        protected override void SolveTriangle(IGH_DataAccess DA, Point3d a, Point3d b, Point3d c, Line ab, Line bc, Line ca, Plane plane)
        {
            // ClosestPoint with false projects onto the infinite line through the edge, so for an
            // obtuse triangle the foot of an altitude can lie beyond the segment. For a = (0,0), b
            // = (4,0), c = (1,3), the foot on ab is (1,0), which gives the altitude (1,0)-(1,3).
            Line ab_alt = new Line(ab.ClosestPoint(c, false), c);
            Line bc_alt = new Line(bc.ClosestPoint(a, false), a);
            Line ca_alt = new Line(ca.ClosestPoint(b, false), b);

            // Output indexes must follow the registration order: the point at 0, then the lines
            // for AB, BC and CA.
            DA.SetData(0, TripleMeet(ab_alt, bc_alt, ca_alt));
            DA.SetData(1, ab_alt);
            DA.SetData(2, bc_alt);
            DA.SetData(3, ca_alt);
        }
    }

    public class TriangleCentroid : AbstractTriangle
    {
        public TriangleCentroid() : base("Centroid", "Centroid",
          "Generate the triangle centroid from medians.")
        { }

        public override Guid ComponentGuid => new Guid("{AFBCBAD4-2A2A-4954-8040-D999E316D2BD}");

        protected override Bitmap Icon => Properties.Resources.TriangleCentroid_24x24;

        /// <summary>
        /// Same output layout as the orthocentre component, with medians in place of altitudes.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Centroid", "C", "Centroid point for triangle", GH_ParamAccess.item);
            pManager.AddLineParameter("Median AB", "AB", "Median line connecting edge AB with corner C", GH_ParamAccess.item);
            pManager.AddLineParameter("Median BC", "BC", "Median line connecting edge BC with corner A", GH_ParamAccess.item);
            pManager.AddLineParameter("Median CA", "CA", "Median line connecting edge CA with corner B", GH_ParamAccess.item);
        }

        protected override void SolveTriangle(IGH_DataAccess DA, Point3d a, Point3d b, Point3d c, Line ab, Line bc, Line ca, Plane plane)
        {
            // PointAt(0.5) is the edge midpoint because a Line's parameter runs from 0 at From to
            // 1 at To. With a = (0,0), b = (4,0), c = (1,3), the median from ab starts at (2,0)
            // and ends at c.
            Line ab_med = new Line(ab.PointAt(0.5), c);
            Line bc_med = new Line(bc.PointAt(0.5), a);
            Line ca_med = new Line(ca.PointAt(0.5), b);

            DA.SetData(0, TripleMeet(ab_med, bc_med, ca_med));
            DA.SetData(1, ab_med);
            DA.SetData(2, bc_med);
            DA.SetData(3, ca_med);
        }
    }
}
