/*
 * Squares its input. Integers stay int under overflow checking, numbers and coordinates become
 * their squares, complex values use Complex.Square, and domains have each end squared.
 */
using System;

using Grasshopper.Kernel;
using Rhino.Geometry;

using Grasshopper.Kernel.Types;


namespace MathComponents.FunctionComponents
{
    public class FuncSquare : AbstractGenericFunction
    {
        public FuncSquare()
            : base("Square", "Sqr", "Compute the square of a value", "Maths", "Polynomials")
        {

        }
        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.primary;
            }
        }
        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("{2280DDE4-9FA2-4b4a-AE2F-37D554861367}");
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return MathComponents.My.Resources.Resources.Square_24x24;
            }
        }
        /// <summary>
        /// checked turns overflow into OverflowException instead of wrapping: 46340 gives
        /// 2,147,395,600, while 46341 would exceed int.MaxValue. The result stays an int.
        /// </summary>
        protected override object Func_Int(int x)
        {
            return checked(x * x);
        }
        protected override object Func_Num(double x)
        {
            return x * x;
        }
        /// <summary>
        /// Complex values use the type's own Square method.
        /// </summary>
        protected override object Func_Cpx(Grasshopper.Kernel.Types.Complex x)
        {
            return x.Square();
        }
        protected override object Func_Pt(Point3d p)
        {
            // Each coordinate is squared on its own: (-3, 2, 0) becomes (9, 4, 0).
            double x = Math.Pow(p.X, 2);
            double y = Math.Pow(p.Y, 2);
            double z = Math.Pow(p.Z, 2);
            return new Point3d(x, y, z);
        }
        protected override object Func_Vec(Vector3d p)
        {
            double x = Math.Pow(p.X, 2);
            double y = Math.Pow(p.Y, 2);
            double z = Math.Pow(p.Z, 2);
            return new Vector3d(x, y, z);
        }
        /// <summary>
        /// The ends are squared independently: [2, 3] becomes [4, 9] and [-3, 2] becomes [9, 4].
        /// </summary>
        protected override object Func_Dom(Interval x)
        {
            double t1 = x.T0;
            double t2 = x.T1;
            return new Interval(t1 * t1, t2 * t2);
        }
    }
}
