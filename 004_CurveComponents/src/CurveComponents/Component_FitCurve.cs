/*
 * Refits a single curve with Curve.Fit. It uses the input curve's degree and the document
 * tolerance unless the optional Degree and Tolerance inputs supply other values.
 */
using System;

using Rhino.Geometry;

using Grasshopper;
using Grasshopper.Kernel;

namespace CurveComponents
{
    /// <summary>
    /// Fit a curve along another curve.
    /// </summary>
    public class Component_FitCurve :
      GH_Component
    {
        public Component_FitCurve() : base("Fit Curve", "Fit",
          "Fit a curve along another curve.",
          "Curve", "Util")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Curve to fit", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Degree", "D", "Optional degree of curve (if omitted, input degree is used)", GH_ParamAccess.item);
            pManager.AddNumberParameter("Tolerance", "Ft", "Tolerance for fitting (if omitted, document tolerance is used)", GH_ParamAccess.item);
            pManager[1].Optional = true;
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Fitted curve", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Curve crv = null;
            if (!DA.GetData(0, ref crv)) { return; }

            // The defaults are set before reading, because GetData leaves the variable untouched
            // when an optional input has no data.
            int deg = crv.Degree;
            DA.GetData(1, ref deg);

            double tol = DocumentTolerance();
            DA.GetData(2, ref tol);

            // The fitted result goes straight to the output with no null check; a failed fit sets
            // a null item.
            Curve fitCrv = crv.Fit(deg, tol, -1);
            DA.SetData(0, fitCrv);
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
                return new Guid("{A3F9F19E-3E6C-4ac7-97C3-946DE32C3E8E}");
            }
        }
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.FitCrv_24x24;
            }
        }
    }
}
