/*
 * Computes the secant of an angle as 1/cos, with overrides for int, double and complex inputs. A
 * cosine too close to zero maps to the largest finite double of matching sign instead of being
 * divided.
 */
using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;

namespace MathComponents.FunctionComponents
{
    public class FuncSecant : AbstractGenericFunction
    {
        public FuncSecant() : base("Secant", "Sec", "Compute the secant (reciprocal of the Cosine) of an angle.",
            "Maths", "Trig")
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

        public override Guid ComponentGuid => new Guid("{60103DEF-1BB7-4700-B294-3A89100525C4}");

        protected override System.Drawing.Bitmap Icon => My.Resources.Resources.Secant_24x24;

        protected override object? Func_Int(int x)
        {
            return Func_Num(x);
        }

        protected override object? Func_Num(double x)
        {
            var d = Math.Cos(x);
            // Only |cos| below 1E-128 takes this branch. For x = 0 the result is 1. For x = π/2,
            // cos is about 6.1E-17, above the threshold, so the result is about 1.6E16.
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
            return x.Secant();
        }
    }
}
