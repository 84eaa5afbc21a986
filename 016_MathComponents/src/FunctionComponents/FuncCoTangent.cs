/*
 * Computes the cotangent of an angle as 1/tan, with overrides for int, double and complex inputs.
 * A tangent too close to zero maps to the largest finite double of matching sign instead of being
 * divided.
 */
using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;

namespace MathComponents.FunctionComponents
{
    public class FuncCoTangent : AbstractGenericFunction
    {
        public FuncCoTangent() : base("CoTangent", "Cot",
            "Compute the co-tangent (reciprocal of the Tangent) of an angle.", "Maths", "Trig")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // This line assumes the base class registers input 0 as a Param_GenericObject. Any
            // other parameter type makes the cast throw InvalidCastException.
            base.RegisterInputParams(pManager);
            ((Param_GenericObject)pManager[0]).AngleParameter = true;
        }

        public override GH_Exposure Exposure => GH_Exposure.secondary | GH_Exposure.obscure;

        public override Guid ComponentGuid => new Guid("{1F602C33-F38E-4f47-898B-359F0A4DE3C2}");

        protected override System.Drawing.Bitmap Icon => My.Resources.Resources.CoTangent_24x24;

        protected override object? Func_Int(int x)
        {
            return Func_Num(x);
        }

        protected override object? Func_Num(double x)
        {
            var d = Math.Tan(x);
            // Only |tan| below 1E-128 takes this branch. For x = 0, tan is 0, which is not
            // negative, so the result is double.MaxValue. For x = π, tan is about -1.22E-16, well
            // above the threshold, so the result is about -8.2E15.
            if (Math.Abs(d) < 1E-128)
            {
                if (d < 0.0)
                    return double.MinValue;
                return double.MaxValue;
            }

            return 1.0 / d;
        }

        protected override object? Func_Cpx(Complex x)
        {
            return x.CoTan();
        }
    }
}
