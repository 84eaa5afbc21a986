using System;
using System.Drawing;
using Grasshopper.Kernel;

namespace MathComponents.OperatorComponents
{
    /// <summary>
    /// Integer remainder operator; it replaces the base inputs with integer parameters.
    /// </summary>
    public class Component_Modulus_OBSOLETE : Component_AbstractOperator
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="MathComponents.OperatorComponents.Component_Modulus_OBSOLETE" />
        ///     class.
        /// </summary>
        public Component_Modulus_OBSOLETE()
            : base("Modulus", "Mod", "Divide two numbers and return only the remainder.", "Scalar", "Operators")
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
        ///     Registers the input parameters.
        /// </summary>
        /// <param name="pManager">The p manager.</param>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Integer inputs mean fractional values never reach PerformOperation through these
            // parameters.
            pManager.AddIntegerParameter("Base number", "A", "The base number", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Modulus", "B", "The modulus", GH_ParamAccess.item);
        }

        /// <summary>
        ///     Performs the operation.
        /// </summary>
        /// <param name="A">The value a.</param>
        /// <param name="B">The value b.</param>
        /// <returns>Operation result</returns>
        protected override double PerformOperation(double A, double B)
        {
            // Convert.ToInt32 rounds half to even, so 2.5 becomes 2 and 3.5 becomes 4. A zero
            // modulus throws DivideByZeroException, and the sign follows A: -7 % 3 gives -1.
            return Convert.ToInt32(A) % Convert.ToInt32(B);
        }

        /// <summary>
        ///     Gets the icon.
        /// </summary>
        /// <value>The icon.</value>
        protected override Bitmap Icon
        {
            // No icon is supplied, so the host draws its default.
            get { return null; }
        }

        /// <summary>
        ///     Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        /// <returns>Unique ID</returns>
        public override Guid ComponentGuid
        {
            // Saved definitions resolve the component through this ID; editing it orphans existing
            // instances.
            get { return new Guid("{481E1F0D-A945-4662-809D-F49D1A8F40BD}"); }
        }
    }
}
