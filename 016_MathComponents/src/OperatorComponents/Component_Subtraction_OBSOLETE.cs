using System;
using System.Drawing;
using Grasshopper.Kernel;

namespace MathComponents.OperatorComponents
{
    /// <summary>
    /// Binary operator that subtracts B from A; hidden from the toolbar but kept so saved
    /// definitions referencing its ID still load.
    /// </summary>
    public class Component_Subtraction_OBSOLETE : Component_AbstractOperator
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="MathComponents.OperatorComponents.Component_Subtraction_OBSOLETE" />
        ///     class.
        /// </summary>
        public Component_Subtraction_OBSOLETE() : base("Subtraction", "Minus", "Subtract two numbers.", "Scalar",
            "Operators")
        {
        }

        /// <summary>
        ///     Gets the exposure.
        /// </summary>
        /// <value>The exposure.</value>
        public override GH_Exposure Exposure
        {
            // Hidden exposure removes the component from the ribbon without breaking files that
            // already contain it.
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
            // Order matters: the result is A minus B, so 5 and 3 give 2 while 3 and 5 give -2.
            return A - B;
        }

        /// <summary>
        ///     Gets the icon.
        /// </summary>
        /// <value>The icon.</value>
        protected override Bitmap Icon
        {
            get { return MathComponents.My.Resources.Resources.Subtraction_24x24; }
        }

        /// <summary>
        ///     Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        /// <returns>Unique ID</returns>
        public override Guid ComponentGuid
        {
            // Saved definitions resolve the component through this ID; editing it orphans existing
            // instances.
            get { return new Guid("{F4A20A34-97E6-4ff5-9B26-7F7ED7A1E333}"); }
        }
    }
}
