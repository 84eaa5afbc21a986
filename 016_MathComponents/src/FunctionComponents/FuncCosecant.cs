/*
 * Computes the cosecant of an angle as 1/sin, with overrides for int, double and complex inputs. A
 * sine too close to zero maps to the largest finite double of matching sign instead of being
 * divided.
 */
using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;

namespace MathComponents.FunctionComponents
{
    public class FuncCosecant : AbstractGenericFunction
    {
        public FuncCosecant() : base("CoSecant", "Csc", "Compute the co-secant (reciprocal of the Sine) of an angle.",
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

        public override Guid ComponentGuid => new Guid("{D222500B-DFD5-45e0-933E-EABEFD07CBFA}");

        protected override System.Drawing.Bitmap Icon => My.Resources.Resources.CoSecant_24x24;

        protected override object? Func_Int(int x)
        {
            return Func_Num(x);
        }

        protected override object? Func_Num(double x)
        {
            var d = Math.Sin(x);
            // Only |sin| below 1E-128 takes this branch. For x = 0, and also for -0.0 since it is
            // not less than zero, the result is double.MaxValue. For x = π, sin is about 1.22E-16,
            // so the result is about 8.2E15.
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
            return x.Cosecant();
        }
    }
}
