using System;
using System.Drawing;
using Grasshopper.Kernel;

namespace MathComponents.OperatorComponents
{
    /// <summary>
    /// Binary number operator that adds its two inputs; hidden from the toolbar but kept so
    /// existing definitions that reference its ID still load.
    /// </summary>
    public class Component_Summation_OBSOLETE : Component_AbstractOperator
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="MathComponents.OperatorComponents.Component_Summation_OBSOLETE" />
        ///     class.
        /// </summary>
        public Component_Summation_OBSOLETE() : base("Addition", "Add", "Add two numbers.", "Scalar", "Operators")
        {
        }

        /// <summary>
        ///     Gets the exposure.
        /// </summary>
        /// <value>The exposure.</value>
        public override GH_Exposure Exposure
        {
            // Hidden exposure keeps the component out of the ribbon while still letting saved
            // files deserialize it.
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
            // Plain double addition: overflow yields infinity and a NaN input yields NaN, with no
            // error message.
            return A + B;
        }

        /// <summary>
        ///     Gets the icon.
        /// </summary>
        /// <value>The icon.</value>
        protected override Bitmap Icon
        {
            get
            {
                return MathComponents.My.Resources.Resources.Addition_24x24;
            }
        }

        /// <summary>
        ///     Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        /// <returns>Unique ID</returns>
        public override Guid ComponentGuid
        {
            // Saved definitions find this component by this ID, so changing it breaks every file
            // that uses it.
            get { return new Guid("{CAE37D1C-8146-4e0b-9CF1-14CB3E337B94}"); }
        }
    }
}
