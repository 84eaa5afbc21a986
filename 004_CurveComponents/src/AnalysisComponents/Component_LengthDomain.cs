/*
 * Measures the arc length of a curve over a given subdomain and returns it signed: a reversed
 * interval yields a negative length, and a zero-width interval yields 0 without measuring. An
 * invalid result raises a warning and leaves the output empty.
 */
using System;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;
using CurveComponents.Properties;

namespace AnalysisComponents
{
    public class Component_LengthDomain : GH_Component
    {
        public Component_LengthDomain()
			: base( "Length Domain", "LenD", "Measure the length of a curve subdomain.", "Curve", "Analysis" )
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Curve to measure", GH_ParamAccess.item);
            pManager.AddIntervalParameter("Domain", "D", "Subdomain of curve to measure", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("Length", "L", "Curve length on sub domain", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
			Curve c = null;
            Interval i = Interval.Unset;
            if(!DA.GetData(0, ref c)) { return; }
			// The interval has no default and is not optional, so both inputs must arrive before
			// anything is computed.
			if(!DA.GetData(1, ref i)) { return; }

			// A singleton interval such as [3,3] spans no part of the curve, so 0 is output
			// directly.
			if(i.IsSingleton)
			{
				DA.SetData(0, 0.0);
				return;
			}
			
			bool b = i.IsDecreasing;
			// GetLength receives an increasing interval, and the original direction is kept in b.
			// For D = [5,2] the length is measured on [2,5] and output as its negative.
			if(b) { i.MakeIncreasing(); }

			double l = c.GetLength(i);
			if(!RhinoMath.IsValidDouble(l))
			{
				AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Length calculation failed on curve subdomain");
				return;
			}
			DA.SetData(0, b ? -l : l);
        }

        protected override System.Drawing.Bitmap Icon => Resources.CurveLengthDomain_24x24;
        public override GH_Exposure Exposure => GH_Exposure.quarternary | GH_Exposure.obscure;
        public override Guid ComponentGuid => new Guid( "{188EDD02-14A9-4828-A521-34995B0D1E4A}" );
    }
}
