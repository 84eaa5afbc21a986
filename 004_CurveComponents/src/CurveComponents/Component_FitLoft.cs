/*
 * Lofts a surface through a list of curves by sampling each curve. A unit square in the world XY
 * plane is rebuilt as a NURBS surface with the requested U count and degrees and one control-point
 * row per curve. Each control point's X coordinate, which lies between 0 and 1, is then used as a
 * normalised length along the curve for its row. That point replaces the control point, so the
 * surface's U spacing comes from the reference surface. The static CreatePlanarSurface overloads
 * are shared with the control-point loft component.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino.Geometry.Collections;

namespace CurveComponents
{
    /// <summary>
    /// Loft through selected curves.
    /// </summary>
    public class Component_FitLoft : GH_Component
    {
        public Component_FitLoft() :
          base("Fit Loft", "FitLoft",
              "Create a loft fitted through a set of curves.",
              "Surface", "Freeform")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "C", "Section curves", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Count U", "Nu", "Number of points along curve direction", GH_ParamAccess.item, 15);
            pManager.AddIntegerParameter("Degree U", "Du", "Degree along curve direction", GH_ParamAccess.item, 5);
            pManager.AddIntegerParameter("Degree V", "Dv", "Degree perpendicular to curve direction", GH_ParamAccess.item, 5);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Surface", "S", "Loft result", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess access)
        {
            var curves = new List<Curve>();
            int countU = 0, degreeU = 0, degreeV = 0;

            if (!access.GetDataList(0, curves)) { return; }
            if (!access.GetData(1, ref countU)) { return; }
            if (!access.GetData(2, ref degreeU)) { return; }
            if (!access.GetData(3, ref degreeV)) { return; }

            // Removal runs backwards so indices still to be visited do not move.
            for (int i = curves.Count - 1; i >= 0; i--)
            {
                if (curves[i] == null)
                {
                    curves.RemoveAt(i);
                }
            }

            if (curves.Count < 2)
            {
                 AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "At least two curves are required for a loft.");
                return;
            }

            if (countU < 2) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "U count must be at least 2."); }
            // Counts and degrees are clamped after warning, so the solve continues. For example,
            // Nu = 1 becomes 2, and Du = 0 becomes 2.
            countU = Math.Max(countU, 2);

            if (degreeU < 2) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "U degree must be at least 2."); }
            if (degreeU > 11) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "U degree may not exceed 11."); }
            degreeU = Math.Max(Math.Min(degreeU, 11), 2);

            if (degreeV < 2) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "V degree must be at least 2."); }
            if (degreeV > 11) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "V degree may not exceed 11."); }
            degreeV = Math.Max(Math.Min(degreeV, 11), 2);

            if (degreeU >= countU) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "U degree may not exceed the U count - 1"); }
            // The U degree must stay below the point count. With Nu = 2 and Du = 5, the degree
            // becomes 1, which is below the minimum of 2 enforced just above.
            degreeU = Math.Min(degreeU, countU - 1);

            if (degreeV >= curves.Count) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "V degree may not exceed the curve count - 1."); }
            // The V direction has one control point per curve, so 4 curves allow at most degree 3.
            degreeV = Math.Min(degreeV, curves.Count - 1);

            //Create reference surface
            NurbsSurface srf = CreatePlanarSurface(degreeU, degreeV, countU, curves.Count);

            //Assign control-points to surface
            for (int v = 0; v < srf.Points.CountV; v++)
            {
                for (int u = 0; u < srf.Points.CountU; u++)
                {
                    // The point is read back so its weight is kept while only its location
                    // changes.
                    ControlPoint cp = srf.Points.GetControlPoint(u, v);
                    
                    double px = cp.X;
                    Point3d pt;
                    // Values at or beyond the ends snap to the curve's end points instead of going
                    // through the length lookup.
                    if (px <= 0.0) { pt = curves[v].PointAtStart; }
                    else if (px >= 1.0) { pt = curves[v].PointAtEnd; }
                    else { pt = curves[v].PointAtNormalizedLength(px); }

                    cp.Location = pt;
                    srf.Points.SetControlPoint(u, v, cp);
                }
            }

            access.SetData(0, srf);
        }

        /// <summary>
        /// Returns a unit-square plane in world XY, rebuilt to the given degrees and control-point
        /// counts.
        /// </summary>
        public static NurbsSurface CreatePlanarSurface(int degreeU, int degreeV, int countU, int countV)
        {
            PlaneSurface pSrf = new PlaneSurface(Plane.WorldXY, new Interval(0, 1), new Interval(0, 1));
            return pSrf.Rebuild(degreeU, degreeV, countU, countV);
        }

        /// <summary>
        /// Builds a reference surface whose U direction copies the basis curve's degree and point
        /// count, then overwrites the U knots with the curve's knots. The counts match because the
        /// degree and point count are identical, so the knot vector also matches the curve.
        /// </summary>
        public static NurbsSurface CreatePlanarSurface(NurbsCurve basis, int degreeV, int countV)
        {
            PlaneSurface pSrf = new PlaneSurface(Plane.WorldXY, new Interval(0, 1), new Interval(0, 1));
            NurbsSurface srf = pSrf.Rebuild(basis.Degree, degreeV, basis.Points.Count, countV);

            for (int i = 0; i < basis.Knots.Count; i++)
            {
                srf.KnotsU[i] = basis.Knots[i];
            }

            return srf;
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.FitLoft_24x24;
            }
        }

        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("{342AA574-1327-4BC2-8DAF-203DA2A45676}");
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
