/*
 * Converts one number from radians to degrees with RhinoMath.ToDegrees. It also accepts init code,
 * which it routes to its single input.
 */
using System;
using Grasshopper.Kernel;
using Rhino;

namespace MathComponents.FunctionComponents
{
    public class FuncToDegrees : GH_Component, IGH_InitCodeAware
    {
        public FuncToDegrees() : base("Degrees", "Deg", "Convert an angle specified in radians to degrees", "Maths",
            "Trig")
        {
        }

        public void SetInitCode(string code)
        {
            // Forwards the init code text to input parameter 0, which is the Radians input.
            AssignInitCodeToInputParameter(0, code);
        }

        protected override System.Drawing.Bitmap Icon => My.Resources.Resources.RadiansToDegrees_24x24;

        public override Guid ComponentGuid => new Guid("{0D77C51E-584F-44e8-AED2-C2DDF4803888}");

        public override GH_Exposure Exposure => GH_Exposure.tertiary;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddNumberParameter("Radians", "R", "Angle in radians", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("Degrees", "D", "Angle in degrees", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            double radians = 0.0;
            // When no value is available, this iteration ends without output.
            if (!DA.GetData(0, ref radians))
                return;
            // For example, π gives 180 and 1 gives about 57.296.
            DA.SetData(0, RhinoMath.ToDegrees(radians));
        }
    }
}
