/*
 * Computes the tangent of a generic input. Every real-valued override calls Math.Tan directly,
 * points, vectors and intervals are processed coordinate by coordinate, and complex values use
 * their own Tan.
 */
using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace MathComponents.FunctionComponents
{
    public class FuncTan : AbstractGenericFunction
    {
        public FuncTan() : base("Tangent", "Tan", "Compute the tangent of a value", "Maths", "Trig")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // This line assumes the base class registers input 0 as a Param_GenericObject. Any
            // other parameter type makes the cast throw InvalidCastException.
            base.RegisterInputParams(pManager);
            ((Param_GenericObject)pManager[0]).AngleParameter = true;
        }

        public override GH_Exposure Exposure => GH_Exposure.primary | GH_Exposure.obscure;

        public override Guid ComponentGuid => new Guid("{0F31784F-7177-4104-8500-1F4F4A306DF4}");

        protected override System.Drawing.Bitmap Icon => My.Resources.Resources.Tangent_24x24;

        protected override object? Func_Int(int x)
        {
            // The int is widened to double and a double is returned, so 1 gives about 1.557.
            return Math.Tan(x);
        }

        protected override object? Func_Num(double x)
        {
            return Math.Tan(x);
        }

        protected override object? Func_Cpx(Complex x)
        {
            return x.Tan();
        }

        protected override object? Func_Pt(Point3d p)
        {
            // Math.Tan is called directly here, not through Func_Num, so no unboxing is involved.
            var x = Math.Tan(p.X);
            var y = Math.Tan(p.Y);
            var z = Math.Tan(p.Z);
            return new Point3d(x, y, z);
        }

        protected override object? Func_Vec(Vector3d p)
        {
            var x = Math.Tan(p.X);
            var y = Math.Tan(p.Y);
            var z = Math.Tan(p.Z);
            return new Vector3d(x, y, z);
        }

        protected override object? Func_Dom(Interval x)
        {
            // Endpoints are mapped independently. [1, 2] gives about [1.557, -2.185], a decreasing
            // interval, because a pole at π/2 lies between the endpoints.
            var t0 = Math.Tan(x.T0);
            var t1 = Math.Tan(x.T1);
            return new Interval(t0, t1);
        }
    }
}
