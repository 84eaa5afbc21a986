using System;
using System.Drawing;
using Grasshopper.Kernel;

namespace MathComponents.OperatorComponents
{
    /// <summary>
    /// Raises A to the power B; it renames the base inputs to base number and exponent.
    /// </summary>
    public class Component_Power_OBSOLETE : Component_AbstractOperator
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="MathComponents.OperatorComponents.Component_Power_OBSOLETE" />
        ///     class.
        /// </summary>
        public Component_Power_OBSOLETE()
            : base("Power", "Pow", "Raise a number to a power.", "Scalar", "Polynomials")
        {
        }

        /// <summary>
        ///     Registers the input parameters.
        /// </summary>
        /// <param name="pManager">The p manager.</param>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // The first input is the base and the second is the exponent, matching the argument
            // order of Math.Pow.
            pManager.AddNumberParameter("Base number", "A", "The base number to raise to a power",
                GH_ParamAccess.item);
            pManager.AddNumberParameter("Exponent", "B", "The exponent of the operation", GH_ParamAccess.item);
        }

        /// <summary>
        ///     Performs the operation.
        /// </summary>
        /// <param name="A">The value a.</param>
        /// <param name="B">The value b.</param>
        /// <returns>Operation result</returns>
        protected override double PerformOperation(double A, double B)
        {
            // Math.Pow returns NaN for a negative base with a fractional exponent, for example
            // (-8)^(1/3), and returns 1 for any base raised to 0, including 0^0.
            return Math.Pow(A, B);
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
        ///     Gets the icon.
        /// </summary>
        /// <value>The icon.</value>
        protected override Bitmap Icon
        {
            get { return MathComponents.My.Resources.Resources.Power_24x24; }
        }

        /// <summary>
        ///     Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        /// <returns>Unique ID</returns>
        public override Guid ComponentGuid
        {
            // Saved definitions resolve the component through this ID; editing it orphans existing
            // instances.
            get { return new Guid("{96C8C5F2-5F8E-4bb3-B19F-EB61D9CEFA46}"); }
        }
    }
}
