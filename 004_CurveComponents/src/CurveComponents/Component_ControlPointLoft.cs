/*
 * Builds a lofted NURBS surface whose rows are the control points of the input curves, one row per
 * curve. The curves are first made compatible: all are converted to NURBS, raised to the highest
 * degree among them, and rebuilt to the largest control-point count. A flat reference surface is
 * then made with the first curve's degree, point count and knot vector in U and the requested
 * degree in V. Each of its control points is replaced by the matching point of the matching curve.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Rhino.Geometry;

namespace CurveComponents
{
    /// <summary>
    /// Loft through selected curve control points
    /// </summary>
    public class Component_ControlPointLoft : GH_Component
    {
        public Component_ControlPointLoft() :
          base("Control Point Loft", "CPLoft",
              "Create a loft through curve control points.",
              "Surface", "Freeform")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "C", "Section curves", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Degree", "D", "Degree perpendicular to curve direction", GH_ParamAccess.item, 5);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Surface", "S", "Loft result", GH_ParamAccess.item);
        }

        /// <summary>
        /// Reads the curves and V degree, drops null curves, makes the curves compatible, then
        /// clamps the degree against both the fixed 2..11 range and the curve count.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess access)
        {
            var curves = new List<Curve>();
            int degreeV = 0;

            if (!access.GetDataList(0, curves)) { return; }
            if (!access.GetData(1, ref degreeV)) { return; }

            // Walks backwards so that RemoveAt does not shift entries that have not been visited
            // yet.
            for (int i = curves.Count - 1; i >= 0; i--)
            {
                if (curves[i] == null)
                {
                    curves.RemoveAt(i);
                }
            }

            NurbsCurve[] nurbs = NormaliseCurves(curves);
            // The count is checked after normalising, so any null curves removed above no longer
            // count toward the two-curve minimum.
            if (nurbs.Length < 2)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "At least two curves are required for a loft.");
                return;
            }

            if (degreeV < 2) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Degree must be at least 2."); }
            if (degreeV > 11) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Degree may not exceed 11."); }
            // A degree outside 2..11 only raises a warning and is then clamped: 1 becomes 2 and 14
            // becomes 11.
            degreeV = Math.Max(Math.Min(degreeV, 11), 2);

            if (degreeV >= nurbs.Length) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Degree may not exceed the curve count - 1"); }
            // A NURBS direction needs more control points than its degree, and V has one point per
            // curve. With 3 curves and degree 5, the degree becomes 2.
            degreeV = Math.Min(degreeV, nurbs.Length - 1);

            //Create reference surface
            NurbsSurface srf = Component_FitLoft.CreatePlanarSurface(nurbs[0], degreeV, curves.Count);

            //Assign control-points to surface
            for (int v = 0; v < srf.Points.CountV; v++)
            {
                for (int u = 0; u < srf.Points.CountU; u++)
                {
                    // Row v of the surface is curve v, and column u is that curve's u-th control
                    // point, weight included. U knots come only from the first curve, so the other
                    // curves contribute control points alone.
                    ControlPoint cp = nurbs[v].Points[u];
                    srf.Points.SetControlPoint(u, v, cp);
                }
            }

            access.SetData(0, srf);
        }

        /// <summary>
        /// Returns NURBS copies sharing one degree and one control-point count, which lets their
        /// points be laid out as a grid. It adds warnings whenever a curve had to be changed.
        /// </summary>
        public NurbsCurve[] NormaliseCurves(List<Curve> curves)
        {
            NurbsCurve[] nurbs = new NurbsCurve[curves.Count];
            int degree = 0;
            int cpts = 0;

            for (int i = 0; i < curves.Count; i++)
            {
                nurbs[i] = curves[i].ToNurbsCurve();
                degree = Math.Max(degree, nurbs[i].Degree);
                cpts = Math.Max(cpts, nurbs[i].Points.Count);
            }

            for (int i = 0; i < nurbs.Length; i++)
            {
                if (nurbs[i].Degree < degree)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The degree of at least one curve had to be increased.");
                    // IncreaseDegree can add control points, so the largest point count is
                    // updated after each raise.
                    nurbs[i].IncreaseDegree(degree);
                    cpts = Math.Max(cpts, nurbs[i].Points.Count);
                }
            }

            for (int i = 0; i < nurbs.Length; i++)
            {
                // Curves still short of the largest count are rebuilt at the common degree with
                // end tangents preserved, so their shape may shift slightly.
                if (nurbs[i].Points.Count < cpts)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The control-point count of at least one curve had to be increased.");
                    nurbs[i] = nurbs[i].Rebuild(cpts, degree, true);
                }
            }
            return nurbs;
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.ControlPointLoft_24x24;
            }
        }

        /// <summary>
        /// This identifier ties saved Grasshopper definitions to this component and must stay
        /// fixed.
        /// </summary>
        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("{5C270622-EE80-45A4-B07A-BD8FFEDE92A2}");
            }
        }
        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.secondary | GH_Exposure.obscure;
            }
        }
    }
}
