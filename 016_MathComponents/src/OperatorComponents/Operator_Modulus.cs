/*
 * Gives the remainder of A divided by B. It overrides the AbstractGenericOperator hooks for
 * integer pairs and number pairs. It uses the three-argument base constructor, which names no
 * category here.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using MathComponents.ColourComponents;
using Rhino.Geometry;

namespace MathComponents.OperatorComponents
{
    public class Operator_Modulus : AbstractGenericOperator
    {
        public Operator_Modulus() : base("Modulus", "Mod", "Divides two numbers and returns only the remainder.") {}

        protected override Bitmap Icon => My.Resources.Resources.Modulus_24x24;

        public override Guid ComponentGuid => new Guid("{431BC610-8AE1-4090-B217-1A9D9C519FE2}");

        public override GH_Exposure Exposure => GH_Exposure.secondary | GH_Exposure.obscure;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("A", "A", "First number for modulo (dividend)", GH_ParamAccess.item);
            pManager.AddGenericParameter("B", "B", "Second number for modulo (divisor)", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Result", "R", "The remainder of A/B", GH_ParamAccess.item);
        }

        protected override object IntInt(int A, int B)
        {
            // The result takes the sign of the dividend: −7 % 3 = −1. An integer B of 0 throws
            // DivideByZeroException, and int.MinValue % −1 throws OverflowException.
            return A % B;
        }

        protected override object NumNum(double A, double B)
        {
            // Example: 7.5 % 2 = 1.5. A double B of 0 gives NaN.
            return A % B;
        }
    }
}
