/*
 * Splits a curve at a parameter and measures both sides: the length from the domain start to the
 * parameter, and the length from the parameter to the domain end. Each side is measured and
 * validated on its own, so one output can be filled while the other gets a warning.
 */
using System;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;
using CurveComponents.Properties;

namespace AnalysisComponents
{
    public class Component_LengthParameter : GH_Component
    {
        public Component_LengthParameter()
			: base( "Length Parameter", "LenP", "Measure the length of a curve to and from a parameter.", "Curve", "Analysis" )
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Curve to measure", GH_ParamAccess.item);
            pManager.AddNumberParameter("Parameter", "P", "Parameter along curve", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("Length", "L-", "Curve length from start to parameter", GH_ParamAccess.item);
            pManager.AddNumberParameter("Length", "L+", "Curve length from parameter to end", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
			Curve c = null;
            double t = 0;
            if(!DA.GetData(0, ref c)) { return; }
			if(!DA.GetData(1, ref t)) { return; }

			// For a domain [0,10] and t = 4, the two pieces are [0,4] and [4,10].
			Interval i0 = new Interval(c.Domain.Min, t);
			Interval i1 = new Interval(t, c.Domain.Max);
			// Both intervals are made increasing so that a parameter outside the domain still
			// gives an increasing interval; for example, t = 12 turns [12,10] into [10,12].
			i0.MakeIncreasing();
			i1.MakeIncreasing();
			double l0 = c.GetLength(i0);
			double l1 = c.GetLength(i1);
			if(RhinoMath.IsValidDouble(l0)) { DA.SetData(0, l0); }
			else { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Length calculation failed from start to parameter"); }
			if(RhinoMath.IsValidDouble(l1)) { DA.SetData(1, l1); }
			else { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Length calculation failed from parameter to end"); }
        }

        protected override System.Drawing.Bitmap Icon => Resources.CurveLengthParameter_24x24;
        public override GH_Exposure Exposure => GH_Exposure.quarternary | GH_Exposure.obscure;
        public override Guid ComponentGuid => new Guid("{A1C16251-74F0-400f-9E7C-5E379D739963}");
    }
}
