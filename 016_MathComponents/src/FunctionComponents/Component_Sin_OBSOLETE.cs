/*
 * Returns the sine of one numeric input, read as radians, using the single-value pipeline of
 * Component_AbstractFunction, and keeps the component hidden from the toolbar.
 */
using System;
using Grasshopper.Kernel;

namespace MathComponents.FunctionComponents
{
    public class Component_Sin_OBSOLETE : Component_AbstractFunction
    {
        public Component_Sin_OBSOLETE() : base("Sine", "Sin", "Compute the sine of an angle.", "Scalar", "Trig")
        {
        }

        protected override double PerformOperation(double x)
        {
            // Math.Sin accepts every finite double, so only an infinite or NaN input produces NaN
            // and therefore no output.
            return Math.Sin(x);
        }

        public override GH_Exposure Exposure => GH_Exposure.hidden;
        protected override System.Drawing.Bitmap Icon => My.Resources.Resources.Sine_24x24;

        public override Guid ComponentGuid => new Guid("{ECEE923B-1B93-4cf2-ACD6-680835503437}");
    }
}
