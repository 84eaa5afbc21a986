/*
 * Raises e to the power of its single numeric input, using the one-number-in, one-number-out
 * pipeline of Component_AbstractFunction.
 */
using System;

namespace MathComponents.FunctionComponents
{
    public class Component_EPower_OBSOLETE : Component_AbstractFunction
    {
        public Component_EPower_OBSOLETE() : base("Power of E", "Eº", "Raise e to the power of N.", "Scalar",
            "Polynomials")
        {
        }

        protected override double PerformOperation(double x)
        {
            // x = 1 gives about 2.71828. A large x such as 1000 overflows to positive infinity,
            // which is not NaN and so is still output.
            return Math.Pow(Math.E, x);
        }

        protected override System.Drawing.Bitmap Icon => My.Resources.Resources.ePower_24x24;

        public override Guid ComponentGuid => new Guid("{5F212B16-82A0-4699-BE4C-11529A9810AE}");
    }
}
