/*
 * Computes the reciprocal of a generic input. Ints and doubles are divided directly, complex
 * values divide 1 + 0i by the value, and points, vectors and intervals take the reciprocal of each
 * coordinate. A zero int or double input adds a "Division by zero" warning instead of throwing.
 */
using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace MathComponents.FunctionComponents
{
    public class FuncOneOverX : AbstractGenericFunction
    {
        public FuncOneOverX() : base("One Over X", "1/x", "Compute one over x.", "Maths", "Polynomials")
        {
        }

        public override GH_Exposure Exposure => GH_Exposure.secondary | GH_Exposure.obscure;

        public override Guid ComponentGuid => new Guid("{797D922F-3A1D-46fe-9155-358B009B5997}");

        protected override System.Drawing.Bitmap Icon => My.Resources.Resources.OneOverX_24x24;

        protected override object? Func_Int(int x)
        {
            // x = 4 gives the double 0.25. x = 0 adds the warning and returns int.MaxValue, which
            // is boxed as an int, not a double.
            if (x != 0)
                return 1.0 / x;
            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Division by zero");
            return int.MaxValue;
        }

        protected override object? Func_Num(double x)
        {
            // A zero input, including -0.0 because -0.0 equals 0.0, adds the warning and returns
            // positive infinity.
            if (x != 0.0)
                return 1.0 / x;
            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Division by zero");
            return double.PositiveInfinity;
        }

        protected override object? Func_Cpx(Complex x)
        {
            return new Complex(1.0, 0.0) / x;
        }

        protected override object? Func_Pt(Point3d p)
        {
            // Each zero coordinate adds the warning again. For example, the point (0, 0, 2) yields
            // (∞, ∞, 0.5).
            var x = (double) Func_Num(p.X);
            var y = (double) Func_Num(p.Y);
            var z = (double) Func_Num(p.Z);
            return new Point3d(x, y, z);
        }

        protected override object? Func_Vec(Vector3d p)
        {
            var x = (double) Func_Num(p.X);
            var y = (double) Func_Num(p.Y);
            var z = (double) Func_Num(p.Z);
            return new Vector3d(x, y, z);
        }

        protected override object? Func_Dom(Interval x)
        {
            // Endpoints are inverted independently, so [2, 4] becomes [0.5, 0.25] and its order is
            // reversed.
            var t0 = (double) Func_Num(x.T0);
            var t1 = (double) Func_Num(x.T1);
            return new Interval(t0, t1);
        }
    }
}
