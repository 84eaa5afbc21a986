/*
 * Four Grasshopper components each read one complex number and output something derived from it:
 * the real and imaginary parts, the conjugate, the argument, or the modulus. Each class registers
 * one item-access complex input and its own outputs. Its SolveInstance then reads the value,
 * checks it and writes the results. The classes share no state and do not depend on each other.
 * All four sit in the Maths > Util panel under the same exposure flags, and each keeps its own
 * fixed GUID.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;

namespace MathComponents.ComplexComponents
{
    public class Component_ComplexComponent : GH_Component
    {
        public Component_ComplexComponent() : base("Complex Components", "Complex", "Extract the Real and Imaginary components from a complex number", "Maths", "Util") { }

        /// <summary>
        /// Puts the component in the fourth section of its panel and flags it obscure; the other
        /// three classes return the same value, so they are grouped together.
        /// </summary>
        public override GH_Exposure Exposure { get { return GH_Exposure.quarternary | GH_Exposure.obscure; } }

        protected override System.Drawing.Bitmap Icon { get { return My.Resources.Resources.DecomposeComplex_24x24; } }

        /// <summary>
        /// Grasshopper uses this GUID to match saved instances to this class, so changing it would
        /// break existing definitions.
        /// </summary>
        public override Guid ComponentGuid { get { return new Guid("{1F384257-B26B-4160-A6D3-1DCD89B64ACD}"); } }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddComplexNumberParameter("Complex", "C", "Complex number to disembowel", GH_ParamAccess.item);
        }

        /// <summary>
        /// Real is registered first and Imaginary second, and the SetData indices 0 and 1 below
        /// depend on this order.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("Real", "R", "Real component of complex number", GH_ParamAccess.item);
            pManager.AddNumberParameter("Imaginary", "i", "Imaginary component of complex number", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Starting from NaN means a failed GetData leaves an invalid value behind. The IsValid
            // test then skips both outputs, so a missing or invalid input gives no data rather
            // than zeros.
            Complex C1 = Complex.NaN;
            if (DA.GetData(0, ref C1) && C1.IsValid)
            {
                DA.SetData(0, C1.Real);
                DA.SetData(1, C1.Imaginary);
            }
        }
    }

    public class Component_ComplexConjugate : GH_Component
    {
        public Component_ComplexConjugate() : base("Complex Conjugate", "z*", "Create the conjugate of a Complex number", "Maths", "Util") { }

        public override GH_Exposure Exposure { get { return GH_Exposure.quarternary | GH_Exposure.obscure; } }

        protected override System.Drawing.Bitmap Icon { get { return My.Resources.Resources.ComplexConjugate_24x24; } }

        public override Guid ComponentGuid { get { return new Guid("{7D2A6064-51F0-45b2-ADC4-F417B30DCD15}"); } }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddComplexNumberParameter("Complex", "C", "Complex number", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddComplexNumberParameter("Conjugate", "C", "Conjugate of the Complex number [C]", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Complex C1 = Complex.NaN;
            if (DA.GetData(0, ref C1) && C1.IsValid)
            {
                // Negating only the imaginary part mirrors the number across the real axis, for
                // example 3+4i becomes 3-4i; the result is wrapped in GH_ComplexNumber before it
                // is set.
                DA.SetData(0, new Grasshopper.Kernel.Types.GH_ComplexNumber(new Complex(C1.Real, -C1.Imaginary)));
            }
        }
    }

    public class Component_ComplexArgument : GH_Component
    {
        public Component_ComplexArgument() : base("Complex Argument", "Arg", "Get the argument of a Complex number", "Maths", "Util") { }

        public override GH_Exposure Exposure { get { return GH_Exposure.quarternary | GH_Exposure.obscure; } }

        protected override System.Drawing.Bitmap Icon { get { return My.Resources.Resources.ComplexArgument_24x24; } }

        public override Guid ComponentGuid { get { return new Guid("{BE715E4C-D6D8-447b-A9C3-6FEA700D0B83}"); } }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddComplexNumberParameter("Complex", "C", "Complex number", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("Argument", "A", "Argument of the Complex number [C]", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Complex C1 = Complex.NaN;
            if (DA.GetData(0, ref C1) && C1.IsValid)
            {
                // Outputs the angle of the number from the positive real axis, as given by the
                // Argument property; for an invalid input nothing is set.
                DA.SetData(0, C1.Argument);
            }
        }
    }

    public class Component_ComplexModulus : GH_Component
    {
        public Component_ComplexModulus() : base("Complex Modulus", "CMod", "Get the modulus of a Complex number", "Maths", "Util") { }

        public override GH_Exposure Exposure { get { return GH_Exposure.quarternary | GH_Exposure.obscure; } }

        protected override System.Drawing.Bitmap Icon { get { return My.Resources.Resources.ComplexModulus_24x24; } }

        public override Guid ComponentGuid { get { return new Guid("{88FB33F9-F467-452b-A0E3-44BDB78A9B06}"); } }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddComplexNumberParameter("Complex", "C", "Complex number", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("Modulus", "M", "Modulus of the Complex number [C]", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Complex C1 = Complex.NaN;
            if (DA.GetData(0, ref C1) && C1.IsValid)
            {
                // The modulus is the distance from the origin, so 3+4i gives 5.
                DA.SetData(0, C1.Modulus());
            }
        }
    }
}
