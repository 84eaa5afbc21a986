/*
 * Returns the base-10 logarithm of one numeric input, using the single-value pipeline of
 * Component_AbstractFunction.
 */
using System;

namespace MathComponents.FunctionComponents
{
    public class Component_Log_OBSOLETE : Component_AbstractFunction
    {
        public Component_Log_OBSOLETE() : base("Logarithm", "Log", "Compute the Base-10 logarithm of a number.",
            "Scalar", "Polynomials")
        {
        }

        protected override double PerformOperation(double x)
        {
            // x = 1000 gives 3. Zero gives negative infinity, which is output, and a negative
            // input gives NaN, which leaves the output empty.
            return Math.Log10(x);
        }

        protected override System.Drawing.Bitmap Icon => My.Resources.Resources.Logarithm_24x24;

        public override Guid ComponentGuid => new Guid("{D0787F37-D976-48c9-A4B0-29D6C4059CF3}");
    }
}
