using System;
using System.Drawing;
using Grasshopper.Kernel;

namespace MathComponents.OperatorComponents
{
    /// <summary>
    /// Binary operator returning the smaller input; hidden but kept so saved definitions still
    /// load.
    /// </summary>
    public class Component_Min_OBSOLETE : Component_AbstractOperator
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="MathComponents.OperatorComponents.Component_Min_OBSOLETE" />
        ///     class.
        /// </summary>
        public Component_Min_OBSOLETE() : base("Minimum", "Min", "Find the lower of two numbers", "Scalar", "Util")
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
            // Math.Min returns NaN if either input is NaN, so NaN is never ignored in favour of
            // the other value.
            return Math.Min(A, B);
        }

        /// <summary>
        ///     Gets the icon.
        /// </summary>
        /// <value>The icon.</value>
        protected override Bitmap Icon
        {
            get { return MathComponents.My.Resources.Resources.Minimum_24x24; }
        }

        /// <summary>
        ///     Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        /// <returns>Unique ID</returns>
        public override Guid ComponentGuid
        {
            // Saved definitions resolve the component through this ID; editing it orphans existing
            // instances.
            get { return new Guid("{532B722D-9368-42ee-B99D-64A4732EE99A}"); }
        }
    }
}
