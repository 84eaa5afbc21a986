/*
 * Eighteen hidden components each perform one complex-number calculation. Five of them combine two
 * numbers (addition, subtraction, multiplication, division, power) by deriving from
 * AbstractComplexOperator. The other thirteen transform a single number (trig, inverse trig,
 * reciprocal trig, logarithm, exponential, square, square root) by deriving from
 * AbstractComplexFunction. Each class supplies only its PerformOperation override, its display
 * strings, a null icon, hidden exposure and a fixed GUID. Everything else a component needs comes
 * from these base types. None of the classes has fields, so each PerformOperation depends only on
 * its arguments.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Parameters;

namespace MathComponents.ComplexComponents
{
    /// <summary>
    /// Binary operator for A + B. Addition is commutative, so the order in which the two operands
    /// arrive does not change the result.
    /// </summary>
    public class Component_Addition_OBSOLETE : AbstractComplexOperator
    {
        public Component_Addition_OBSOLETE() : base("Addition", "Add", "Add two complex numbers.", "Complex", "Operators") { }

        protected override Complex PerformOperation(Complex A, Complex B)
        {
            return A + B;
        }

        /// <summary>
        /// Hidden exposure keeps the component off the toolbar, while the GUID still ties saved
        /// instances to this class; every class in this file uses the same pairing.
        /// </summary>
        public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }

        public override Guid ComponentGuid { get { return new Guid("{58669268-A825-4688-8072-7D3508FCF91C}"); } }

        /// <summary>
        /// Returning null means no icon bitmap is supplied; the same holds for every class below.
        /// </summary>
        protected override System.Drawing.Bitmap Icon { get { return null; } }
    }

    public class Component_Subtraction_OBSOLETE : AbstractComplexOperator
    {
        public Component_Subtraction_OBSOLETE() : base("Subtraction", "Minus", "Subtract two complex numbers.", "Complex", "Operators") { }

        protected override Complex PerformOperation(Complex A, Complex B)
        {
            // Order matters here. The result is A minus B, so 5+2i and 1+1i give 4+1i, while
            // swapping them gives -4-1i.
            return A - B;
        }

        public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }

        public override Guid ComponentGuid { get { return new Guid("{BABECCA6-9813-4146-B150-CD72F743E47C}"); } }

        protected override System.Drawing.Bitmap Icon { get { return null; } }
    }

    public class Component_Multiplication_OBSOLETE : AbstractComplexOperator
    {
        public Component_Multiplication_OBSOLETE() : base("Multiplication", "Multiply", "Multiply two complex numbers.", "Complex", "Operators") { }

        protected override Complex PerformOperation(Complex A, Complex B)
        {
            // Complex multiplication mixes the parts, for example (1+2i)(3+4i) = 3+4i+6i+8i² =
            // -5+10i.
            return A * B;
        }

        public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }

        protected override System.Drawing.Bitmap Icon { get { return null; } }

        public override Guid ComponentGuid { get { return new Guid("{2F643AB6-B9A4-4923-B3DA-F9D52B0CBA14}"); } }
    }

    public class Component_Division_OBSOLETE : AbstractComplexOperator
    {
        public Component_Division_OBSOLETE() : base("Division", "Divide", "Divide two complex numbers.", "Complex", "Operators") { }

        protected override Complex PerformOperation(Complex A, Complex B)
        {
            // Divides A by B and undoes the multiplication above: (-5+10i)/(3+4i) = 1+2i. What
            // happens for a zero divisor is left to the Complex division operator.
            return A / B;
        }

        public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }

        protected override System.Drawing.Bitmap Icon { get { return null; } }

        public override Guid ComponentGuid { get { return new Guid("{CB4EC4A1-F48E-4685-B58C-72ED27B53681}"); } }
    }

    public class Component_Power_OBSOLETE : AbstractComplexOperator
    {
        /// <summary>
        /// Filed under the Polynomials subcategory, like the logarithm, exponential, square and
        /// square-root classes, rather than under Operators.
        /// </summary>
        public Component_Power_OBSOLETE() : base("Power", "Pow", "Raise a complex number to a complex power.", "Complex", "Polynomials") { }

        protected override Complex PerformOperation(Complex A, Complex B)
        {
            // A is the base and B the exponent. Swapping them generally changes the result, for
            // example 2^i is not the same as i^2 = -1.
            return A.Power(B);
        }

        public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }

        protected override System.Drawing.Bitmap Icon { get { return null; } }

        public override Guid ComponentGuid { get { return new Guid("{2D6CB24F-DA89-4fab-BE0F-E5D439E0217A}"); } }
    }

    public class Component_Sin_OBSOLETE : AbstractComplexFunction
    {
        /// <summary>
        /// Single-input function. The trig classes that follow differ from it only in the Complex
        /// method they call, their strings and their GUID.
        /// </summary>
        public Component_Sin_OBSOLETE() : base("Sine", "Sin", "Compute the sine of a complex angle.", "Complex", "Trig") { }

        protected override Complex PerformOperation(Complex x)
        {
            // The work is done entirely by Complex.Sin. For a complex angle the modulus can exceed
            // 1, for example sin(i) is about 1.175i.
            return x.Sin();
        }

        public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }

        protected override System.Drawing.Bitmap Icon { get { return null; } }

        public override Guid ComponentGuid { get { return new Guid("{C53932EB-7C8C-4825-AE98-E36BBA97232D}"); } }
    }

    public class Component_Cos_OBSOLETE : AbstractComplexFunction
    {
        public Component_Cos_OBSOLETE() : base("Cosine", "Cos", "Compute the cosine of a complex angle.", "Complex", "Trig") { }

        protected override Complex PerformOperation(Complex x)
        {
            // Passes the angle straight to Complex.Cos without any range reduction or checks.
            return x.Cos();
        }

        public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }

        protected override System.Drawing.Bitmap Icon { get { return null; } }

        public override Guid ComponentGuid { get { return new Guid("{7874F26C-6F76-4da8-B527-2D567184B2BD}"); } }
    }

    public class Component_Tan_OBSOLETE : AbstractComplexFunction
    {
        public Component_Tan_OBSOLETE() : base("Tangent", "Tan", "Compute the tangent of a complex angle.", "Complex", "Trig") { }

        protected override Complex PerformOperation(Complex x)
        {
            // Tangent is sine over cosine, so inputs where the cosine is zero, such as π/2, are
            // poles; what comes out there is whatever Complex.Tan returns.
            return x.Tan();
        }

        public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }

        protected override System.Drawing.Bitmap Icon { get { return null; } }

        public override Guid ComponentGuid { get { return new Guid("{0BC93049-E1A7-44b5-8068-C7DDC85A9F46}"); } }
    }

    public class Component_ASin_OBSOLETE : AbstractComplexFunction
    {
        public Component_ASin_OBSOLETE() : base("ArcSine", "ASin", "Compute the arc-sine of a complex angle.", "Complex", "Trig") { }

        protected override Complex PerformOperation(Complex x)
        {
            // Inverse trig functions are multi-valued over the complex plane; Complex.ASin decides
            // which branch is returned, and the same applies to ACos and ATan below.
            return x.ASin();
        }

        public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }

        protected override System.Drawing.Bitmap Icon { get { return null; } }

        public override Guid ComponentGuid { get { return new Guid("{F18091E9-3264-4dd4-9BA6-32C77FCA0AC0}"); } }
    }

    public class Component_ACos_OBSOLETE : AbstractComplexFunction
    {
        public Component_ACos_OBSOLETE() : base("ArcCosine", "ACos", "Compute the arc-cosine of a complex angle.", "Complex", "Trig") { }

        protected override Complex PerformOperation(Complex x)
        {
            return x.ACos();
        }

        public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }

        protected override System.Drawing.Bitmap Icon { get { return null; } }

        public override Guid ComponentGuid { get { return new Guid("{8640C519-9BF6-4e9a-A108-75F9D89B2C58}"); } }
    }

    public class Component_ATan_OBSOLETE : AbstractComplexFunction
    {
        public Component_ATan_OBSOLETE() : base("ArcTangent", "ATan", "Compute the arc-tangent of a complex angle.", "Complex", "Trig") { }

        protected override Complex PerformOperation(Complex x)
        {
            return x.ATan();
        }

        public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }

        protected override System.Drawing.Bitmap Icon { get { return null; } }

        public override Guid ComponentGuid { get { return new Guid("{4E8AAD42-9111-470c-9ACD-7AE365D8BBA4}"); } }
    }

    public class Component_Secant_OBSOLETE : AbstractComplexFunction
    {
        public Component_Secant_OBSOLETE() : base("Secant", "Sec", "Compute the secant of a complex angle.", "Complex", "Trig") { }

        protected override Complex PerformOperation(Complex x)
        {
            // Secant is the reciprocal of cosine and is computed entirely by Complex.Secant.
            return x.Secant();
        }

        public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }

        protected override System.Drawing.Bitmap Icon { get { return null; } }

        public override Guid ComponentGuid { get { return new Guid("{D879E74C-6FE3-4cbf-B3FA-60A7C48B73E7}"); } }
    }

    public class Component_Cosecant_OBSOLETE : AbstractComplexFunction
    {
        public Component_Cosecant_OBSOLETE() : base("Cosecant", "Cosec", "Compute the co-secant of a complex angle.", "Complex", "Trig") { }

        protected override Complex PerformOperation(Complex x)
        {
            // Cosecant is the reciprocal of sine, so x = 0 is a pole; the output there comes from
            // Complex.Cosecant.
            return x.Cosecant();
        }

        public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }

        protected override System.Drawing.Bitmap Icon { get { return null; } }

        public override Guid ComponentGuid { get { return new Guid("{99197A17-D5C7-419b-ACDE-ECA2737F3C58}"); } }
    }

    public class Component_CoTangent_OBSOLETE : AbstractComplexFunction
    {
        public Component_CoTangent_OBSOLETE() : base("CoTangent", "Cotan", "Compute the co-tangent of a complex angle.", "Complex", "Trig") { }

        protected override Complex PerformOperation(Complex x)
        {
            // Cotangent is cosine over sine, the reciprocal of the tangent class above.
            return x.CoTan();
        }

        public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }

        protected override System.Drawing.Bitmap Icon { get { return null; } }

        public override Guid ComponentGuid { get { return new Guid("{39461433-AC44-4298-94A9-988F983E347C}"); } }
    }

    public class Component_NaturalLogarithm_OBSOLETE : AbstractComplexFunction
    {
        /// <summary>
        /// Filed under Polynomials rather than Trig, as are the three classes after it.
        /// </summary>
        public Component_NaturalLogarithm_OBSOLETE() : base("Logarithm", "Ln", "Compute the natural logarithm of a complex number.", "Complex", "Polynomials") { }

        protected override Complex PerformOperation(Complex x)
        {
            // The complex logarithm is multi-valued because adding 2πi to a result gives another
            // valid logarithm; Complex.Log decides which one is output.
            return x.Log();
        }

        public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }

        protected override System.Drawing.Bitmap Icon { get { return null; } }

        public override Guid ComponentGuid { get { return new Guid("{BC4A27FC-CBB9-4802-BD4A-17AB33AD1826}"); } }
    }

    public class Component_Exponential_OBSOLETE : AbstractComplexFunction
    {
        public Component_Exponential_OBSOLETE() : base("Exponential", "Exp", "Compute the exponential of a complex number.", "Complex", "Polynomials") { }

        protected override Complex PerformOperation(Complex x)
        {
            // Raises e to the power x. Euler's identity gives a handy check: e^(iπ) = -1.
            return x.Exponential();
        }

        public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }

        protected override System.Drawing.Bitmap Icon { get { return null; } }

        public override Guid ComponentGuid { get { return new Guid("{582F96C6-ED0C-4710-9B5E-A05ADDBA9F42}"); } }
    }

    public class Component_Square_OBSOLETE : AbstractComplexFunction
    {
        public Component_Square_OBSOLETE() : base("Square", "Sqr", "Compute the square of a complex number.", "Complex", "Polynomials") { }

        protected override Complex PerformOperation(Complex x)
        {
            // Multiplies x by itself, for example (1+2i)² = 1+4i+4i² = -3+4i.
            return x.Square();
        }

        public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }

        protected override System.Drawing.Bitmap Icon { get { return null; } }

        public override Guid ComponentGuid { get { return new Guid("{0B0F1203-2EA8-4250-A45A-CCA7AD2E5B76}"); } }
    }

    public class Component_SquareRoot_OBSOLETE : AbstractComplexFunction
    {
        public Component_SquareRoot_OBSOLETE() : base("Square Root", "Sqrt", "Compute the square-root of a complex number.", "Complex", "Polynomials") { }

        protected override Complex PerformOperation(Complex x)
        {
            // Every nonzero number has two square roots of opposite sign, for example 2i and -2i
            // for -4; Complex.SquareRoot chooses which one is output.
            return x.SquareRoot();
        }

        public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }

        protected override System.Drawing.Bitmap Icon { get { return null; } }

        public override Guid ComponentGuid { get { return new Guid("{5A22DC1A-907C-4e2f-B8DA-0E496C4E25BB}"); } }
    }
}
