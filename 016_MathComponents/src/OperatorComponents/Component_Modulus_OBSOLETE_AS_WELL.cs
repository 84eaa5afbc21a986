using System;
using System.Drawing;
using Grasshopper.Kernel;

namespace MathComponents.OperatorComponents
{
    /// <summary>
    /// Floating-point remainder operator that accepts fractional inputs, unlike the integer
    /// variant.
    /// </summary>
    public class Component_Modulus_OBSOLETE_AS_WELL : Component_AbstractOperator
    {
        /// <summary>
        ///     Initializes a new instance of the
        ///     <see cref="MathComponents.OperatorComponents.Component_Modulus_OBSOLETE_AS_WELL" /> class.
        /// </summary>
        public Component_Modulus_OBSOLETE_AS_WELL()
            : base("Modulus", "Mod", "Divide two numbers and return only the remainder.", "Scalar", "Operators")
        {
        }

        /// <summary>
        ///     Registers the input parameters.
        /// </summary>
        /// <param name="pManager">The p manager.</param>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Number parameters allow fractional operands, for example 5.5 mod 2 gives 1.5.
            pManager.AddNumberParameter("Base number", "A", "The base number", GH_ParamAccess.item);
            pManager.AddNumberParameter("Modulus", "B", "The modulus", GH_ParamAccess.item);
        }

        /// <summary>
        ///     Performs the operation.
        /// </summary>
        /// <param name="A">The value a.</param>
        /// <param name="B">The value b.</param>
        /// <returns>Operation result</returns>
        protected override double PerformOperation(double A, double B)
        {
            // Double % never throws: a zero B yields NaN, and the sign follows A, so -5.5 % 2
            // gives -1.5.
            return A % B;
        }

        /// <summary>
        ///     Gets the exposure.
        /// </summary>
        /// <value>The exposure.</value>
        public override GH_Exposure Exposure
        {
            // Hidden exposure keeps it off the ribbon while saved files still load it.
            get { return GH_Exposure.hidden; }
        }

        /// <summary>
        ///     Gets the icon.
        /// </summary>
        /// <value>The icon.</value>
        protected override Bitmap Icon
        {
            get { return MathComponents.My.Resources.Resources.Modulus_24x24; }
        }

        /// <summary>
        ///     Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        /// <returns>Unique ID</returns>
        public override Guid ComponentGuid
        {
            // Saved definitions resolve the component through this ID; editing it orphans existing
            // instances.
            get { return new Guid("{9EBCCBB4-F3E3-4ee1-AF31-2F301F2516F0}"); }
        }
    }
}
