/*
 * Rounds one number three ways: to the nearest integer with halves away from zero, down to the
 * floor, and up to the ceiling. All three are returned as Int32 values.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

namespace MathComponents.OperatorComponents
{
    public class Function_Round : GH_Component
    {
        public Function_Round() : base("Round", "Round", "Round a floating point value.", "Maths", "Util") {}

        protected override Bitmap Icon => My.Resources.Resources.Round_24x24;

        public override Guid ComponentGuid => new Guid("{A50C4A3B-0177-4c91-8556-DB95DE6C56C8}");

        public override GH_Exposure Exposure => GH_Exposure.secondary | GH_Exposure.obscure;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddNumberParameter("Number", "x", "Number to round", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddIntegerParameter("Nearest", "N", "Integer nearest to x", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Floor", "F", "First integer smaller than or equal to x", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Ceiling", "C", "First integer larger than or equal to x", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            double x = default;
            // With no input value, no output is set for this iteration.
            if (DA.GetData(0, ref x))
            {
                // AwayFromZero sends 2.5 to 3 and −2.5 to −3 instead of rounding to even.
                // Convert.ToInt32 throws OverflowException for results outside the Int32 range.
                DA.SetData(0, Convert.ToInt32(Math.Round(x, MidpointRounding.AwayFromZero)));
                // Example: x = −1.5 gives floor −2 and ceiling −1.
                DA.SetData(1, Convert.ToInt32(Math.Floor(x)));
                DA.SetData(2, Convert.ToInt32(Math.Ceiling(x)));
            }
        }
    }
}
