/*
 * Returns the natural logarithm of one numeric input, using the single-value pipeline of
 * Component_AbstractFunction.
 */
using System;

namespace MathComponents.FunctionComponents
{
    public class Component_Ln_OBSOLETE : Component_AbstractFunction
    {
        public Component_Ln_OBSOLETE() : base("Natural logarithm", "Ln",
            "Compute the natural logarithm of a number.", "Scalar", "Polynomials")
        {
        }

        protected override double PerformOperation(double x)
        {
            // x = e gives 1. x = 0 gives negative infinity, which is output. A negative x gives
            // NaN, so SolveInstance writes nothing.
            return Math.Log(x);
        }

        protected override System.Drawing.Bitmap Icon => My.Resources.Resources.NaturalLogarithm_24x24;

        public override Guid ComponentGuid => new Guid("{8B62751F-6FB4-4d03-A238-11AD6DB7483E}");
    }
}
