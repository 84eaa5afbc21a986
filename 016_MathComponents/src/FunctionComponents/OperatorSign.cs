/*
 * Negates a generic input. Ints, doubles, complex values, points and vectors have each component
 * negated, and intervals are reversed into their negated form.
 */
using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace MathComponents.FunctionComponents
{
    public class OperatorSign : AbstractGenericFunction
    {
        public OperatorSign() : base("Negative", "Neg", "Compute the negative of a value.", "Maths", "Operators")
        {
        }

        public override GH_Exposure Exposure => GH_Exposure.primary | GH_Exposure.obscure;

        public override Guid ComponentGuid => new Guid("{A3371040-E552-4bc8-B0FF-10A840258E88}");

        protected override System.Drawing.Bitmap Icon => My.Resources.Resources.Negative_24x24;

        protected override object? Func_Int(int x)
        {
            // checked makes int.MinValue throw OverflowException instead of wrapping back to
            // int.MinValue.
            return checked(0 - x);
        }

        protected override object? Func_Num(double x)
        {
            return -x;
        }

        protected override object? Func_Cpx(Complex x)
        {
            return new Complex(-x.Real, -x.Imaginary);
        }

        protected override object? Func_Pt(Point3d p)
        {
            return new Point3d(-p.X, -p.Y, -p.Z);
        }

        protected override object? Func_Vec(Vector3d p)
        {
            return new Vector3d(-p.X, -p.Y, -p.Z);
        }

        protected override object? Func_Dom(Interval x)
        {
            // Interval.Reverse turns [T0, T1] into [-T1, -T0], so [2, 5] becomes [-5, -2]. The
            // struct copy is changed and then returned.
            x.Reverse();
            return x;
        }
    }
}
