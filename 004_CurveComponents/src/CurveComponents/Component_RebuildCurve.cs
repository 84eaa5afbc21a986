/*
 * Rebuilds a curve to a given number of control points and a degree, optionally keeping its end
 * tangents. The degree defaults to the input curve's own degree when the optional input is empty.
 */
using System;

using Rhino.Geometry;

using Grasshopper;
using Grasshopper.Kernel;


namespace CurveComponents
{
    /// <summary>
    /// Rebuild a curve with a specific number of control-points.
    /// </summary>
    public class Component_RebuildCurve :
      GH_Component
    {
        public Component_RebuildCurve() : base("Rebuild Curve", "ReB",
          "Rebuild a curve with a specific number of control-points.",
          "Curve", "Util")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Curve to rebuild", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Degree", "D", "Optional degree of curve (if omitted, input degree is used)", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Count", "N", "Number of control points", GH_ParamAccess.item, 10);
            pManager.AddBooleanParameter("Tangents", "T", "Preserve curve end tangents", GH_ParamAccess.item, false);
            pManager[1].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Rebuild curve", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Curve crv = null;
            if (!DA.GetData(0, ref crv)) { return; }

            // The curve's degree is the default, because GetData does not overwrite it when input
            // 1 has no data.
            int deg = crv.Degree;
            DA.GetData(1, ref deg);

            int count = 0;
            if (!DA.GetData(2, ref count)) { return; }
            // The warning is raised here, but the count passed to Rebuild below is the value that
            // was read.
            if (count > 1000) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Rebuild count is limited to 1000 points."); }

            bool tan = false;
            if (!DA.GetData(3, ref tan)) { return; }

            // The result of Curve.Rebuild goes to the output directly; a null result becomes a
            // null output item.
            NurbsCurve rebd = crv.Rebuild(count, deg, tan);
            DA.SetData(0, rebd);
        }
        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.tertiary | GH_Exposure.obscure;
            }
        }
        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("{9333C5B3-11F9-423c-BBB5-7E5156430219}");
            }
        }
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.RebuildCurve_24x24;
            }
        }
    }
}
