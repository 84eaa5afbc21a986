/*
 * Computes the base-10 logarithm of its input. Points and vectors are handled per coordinate and
 * domains per endpoint; complex values use Complex.Log10.
 */
using System;

using Grasshopper.Kernel;
using Rhino.Geometry;

using Grasshopper.Kernel.Types;


namespace MathComponents.FunctionComponents
{
    public class FuncLog10 : AbstractGenericFunction
    {
        public FuncLog10()
            : base("Logarithm", "Log", "Compute the Base-10 logarithm of a value.", "Maths", "Polynomials")
        {

        }
        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.tertiary | GH_Exposure.obscure;
            }
        }
        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("{27D6F724-A701-4585-992F-3897488ABF08}");
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return MathComponents.My.Resources.Resources.Logarithm_24x24;
            }
        }
        /// <summary>
        /// Math.Log10 returns a double: 1000 gives 3.0. Zero gives negative infinity and negative
        /// input gives NaN, and both are returned without a runtime message.
        /// </summary>
        protected override object Func_Int(int x)
        {
            return Math.Log10(x);
        }
        protected override object Func_Num(double x)
        {
            return Math.Log10(x);
        }
        /// <summary>
        /// Complex values use the type's own Log10 method.
        /// </summary>
        protected override object Func_Cpx(Grasshopper.Kernel.Types.Complex x)
        {
            return x.Log10();
        }
        protected override object Func_Pt(Point3d p)
        {
            // Each coordinate is mapped on its own, so (10, 100, 1) becomes (1, 2, 0).
            double x = Math.Log10(p.X);
            double y = Math.Log10(p.Y);
            double z = Math.Log10(p.Z);
            return new Point3d(x, y, z);
        }
        protected override object Func_Vec(Vector3d p)
        {
            double x = Math.Log10(p.X);
            double y = Math.Log10(p.Y);
            double z = Math.Log10(p.Z);
            return new Vector3d(x, y, z);
        }
        /// <summary>
        /// Each end is mapped on its own: [1, 100] becomes [0, 2].
        /// </summary>
        protected override object Func_Dom(Interval x)
        {
            double t1 = Math.Log10(x.T0);
            double t2 = Math.Log10(x.T1);
            return new Interval(t1, t2);
        }
    }
}
