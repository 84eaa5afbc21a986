/*
 * Converts one curve into a polyline approximation under distance and angle tolerances and
 * optional minimum and maximum segment lengths, and also outputs the number of segments. Before
 * each solve, the angle input is checked to see whether the user entered degrees. SolveInstance
 * reads that cached flag and converts to radians before calling Curve.ToPolyline.
 */
using System;
using System.Collections.Generic;

using Rhino;
using Rhino.Geometry;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;

namespace CurveComponents
{
    /// <summary>
    /// Convert a curve to a polyline
    /// </summary>
    public class Component_CurveToPolyline :
      GH_Component
    {
        /// <summary>
        /// Set in BeforeSolveInstance and read in SolveInstance, so the angle unit is decided once
        /// per solution rather than per data item.
        /// </summary>
        bool m_degrees;

        public Component_CurveToPolyline() : base("Curve To Polyline", "ToPoly",
          "Convert a curve to a polyline.",
          "Curve", "Util")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Curve to simplify", GH_ParamAccess.item);
            pManager.AddNumberParameter("Tolerance (distance)", "Td", "Deviation tolerance", GH_ParamAccess.item, 0.0);
            pManager.AddAngleParameter("Tolerance (angle)", "Ta", "Angle tolerance in radians", GH_ParamAccess.item, 0.0);
            pManager.AddNumberParameter("MinEdge", "E-", "Optional minimum allowed segment length", GH_ParamAccess.item);
            pManager.AddNumberParameter("MaxEdge", "E+", "Optional maximum allowed segment length", GH_ParamAccess.item);
            pManager[3].Optional = true;
            pManager[4].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Polyline", "P", "Converted curve", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Segments", "S", "Number of polyline segments", GH_ParamAccess.item);
        }

        protected override void BeforeSolveInstance()
        {
            m_degrees = false;

            // The angle input is a number parameter; UseDegrees reflects the unit chosen on it in
            // the canvas.
            Param_Number np = Params.Input[2] as Param_Number;
            if (np != null)
            {
                m_degrees = np.UseDegrees;
            }
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Curve crv = null;
            double tdist = 0.0, tangl = 0.0, mine = 0.0, maxe = 0.0;
            if (!DA.GetData(0, ref crv)) { return; }
            if (!DA.GetData(1, ref tdist)) { return; }
            if (!DA.GetData(2, ref tangl)) { return; }

            // The edge lengths are optional, so a failed read leaves the current value in place.
            // If MaxEdge is omitted it takes MinEdge's value, so the max-below-min check cannot
            // fail on that account.
            DA.GetData(3, ref mine);
            maxe = mine;
            DA.GetData(4, ref maxe);

            if(m_degrees) { tangl = RhinoMath.ToRadians(tangl); }
            
            // Negative inputs are lifted to zero. For example, Td = -0.5 becomes 0 before reaching
            // ToPolyline.
            if (tdist <= 0.0) { tdist = 0.0; }
            if (tangl <= 0.0) { tangl = 0.0; }
            if (mine <= 0.0) { mine = 0.0; }
            if (maxe <= 0.0) { maxe = 0.0; }
            // This is checked after clamping. For example, E- = 2 and E+ = -1 gives max 0, which
            // is below min 2 and stops the solve.
            if (maxe < mine) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Maximum edge length must be larger than minimum edge length"); return; }

            // These ToPolyline arguments are not exposed as inputs and are passed as zero; the
            // start point is kept.
            int mainSegmentCount = 0;
            int subSegmentCount = 0;
            double maxChordLengthRatio = 0.0;
            double maxAspectRatio = 0.0;
            bool keepStartPoint = true;

            PolylineCurve pline = crv.ToPolyline(mainSegmentCount, subSegmentCount, tangl, maxChordLengthRatio, 
                                                    maxAspectRatio, tdist, mine, maxe, keepStartPoint);

            // When conversion fails, a null curve and a count of 0 are written so the outputs stay
            // aligned with the input item.
            if (pline == null) { DA.SetData(0, null); DA.SetData(1, 0); return; }
            DA.SetData(0, pline);
            // The segment count is the number of spans, one per polyline segment.
            DA.SetData(1, pline.SpanCount);
        }

        public override IEnumerable<string> Keywords => new string[] { "Convert" };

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
                return new Guid("{2956D989-3599-476F-BC92-1D847AFF98B6}");
            }
        }
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.CurveToPolyline_24x24;
            }
        }
    }
}
