using System;
using System.Drawing;
using Grasshopper.Kernel;

namespace MathComponents.OperatorComponents
{
    /// <summary>
    /// Binary operator that multiplies its two inputs; hidden but kept so saved definitions
    /// referencing its ID still load.
    /// </summary>
    public class Component_Multiplication_OBSOLETE : Component_AbstractOperator
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="MathComponents.OperatorComponents.Component_Multiplication_OBSOLETE" />
        ///     class.
        /// </summary>
        public Component_Multiplication_OBSOLETE() : base("Multiplication", "Mult", "Multiply two numbers.", "Scalar",
            "Operators")
        {
        }

        /// <summary>
        ///     Gets the exposure.
        /// </summary>
        /// <value>The exposure.</value>
        public override GH_Exposure Exposure
        {
            // Hidden exposure keeps it off the ribbon while older files can still open it.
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
            // Plain double product: very large inputs overflow to infinity instead of raising an
            // error.
            return A * B;
        }

        /// <summary>
        ///     Gets the icon.
        /// </summary>
        /// <value>The icon.</value>
        protected override Bitmap Icon
        {
            get { return MathComponents.My.Resources.Resources.Multiplication_24x24; }
        }

        /// <summary>
        ///     Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        /// <returns>Unique ID</returns>
        public override Guid ComponentGuid
        {
            // Saved definitions resolve the component through this ID; editing it orphans existing
            // instances.
            get { return new Guid("{3E6383E9-AF39-427b-801A-19CA916160FA}"); }
        }
    }
}
