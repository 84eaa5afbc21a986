/*
 * Raises 10 to the power of its single numeric input, using the one-number-in, one-number-out
 * pipeline of Component_AbstractFunction.
 */
using System;

namespace MathComponents.FunctionComponents
{
    public class Component_10Power_OBSOLETE : Component_AbstractFunction
    {
        public Component_10Power_OBSOLETE() : base("Power of 10", "10º", "Raise 10 to the power of N.", "Scalar",
            "Polynomials")
        {
        }

        protected override double PerformOperation(double x)
        {
            // For example, x = 2 gives 100 and x = -1 gives 0.1.
            return Math.Pow(10.0, x);
        }

        protected override System.Drawing.Bitmap Icon => My.Resources.Resources.PowerOfTen_24x24;

        public override Guid ComponentGuid => new Guid("{ED766861-662D-4462-90F6-29F87F8529CF}");
    }
}
