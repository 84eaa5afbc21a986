/*
 * Computes the arccosine, in radians, of a generic input. Each override handles one input type.
 * Ints, points, vectors and intervals go through the same clamped real-valued routine, coordinate
 * by coordinate, and complex values use their own ACos. The input is flagged as an angle
 * parameter.
 */
using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace MathComponents.FunctionComponents
{
    public class FuncACos : AbstractGenericFunction
    {
        public FuncACos() : base("ArcCosine", "ACos", "Compute the angle whose cosine is the specified value.", "Maths",
            "Trig")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            base.RegisterInputParams(pManager);
            ((Param_GenericObject)pManager[0]).AngleParameter = true;
        }

        public override GH_Exposure Exposure => GH_Exposure.secondary | GH_Exposure.obscure;

        public override Guid ComponentGuid => new Guid("{49584390-D541-41f7-B5F6-1F9515AC0F73}");

        protected override System.Drawing.Bitmap Icon => My.Resources.Resources.ArcCosine_24x24;

        protected override object? Func_Int(int x)
        {
            return Func_Num(x);
        }

        protected override object? Func_Num(double x)
        {
            // Values up to 0.001 outside [-1, 1] snap to the boundary, so 1.0005 gives 0 and
            // -1.0005 gives π. Values further out reach Math.Acos and give NaN.
            if (x < -1.0 && Math.Abs(-1.0 - x) < 0.001)
                return Math.Acos(-1.0);
            if (x > 1.0 && Math.Abs(x - 1.0) < 0.001)
                return Math.Acos(1.0);
            return Math.Acos(x);
        }

        protected override object? Func_Cpx(Complex x)
        {
            return x.ACos();
        }

        protected override object? Func_Pt(Point3d p)
        {
            // Each cast unboxes the result of Func_Num. Every path there returns a boxed double,
            // so the cast holds even when the value is NaN.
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
            // Arccosine is decreasing, so [0, 1] maps to [π/2, 0], an interval whose T0 is greater
            // than its T1.
            var t0 = (double) Func_Num(x.T0);
            var t1 = (double) Func_Num(x.T1);
            return new Interval(t0, t1);
        }
    }
}
