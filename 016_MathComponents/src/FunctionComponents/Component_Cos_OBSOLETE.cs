/*
 * Returns the cosine of one numeric input, read as radians, using the single-value pipeline of
 * Component_AbstractFunction, and keeps the component hidden from the toolbar.
 */
using System;
using Grasshopper.Kernel;

namespace MathComponents.FunctionComponents
{
    public class Component_Cos_OBSOLETE : Component_AbstractFunction
    {
        public Component_Cos_OBSOLETE() : base("Cosine", "Cos", "Compute the cosine of an angle.", "Scalar", "Trig")
        {
        }

        protected override double PerformOperation(double x)
        {
            // Math.Cos accepts every finite double, so only an infinite or NaN input produces NaN
            // and therefore no output.
            return Math.Cos(x);
        }

        public override GH_Exposure Exposure => GH_Exposure.hidden;
        protected override System.Drawing.Bitmap Icon => My.Resources.Resources.Cosine_24x24;

        public override Guid ComponentGuid => new Guid("{12278A4B-C131-4735-A3EE-BCB783083856}");
    }
}
