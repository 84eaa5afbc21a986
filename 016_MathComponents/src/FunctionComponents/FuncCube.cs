/*
 * Cubes its input. Integers stay integers under overflow checking, numbers and coordinates become
 * their cubes, complex values are raised to 3+0i, and domains have each end cubed.
 */
using System;

using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;

using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Parameters;
using MathComponents.OperatorComponents;

namespace MathComponents.FunctionComponents
{
    public class FuncCube : AbstractGenericFunction
    {
        public FuncCube()
            : base("Cube", "Cube", "Compute the cube of a value", "Maths", "Polynomials")
        {

        }
        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.primary | GH_Exposure.obscure;
            }
        }
        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("{7E3185EB-A38C-4949-BCF2-0E80DEE3A344}");
            }
        }
        protected override Bitmap Icon
        {
            get
            {
                return MathComponents.My.Resources.Resources.Cube_24x24;
            }
        }
        /// <summary>
        /// checked makes overflow throw OverflowException instead of wrapping: 1290 gives
        /// 2,146,689,000, while 1291 would give 2,151,685,171, which is above int.MaxValue.
        /// </summary>
        protected override object Func_Int(int x)
        {
            return checked(x * x * x);
        }
        protected override object Func_Num(double x)
        {
            return x * x * x;
        }
        protected override object Func_Cpx(Complex x)
        {
            // The cube is taken as a complex power with exponent 3+0i rather than by
            // multiplication.
            Complex cpx = new Complex(3, 0);
            return x.Power(cpx);
        }
        protected override object Func_Pt(Point3d p)
        {
            // Math.Pow with an integral exponent keeps the sign, so (-2, 1, 3) becomes (-8, 1,
            // 27).
            double x = Math.Pow(p.X, 3);
            double y = Math.Pow(p.Y, 3);
            double z = Math.Pow(p.Z, 3);
            return new Point3d(x, y, z);
        }
        protected override object Func_Vec(Vector3d p)
        {
            double x = Math.Pow(p.X, 3);
            double y = Math.Pow(p.Y, 3);
            double z = Math.Pow(p.Z, 3);
            return new Vector3d(x, y, z);
        }
        /// <summary>
        /// Cubing keeps the order of the ends, so [-2, 3] becomes [-8, 27].
        /// </summary>
        protected override object Func_Dom(Interval x)
        {
            double t1 = x.T0;
            double t2 = x.T1;
            return new Interval(t1 * t1 * t1, t2 * t2 * t2);
        }
    }
}
