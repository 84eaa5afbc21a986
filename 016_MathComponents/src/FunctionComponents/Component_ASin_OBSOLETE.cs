/*
 * Returns the arcsine, in radians, of one numeric input through Component_AbstractFunction, after
 * a small tolerance pulls inputs that sit just outside the valid domain back onto it.
 */
using System;
using Grasshopper.Kernel;

namespace MathComponents.FunctionComponents
{
    public class Component_ASin_OBSOLETE : Component_AbstractFunction
    {
        public Component_ASin_OBSOLETE() : base("ArcSine", "ASin", "Compute the angle whose sine is the specified number.",
            "Scalar", "Trig")
        {
        }

        protected override double PerformOperation(double x)
        {
            // Inputs up to 0.001 outside [-1, 1], which rounding often produces, snap to the
            // boundary, so 1.0005 gives π/2 instead of NaN. Inputs further out still reach
            // Math.Asin and give NaN, and SolveInstance drops NaN.
            if (x < -1.0 && Math.Abs(-1.0 - x) < 0.001)
                return Math.Asin(-1.0);
            if (x > 1.0 && Math.Abs(x - 1.0) < 0.001)
                return Math.Asin(1.0);
            return Math.Asin(x);
        }

        public override GH_Exposure Exposure => GH_Exposure.hidden;

        protected override System.Drawing.Bitmap Icon => My.Resources.Resources.ArcSine_24x24;

        public override Guid ComponentGuid => new Guid("{22BBA82D-32E8-448c-A59C-F054C8843EE3}");
    }
}
