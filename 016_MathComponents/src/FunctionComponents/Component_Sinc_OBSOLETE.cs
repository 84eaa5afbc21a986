/*
 * Returns sin(x)/x for one numeric input, using the single-value pipeline of
 * Component_AbstractFunction, with a special case at zero.
 */
using System;
using Grasshopper.Kernel;

namespace MathComponents.FunctionComponents
{
    public class Component_Sinc_OBSOLETE : Component_AbstractFunction
    {
        public Component_Sinc_OBSOLETE() : base("Sinc", "Sinc", "Compute the sinc (Sinus Cardinalis) of an angle.",
            "Scalar", "Trig")
        {
        }

        protected override double PerformOperation(double x)
        {
            // At zero the quotient would be 0/0 = NaN and the output would be dropped, so the
            // limit value 1 is returned instead. Away from zero, x = π/2 gives about 0.637.
            if (Math.Abs(x) < 1E-32)
                return 1.0;
            return Math.Sin(x) / x;
        }

        public override GH_Exposure Exposure => GH_Exposure.hidden;

        protected override System.Drawing.Bitmap Icon => My.Resources.Resources.Sinc_24x24;

        public override Guid ComponentGuid => new Guid("{DA4BE42B-BA75-4249-A685-69CE78B6EE44}");
    }
}
