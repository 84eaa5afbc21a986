using System;
using System.Drawing;
using Grasshopper.Kernel;

namespace MathComponents.OperatorComponents
{
    /// <summary>
    /// Binary operator dividing A by B; a zero divisor gives a finite value instead of infinity or
    /// NaN.
    /// </summary>
    public class Component_Division_OBSOLETE : Component_AbstractOperator
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="MathComponents.OperatorComponents.Component_Division_OBSOLETE" />
        ///     class.
        /// </summary>
        public Component_Division_OBSOLETE() : base("Division", "Div", "Divide two numbers.", "Scalar", "Operators")
        {
        }

        /// <summary>
        ///     Gets the exposure.
        /// </summary>
        /// <value>The exposure.</value>
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }

        /// <summary>
        ///     Performs the operation.
        /// </summary>
        /// <param name="A">The value a.</param>
        /// <param name="B">The value b.</param>
        /// <returns>Operation result</returns>
        protected override double PerformOperation(double A, double B)
        {
            double result;
            // Zero divided by zero returns 0.0 rather than NaN. The non-short-circuit & is
            // harmless here because both sides are plain comparisons.
            if (A == 0.0 & B == 0.0)
            {
                result = 0.0;
            }
            else if (A < 0.0 & B == 0.0)
            {
                // A negative number over zero is clamped to the most negative finite double
                // instead of negative infinity.
                result = double.MinValue;
            }
            else if (A > 0.0 & B == 0.0)
            {
                // A positive number over zero is clamped to the largest finite double instead of
                // positive infinity.
                result = double.MaxValue;
            }
            else
            {
                // Only reached with a non-zero B, unless an input is NaN: NaN fails every
                // comparison above and propagates as NaN.
                result = A / B;
            }

            return result;
        }

        /// <summary>
        ///     Gets the icon.
        /// </summary>
        /// <value>The icon.</value>
        protected override Bitmap Icon
        {
            get { return MathComponents.My.Resources.Resources.Division_24x24; }
        }

        /// <summary>
        ///     Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        /// <returns>Unique ID</returns>
        public override Guid ComponentGuid
        {
            // Saved definitions resolve the component through this ID; editing it orphans existing
            // instances.
            get { return new Guid("{EC875825-61E4-4c1c-A343-0E0CEE0B321B}"); }
        }
    }
}
