/*
 * Simplifies one curve with all simplification options, using optional distance and angle
 * tolerances that default to the document's. It outputs either the simplified curve or the
 * original, plus a flag saying which was returned.
 */
using System;
using System.Linq;

using Rhino.Geometry;

using Grasshopper;
using Grasshopper.Kernel;


namespace CurveComponents
{
    public class Component_SimplifyCurve :
      GH_Component
    {
        public Component_SimplifyCurve() : base("Simplify Curve", "Simplify",
          "Simplify a curve.",
          "Curve", "Util")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Curve to simplify", GH_ParamAccess.item);
            pManager.AddNumberParameter("Tolerance", "t", "Optional deviation tolerance (if omitted, the current document tolerance is used)", GH_ParamAccess.item);
            pManager.AddNumberParameter("Angle Tolerance", "a", "Optional angle tolerance (if omitted, the current document tolerance is used)", GH_ParamAccess.item);
            pManager[1].Optional = true;
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Simplified curve", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Simplified", "S", "True if curve was modified in any way", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Curve crv = null;
            if (!DA.GetData(0, ref crv)) { return; }

            // Document tolerances are set first, and GetData replaces them only when the optional
            // inputs carry data.
            double tol = DocumentTolerance();
            DA.GetData(1, ref tol);

            double angleTol = DocumentAngleTolerance();
            DA.GetData(2, ref angleTol);

            // CurveSimplifyOptions.All allows every kind of simplification Curve.Simplify
            // supports.
            Curve simple = crv.Simplify(CurveSimplifyOptions.All, tol, angleTol);
            // A null result is treated as no change: the original curve is output and the flag is
            // false.
            if (simple == null)
            {
                DA.SetData(0, crv);
                DA.SetData(1, false);
                return;
            }

            DA.SetData(0, simple);
            // The flag is true whenever Simplify returned a curve.
            DA.SetData(1, true);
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
                return new Guid("{922DC7E5-0F0E-4c21-AE4B-F6A8654E63F6}");
            }
        }
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.SimplifyCurve_24x24;
            }
        }
    }
}
