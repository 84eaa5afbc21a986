/*
 * Computes absolute values of a generic input. Ints and doubles use Math.Abs, and complex values,
 * points, vectors and interval endpoints take the absolute value of each component separately.
 */
using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace MathComponents.FunctionComponents
{
    public class OperatorAbsolute : AbstractGenericFunction
    {
        public OperatorAbsolute() : base("Absolute", "Abs", "Compute the absolute of a value.", "Maths", "Operators")
        {
        }

        public override GH_Exposure Exposure => GH_Exposure.secondary | GH_Exposure.obscure;

        public override Guid ComponentGuid => new Guid("{28124995-CF99-4298-B6F4-C75A8E379F18}");

        protected override System.Drawing.Bitmap Icon => My.Resources.Resources.Absolute_24x24;

        protected override object? Func_Int(int x)
        {
            // Math.Abs(int.MinValue) throws OverflowException, because the positive result does
            // not fit in an int.
            return Math.Abs(x);
        }

        protected override object? Func_Num(double x)
        {
            return Math.Abs(x);
        }

        protected override object? Func_Cpx(Complex x)
        {
            // The absolute value is taken part by part, so -3 - 4i becomes 3 + 4i, not the modulus
            // 5.
            return new Complex(Math.Abs(x.Real), Math.Abs(x.Imaginary));
        }

        protected override object? Func_Pt(Point3d p)
        {
            return new Point3d(Math.Abs(p.X), Math.Abs(p.Y), Math.Abs(p.Z));
        }

        protected override object? Func_Vec(Vector3d p)
        {
            return new Vector3d(Math.Abs(p.X), Math.Abs(p.Y), Math.Abs(p.Z));
        }

        protected override object? Func_Dom(Interval x)
        {
            // Interval is a struct, so only the copy passed in is changed. For example, [-3, 2]
            // becomes [3, 2], leaving T0 greater than T1.
            x.T0 = Math.Abs(x.T0);
            x.T1 = Math.Abs(x.T1);
            return x;
        }
    }
}
