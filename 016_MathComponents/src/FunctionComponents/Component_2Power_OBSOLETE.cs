/*
 * Raises 2 to the power of its single numeric input, using the one-number-in, one-number-out
 * pipeline of Component_AbstractFunction.
 */
using System;

namespace MathComponents.FunctionComponents
{
    public class Component_2Power_OBSOLETE : Component_AbstractFunction
    {
        public Component_2Power_OBSOLETE() : base("Power of 2", "2º", "Raise 2 to the power of N.", "Scalar",
            "Polynomials")
        {
        }

        protected override double PerformOperation(double x)
        {
            // For example, x = 3 gives 8, x = -1 gives 0.5 and x = 0.5 gives about 1.414.
            return Math.Pow(2.0, x);
        }

        protected override System.Drawing.Bitmap Icon => My.Resources.Resources.TwoPower_24x24;

        public override Guid ComponentGuid => new Guid("{A8BC9C24-1BCE-4b92-B7BA-ABCED2457C22}");
    }
}
