/*
 * Converts one number from degrees to radians with RhinoMath.ToRadians. It also accepts init code,
 * which it routes to its single input.
 */
using System;
using Grasshopper.Kernel;
using Rhino;

namespace MathComponents.FunctionComponents
{
    public class FuncToRadians : GH_Component, IGH_InitCodeAware
    {
        public FuncToRadians() : base("Radians", "Rad", "Convert an angle specified in degrees to radians", "Maths",
            "Trig")
        {
        }

        public void SetInitCode(string code)
        {
            // Forwards the init code text to input parameter 0, which is the Degrees input.
            AssignInitCodeToInputParameter(0, code);
        }

        protected override System.Drawing.Bitmap Icon => My.Resources.Resources.DegreesToRadians_24x24;

        public override Guid ComponentGuid => new Guid("{A4CD2751-414D-42ec-8916-476EBF62D7FE}");

        public override GH_Exposure Exposure => GH_Exposure.tertiary;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddNumberParameter("Degrees", "D", "Angle in degrees", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("Radians", "R", "Angle in radians", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            double degrees = 0.0;
            // When no value is available, this iteration ends without output.
            if (!DA.GetData(0, ref degrees))
                return;
            // For example, 180 gives π ≈ 3.1416 and 90 gives about 1.5708.
            DA.SetData(0, RhinoMath.ToRadians(degrees));
        }
    }
}
