/*
 * Computes the arctangent, in radians, of a generic input. Ints, points, vectors and intervals go
 * through Math.Atan coordinate by coordinate, and complex values use their own ATan. The input is
 * flagged as an angle parameter.
 */
using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace MathComponents.FunctionComponents
{
    public class FuncATan : AbstractGenericFunction
    {
        public FuncATan() : base("ArcTangent", "ATan", "Compute the angle whose tangent is the specified value.",
            "Maths", "Trig")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // This line assumes the base class registers input 0 as a Param_GenericObject. Any
            // other parameter type makes the cast throw InvalidCastException.
            base.RegisterInputParams(pManager);
            ((Param_GenericObject)pManager[0]).AngleParameter = true;
        }

        public override GH_Exposure Exposure => GH_Exposure.secondary | GH_Exposure.obscure;

        public override Guid ComponentGuid => new Guid("{B4647919-D041-419e-99F5-FA0DC0DDB8B6}");

        protected override System.Drawing.Bitmap Icon => My.Resources.Resources.ArcTangent_24x24;

        protected override object? Func_Int(int x)
        {
            return Func_Num(x);
        }

        protected override object? Func_Num(double x)
        {
            // No clamping is needed because Math.Atan accepts every double and returns values in
            // [-π/2, π/2]. For example, 1 gives π/4 ≈ 0.785 and positive infinity gives π/2.
            return Math.Atan(x);
        }

        protected override object? Func_Cpx(Complex x)
        {
            return x.ATan();
        }

        protected override object? Func_Pt(Point3d p)
        {
            // Each cast unboxes the boxed double that Func_Num always returns.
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
            // Arctangent is increasing, so the order is kept: [-1, 1] maps to [-π/4, π/4].
            var t0 = (double) Func_Num(x.T0);
            var t1 = (double) Func_Num(x.T1);
            return new Interval(t0, t1);
        }
    }
}
