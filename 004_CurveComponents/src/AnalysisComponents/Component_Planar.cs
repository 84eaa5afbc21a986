/*
 * Tests a curve for planarity within document tolerance. A planar curve outputs true, its plane
 * and a deviation of 0. Otherwise the curve is converted to NURBS and sampled at about 500 evenly
 * spaced parameters. A best-fit plane and its deviation are then output with Planar set to false.
 * If the conversion fails, the frame at the curve start is output as the plane and the deviation
 * is NaN.
 */
using Grasshopper.Kernel;
using Rhino.Collections;
using Rhino.Display;
using Rhino.Geometry;
using System;
using System.Drawing;

namespace AnalysisComponents
{
    public class Component_Planar : GH_Component
    {
        public Component_Planar() : base("Planar", "Planar", "Test a curve for planarity.", "Curve", "Analysis") { }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager) => pManager.AddCurveParameter("Curve", "C", "Curve to evaluate", GH_ParamAccess.item);

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddBooleanParameter("Planar", "p", "Planarity of curve", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Plane", "P", "Curve plane", GH_ParamAccess.item);
            pManager.AddNumberParameter("Deviation", "D", "Deviation from curve plane", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Curve crv = null;
            if (!DA.GetData(0, ref crv)) return;

            Plane plane;
            // Planar curves skip sampling, and their deviation is reported as 0 rather than
            // measured.
            if (crv.TryGetPlane(out plane, DocumentTolerance()))
            {
                DA.SetData(0, true);
                DA.SetData(1, plane);
                DA.SetData(2, 0.0);
                return;
            }

            var nc = crv.ToNurbsCurve();
            if (nc == null) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Curve could not be converted"); crv.FrameAt(crv.Domain.Min, out plane); DA.SetData(0, false); DA.SetData(1, plane); DA.SetData(2, double.NaN); return; }
            Point3dList start_points = new Point3dList();
            double t;
            double t1 = nc.Domain.Max;
            // The step is 1/500 of the domain length; for example, domain 0 to 10 is sampled every
            // 0.02. The loop stops before t1, so the end point itself is not sampled.
            double tolerance = 0.002 * nc.Domain.Length;

            for (t = nc.Domain.Min; t < t1; t += tolerance) start_points.Add(nc.PointAt(t));

            double dev;
            // dev receives the largest distance from the sampled points to the fitted plane.
            Plane.FitPlaneToPoints(start_points, out plane, out dev);

            DA.SetData(0, false);
            DA.SetData(1, plane);
            DA.SetData(2, dev);
        }

        public override GH_Exposure Exposure => GH_Exposure.secondary | GH_Exposure.obscure;

        public override Guid ComponentGuid => new Guid("{5816EC9C-F170-4c59-AC44-364401FF84CD}");

        protected override Bitmap Icon => CurveComponents.Properties.Resources.CurvePlanarity_24x24;
    }
}
