/*
 * Lengthens or shortens a curve at each end by given distances. A positive length extends the end
 * in the chosen style (line, arc or smooth). A negative length trims that much arc length off the
 * end. SolveInstance validates the total length, maps the integer style, and applies the private
 * Extend helper once per end, in an order that depends on the signs.
 */
using System;

using Rhino.Geometry;

using Grasshopper;
using Grasshopper.Kernel;

namespace CurveComponents
{
    public class Component_ExtendCurve :
      GH_Component,
      IGH_InitCodeAware
    {
        public Component_ExtendCurve() : base("Extend Curve", "Ext",
          "Extend a curve by a specified distance.",
          "Curve", "Util")
        { }

        /// <summary>
        /// Init code typed when placing the component is applied to both length inputs, so they
        /// receive the same value.
        /// </summary>
        void IGH_InitCodeAware.SetInitCode(string code)
        {
            AssignInitCodeToInputParameter(2, code);
            AssignInitCodeToInputParameter(3, code);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Curve to extend", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Type", "T", "Type of extension (0=Line, 1=Arc, 2=Smooth)", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("Start", "L0", "Extension length at start of curve", GH_ParamAccess.item);
            pManager.AddNumberParameter("End", "L1", "Extension length at end of curve", GH_ParamAccess.item);

            // Named values let the integer Type input offer Line, Arc and Smooth choices on the
            // canvas.
            var param = pManager[1] as Grasshopper.Kernel.Parameters.Param_Integer;
            if (param != null)
            {
                param.AddNamedValue("Line", 0);
                param.AddNamedValue("Arc", 1);
                param.AddNamedValue("Smooth", 2);
            }
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Extended curve", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Curve crv = null;
            if (!DA.GetData(0, ref crv)) { return; }

            int styleVal = 0;
            if (!DA.GetData(1, ref styleVal)) { return; }

            double v0 = 0.0, v1 = 0.0;
            if (!DA.GetData(2, ref v0)) { return; }
            if (!DA.GetData(3, ref v1)) { return; }

            double len = crv.GetLength();
            // The result must have positive length. For example, with length 10, L0 = -4 and L1 =
            // -7 the total is -1, so the solve stops with an error.
            if ((len + v0 + v1) <= 1e-64)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The negative extension length is longer than the curve");
                return;
            }

            CurveExtensionStyle style = CurveExtensionStyle.Line;
            // Values other than 1 or 2 fall back to a Line extension.
            if (styleVal == 1) { style = CurveExtensionStyle.Arc; }
            if (styleVal == 2) { style = CurveExtensionStyle.Smooth; }

            Curve rc = crv;
            // If the start is shortened while the end is lengthened, the end is extended first and
            // the start trimmed afterwards.
            if ((v0 < 0.0) && (v1 >= 0.0))
            {
                rc = Extend(rc, v1, 1, style);
                rc = Extend(rc, v0, 0, style);
            }
            else
            { 
                // When both lengths are negative the start is trimmed first, and the end trim then
                // measures from the already shortened curve. For example, length 10, -2 then -3:
                // the start trim leaves 8, the end is cut at 8 - 3 = 5, and the final length is 5.
                rc = Extend(rc, v0, 0, style);
                rc = Extend(rc, v1, 1, style);
            }
            
            if (rc == null) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Curve extend failed for unknown reasons"); return; }

            DA.SetData(0, rc);
        }

        /// <summary>
        /// Returns the curve changed at one end (0 = start, anything else = end), or null if a null
        /// curve was passed in. A failed length lookup or a failed extension returns the curve
        /// unchanged.
        /// </summary>
        private Curve Extend(Curve crv, double length, int end, CurveExtensionStyle style)
        {
            if (crv == null) { return null; }
            if (Math.Abs(length) < 1e-32) { return crv; }

            Curve rc = null;
            double t = 0;
            if (length < 0.0)
            {
                if (end == 0)
                {
                    double len_old = crv.GetLength();
                    if (length >= len_old) { return null; }
                    // A start trim keeps everything from the point -length along the curve to its
                    // end, so length -2 removes the first 2 units.
                    if (!crv.LengthParameter(-length, out t)) { return crv; }
                    rc = crv.Trim(t, crv.Domain.T1);
                }
                else
                {
                    double len_old = crv.GetLength();
                    if (length >= len_old) { return null; }
                    // An end trim keeps everything up to len_old + length. For example, 10 + (-3)
                    // = 7.
                    if (!crv.LengthParameter(len_old + length, out t)) { return crv; }
                    rc = crv.Trim(crv.Domain.T0, t);
                }
                return rc;
            }

            CurveEnd curveEnd = CurveEnd.Start;
            if (end != 0) { curveEnd = CurveEnd.End; }
            rc = crv.Extend(curveEnd, length, style);
            if (rc == null) { return crv; }
            return rc;
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.primary;
            }
        }

        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("{62CC9684-6A39-422e-AEFA-ED44643557B9}");
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.ExtendCurve_24x24;
            }
        }
    }
}
