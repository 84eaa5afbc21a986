using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Rhino.Geometry;

namespace CurveComponents
{
    /// <summary>
    /// Rounds every sharp corner; each radius is shrunk where the adjacent segments are too short
    /// to hold it.
    /// </summary>
    public class Component_FilletCorners : GH_Component, IGH_InitCodeAware
    {
        public Component_FilletCorners()
          : base("Fillet", "Fillet", "Fillet the sharp corners of a curve.", "Curve", "Util")
        { }

        void IGH_InitCodeAware.SetInitCode(string code)
        {
            // Text typed on placement sets the radius input, index 1.
            AssignInitCodeToInputParameter(1, code);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Use the pManager object to register your input parameters.
            // You can often supply default values when creating parameters.
            // All parameters must have the correct access type. If you want 
            // to import lists or trees of values, modify the ParamAccess flag.
            pManager.AddCurveParameter("Curve", "C", "Curve to fillet", GH_ParamAccess.item);
            pManager.AddNumberParameter("Radius", "R", "Radius of fillet", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // Use the pManager object to register your output parameters.
            // Output parameters do not have default values, but they too must have the correct access type.
            pManager.AddCurveParameter("Curve", "C", "Curve with filleted corners", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // First, we need to retrieve all data from the input parameters.
            // We'll start by declaring variables and assigning them starting values.
            Curve crv = null;
            double radius = double.NaN;

            // Then we need to access the input parameters individually. 
            // When data cannot be extracted from a parameter, we should abort this method.
            if (!DA.GetData<Curve>(0, ref crv))
                return;
            if (!DA.GetData<double>(1, ref radius))
                return;

            // An invalid curve yields no output and no warning.
            if (!crv.IsValid)
                return;

            if (radius == 0.0)
            {
              DA.SetData(0, crv);
                return;
            }

            if (radius < 0.0)
            {
              DA.SetData(0, crv);
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Radius must be larger than or equal to zero");
                return;
            }

            Curve crvFillet = null;

            //Check for polyline, might be faster, or totally unnecessary
            Polyline poly;
            if (crv.TryGetPolyline(out poly))
            {
                crvFillet = Component_FilletCorners.FilletPolylineCorners(poly, radius);
            }
            else
            {
                crvFillet = Component_FilletCorners.FilletCurveCorners(crv, radius);
            }

            if (null == crvFillet)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Fillet operation did not return a valid curve");
                return;
            }

            // Finally assign the filleted curve to the output parameter.
            DA.SetData(0, crvFillet);
        }

        public static PolyCurve FilletPolylineCorners(Rhino.Collections.Point3dList p, double radius)
        {
            // Fillet the corners of a polyline
            bool bClosed = p.First.DistanceTo(p.Last) < 0.001 * GH_Component.DocumentTolerance();
            int i;

            //Get the fillet arcs
            PolyCurve rc = new PolyCurve();

            // Gaps shorter than this are not bridged with a line, which avoids degenerate
            // zero-length segments.
            double tlen = 0.000000000001;
            if (bClosed)
            {
                // For a closed polyline the last point repeats the first, so the seam corner uses
                // the second-to-last point as its predecessor.
                Arc a = FilletSegments(p[p.Count - 2], p[0], p[1], radius);
                if (a.IsValid)
                {
                    rc.Append(a);
                }
            }
            for (i = 1; i < p.Count - 1; i++)
            {
                Arc a = FilletSegments(p[i - 1], p[i], p[i + 1], radius);
                if (a.IsValid)
                {
                    // The first arc is preceded by the straight run from the polyline start; later
                    // arcs are linked from the end of what has been built so far.
                    if (0 == rc.SegmentCount)
                    {
                        if (p[0].DistanceTo((Point3d)a.StartPoint) > tlen)
                            rc.Append(new Line(p[0], (Point3d)a.StartPoint));
                        rc.Append(a);
                    }
                    else
                    {
                        if (rc.PointAtEnd.DistanceTo((Point3d)a.StartPoint) > tlen)
                            rc.Append(new Line(rc.PointAtEnd, (Point3d)a.StartPoint));
                        rc.Append(a);
                    }
                }
            }

            // A closed result is finished back to its own start; an open one is extended to the
            // last polyline point.
            if (bClosed)
            {
                if (rc.PointAtEnd.DistanceTo(rc.PointAtStart) > tlen)
                    rc.Append(new Line(rc.PointAtEnd, rc.PointAtStart));
            }
            else
            {
                if (0 == rc.SegmentCount)
                    rc.Append(new PolylineCurve(p));
                else if (rc.PointAtEnd.DistanceTo(p.Last) > tlen)
                    rc.Append(new Line(rc.PointAtEnd, p.Last));
            }

            return rc;
        }

        /// <summary>
        /// Returns Arc.Unset for a zero-length segment, so that corner is skipped and left as
        /// straight line segments.
        /// </summary>
        private static Arc FilletSegments(Point3d A, Point3d B, Point3d C, double radius)
        {
            //The directions cosines of the unit vectors BA and BC are
            double tlen_BA = A.DistanceTo(B); //length
            double tlen_BC = B.DistanceTo(C); //length
            if (tlen_BA == 0.0 || tlen_BC == 0.0)
            {
                return Arc.Unset;
            }

            Vector3d BA = A - B;
            Vector3d BC = C - B;

            //Calculate the angle between the segments
            BA.Unitize();
            BC.Unitize();
            double theta = UnitVectorAngle(BA, BC);

            // Tangent length is the distance from the corner to each tangent point; for a 90
            // degree corner it equals the radius.
            double tlen = radius / Math.Tan(0.5 * theta); //tangent length

            //Trim the radius so that the arc fits in between
            if (tlen > 0.5 * tlen_BA)
            {
                radius *= 0.5 * tlen_BA / tlen;
                tlen = 0.5 * tlen_BA;
            }
            if (tlen > 0.5 * tlen_BC)
            {
                radius *= 0.5 * tlen_BC / tlen;
                tlen = 0.5 * tlen_BC;
            }

            Arc rc = Component_PolyArc.ARC_SED(B + BA * tlen, B + BC * tlen, B - A);

            return rc;
        }

        /// <summary>
        /// The chord between two unit vectors is 2 sin(theta/2), so theta = 2 asin(chord/2); this
        /// stays accurate near 0 and 180 degrees, unlike acos of the dot product.
        /// </summary>
        private static double UnitVectorAngle(Vector3d BA, Vector3d BC)
        {
            //assume unit vectors!
            double dist = (BA.X - BC.X) * (BA.X - BC.X) + (BA.Y - BC.Y) * (BA.Y - BC.Y) + (BA.Z - BC.Z) * (BA.Z - BC.Z);
            dist = Math.Sqrt(dist);
            return 2 * Math.Asin(0.5 * dist);
        }

        public static Curve FilletCurveCorners(Curve c, double radius)
        {
            // Directly fillet a curve

            if (c.IsPeriodic)
                return c.DuplicateCurve();

            //Split into pieces at the C1 discontinuities
            List<Curve> crvs = CreateCurveSegments(c);
            if (null == crvs)
                return c.DuplicateCurve();
            if (crvs.Count == 0)
                return c.DuplicateCurve();

            //get a list of fillet arcs
            //turn out we need to build a list before we can join curves - otherwise the seams are off
            PolyCurve pc = new PolyCurve();
            int last = crvs.Count - 1;

            // A closed curve with several pieces also has a corner at its seam, joining the last
            // piece to the first.
            if (c.IsClosed && crvs.Count > 1)
            {
                //fillet the start/end with curvature discontinuity
                Arc arc = Arc.Unset;
                if (FilletArc(crvs[last], crvs[0], radius, out double tA, out double tB, out arc))
                {
                    pc.Append(arc);
                    crvs[last] = crvs[last].Trim(new Interval(crvs[last].Domain.Min, tA));
                    crvs[0] = crvs[0].Trim(new Interval(tB, crvs[0].Domain.Max));
                }
            }

            // Each piece is trimmed at its end before being appended, and the next piece is
            // trimmed at its start, so pieces must be handled in order.
            for (int i = 0; i < crvs.Count - 1; i++)
            {
                int j = i + 1;

                Arc arc = Arc.Unset;
                if (FilletArc(crvs[i], crvs[j], radius, out double tA, out double tB, out arc))
                {
                    crvs[i] = crvs[i].Trim(new Interval(crvs[i].Domain.Min, tA));
                    crvs[j] = crvs[j].Trim(new Interval(tB, crvs[j].Domain.Max));
                    pc.Append(crvs[i]);
                    pc.Append(arc);
                }
                else
                {
                    pc.Append(crvs[i]);
                }
            }

            // The last piece is appended only after the loop, because its start may have been
            // trimmed by the final fillet.
            pc.Append(crvs[last]);

            return pc;
        }

        private static List<Curve> CreateCurveSegments(Curve c)
        {
            List<Curve> rc = new List<Curve>();

            double t0 = c.Domain.Min;
            double t1 = c.Domain.Max;
            double tt;

            Curve tc = null;
            // Each C1 break ends one piece; the search then restarts from that break.
            while (c.GetNextDiscontinuity(Continuity.C1_continuous, t0, t1, out tt))
            {
                tc = c.Trim(t0, tt);
                {
                    //Trim may return a polycurve holding a single segment,
                    // in that case use the segment itself.
                    PolyCurve pc = tc as PolyCurve;
                    if (pc != null)
                    {
                        if (pc.SegmentCount == 1)
                        {
                            tc = pc.SegmentCurve(0);
                        }
                    }
                }
                rc.Add(tc);
                t0 = tt;
            }
            // Any remainder after the last break becomes the final piece, unless it has zero
            // length.
            if (t1 > t0 + (1.0e-32))
            {
                tc = c.Trim(t0, t1);
                rc.Add(tc);
            }

            return rc;
        }

        /// <summary>
        /// Returns false and NaN parameters when no fillet fits between the end of A and the start
        /// of B.
        /// </summary>
        private static bool FilletArc(Curve A, Curve B, double radius, out double tA, out double tB, out Arc arc)
        {
            if (!Curve.GetFilletPoints(A, B, radius, A.Domain.Max, B.Domain.Min, out tA, out tB, out Plane pl))
            {
                tA = double.NaN;
                tB = double.NaN;
                arc = Arc.Unset;
                return false;
            }
            Vector3d tan = A.TangentAt(tA);
            Point3d A_pt = A.PointAt(tA);
            Point3d B_pt = B.PointAt(tB);
            arc = Component_PolyArc.ARC_SED(A_pt, B_pt, tan);

            return arc.IsValid;
        }

        public override Grasshopper.Kernel.GH_Exposure Exposure
        {
          get
          {
            Grasshopper.Kernel.GH_Exposure result = GH_Exposure.secondary;

            return result;
          }
        }
        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.FilletCorners_24x24;
            }
        }

        /// <summary>
        /// Each component must have a unique Guid to identify it. 
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid
        {
          get { return new Guid("{2F407944-81C3-4062-A485-276454EC4B8C}"); }
        }
    }
}
