/*
 * Outputs the arc length of one curve over its whole domain; when the computed length is not a
 * valid number it raises a warning and leaves the output empty.
 */
using System;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;
using CurveComponents.Properties;

namespace AnalysisComponents
{
    public class Component_Length : GH_Component
    {
        public Component_Length()
			: base( "Length", "Len", "Measure the length of a curve.", "Curve", "Analysis" )
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Curve to measure", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("Length", "L", "Curve length", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
			Curve c = null;
            if(!DA.GetData(0, ref c)) { return; }
			double l = c.GetLength();
			// IsValidDouble rejects NaN, infinities and RhinoMath.UnsetValue, so a failed length
			// calculation never reaches the output.
			if(!RhinoMath.IsValidDouble(l))
			{
				AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Length calculation failed on curve geometry");
				return;
			}
			DA.SetData(0, l);
        }

        protected override System.Drawing.Bitmap Icon => Resources.CurveLength_24x24;
        public override GH_Exposure Exposure => GH_Exposure.quarternary;
        public override Guid ComponentGuid => new Guid("{C75B62FA-0A33-4da7-A5BD-03FD0068FD93}");
    }
}
