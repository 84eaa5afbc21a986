using System;
using System.Drawing;
using Grasshopper.Kernel;

namespace MathComponents.OperatorComponents
{
    /// <summary>
    /// Logarithm of the first input in the base given by the second; the only non-hidden binary
    /// operator here.
    /// </summary>
    public class Component_NBaseLogarithm : Component_AbstractOperator
    {
        /// <summary>
        ///     Initialises a new instance of the <see cref="Component_NBaseLogarithm" /> class.
        /// </summary>
        public Component_NBaseLogarithm() : base("Log N", "LogN", "Return the N-base logarithm of a number.", "Maths",
            "Polynomials")
        {
        }

        /// <summary>
        ///     Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // V maps to A and is the value; B is the base, matching Math.Log(value, base).
            pManager.AddNumberParameter("Number", "V", "Value", GH_ParamAccess.item);
            pManager.AddNumberParameter("Base", "B", "Logarithm base", GH_ParamAccess.item);
        }

        /// <summary>
        ///     Performs the operation.
        /// </summary>
        /// <param name="A">The value a.</param>
        /// <param name="B">The value b.</param>
        /// <returns>Operation result</returns>
        protected override double PerformOperation(double A, double B)
        {
            // Math.Log(8, 2) gives 3. A base of 1, a negative base, or a non-positive value yields
            // NaN or infinity rather than an error.
            return Math.Log(A, B);
        }

        /// <summary>
        ///     Gets the exposure.
        /// </summary>
        /// <value>The exposure.</value>
        public override GH_Exposure Exposure
        {
            // Shown in the tertiary section, flagged as obscure.
            get { return GH_Exposure.tertiary | GH_Exposure.obscure; }
        }

        protected override Bitmap Icon
        {
            get { return MathComponents.My.Resources.Resources.LogarithmNBase_24x24; }
        }

        public override Guid ComponentGuid
        {
            // Saved definitions resolve the component through this ID; editing it orphans existing
            // instances.
            get { return new Guid("{7AB8D289-26A2-4dd4-B4AD-DF5B477999D8}"); }
        }
    }
}
