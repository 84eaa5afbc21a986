/*
 * Raises 2 to the power of its input for integers, numbers, complex values, each coordinate of a
 * point or vector and each end of a domain. Integer and number inputs both yield a double.
 */
using System;

using Grasshopper.Kernel;
using Rhino.Geometry;

using Grasshopper.Kernel.Types;


namespace MathComponents.FunctionComponents
{
    public class Func2Power : AbstractGenericFunction
    {
        public Func2Power()
            : base("Power of 2", "2º", "Raise 2 to the power of N.", "Maths", "Polynomials")
        {

        }
        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.secondary;
            }
        }
        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("{7A1E5FD7-B7DA-4244-A261-F1DA66614992}");
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return MathComponents.My.Resources.Resources.TwoPower_24x24;
            }
        }
       /// <summary>
       /// Math.Pow returns double, so an int input gives a double: 10 gives 1024.0 and -1 gives
       /// 0.5.
       /// </summary>
       protected override object Func_Int(int x)
        {
            return Math.Pow(2,x); 
       }
       protected override object Func_Num(double x)
       {
           return Math.Pow(2,x);
       }
       /// <summary>
       /// The base 2+0i is raised to the complex exponent through Complex.Power.
       /// </summary>
       protected override object Func_Cpx(Grasshopper.Kernel.Types.Complex x)
       {
           Complex b = new Complex(2, 0);
           return b.Power(x);
       }
       protected override object Func_Pt(Point3d p)
       {
           // Each coordinate is its own exponent: (0, 1, 3) becomes (1, 2, 8).
           double x = Math.Pow(2, p.X);
           double y = Math.Pow(2, p.Y);
           double z = Math.Pow(2, p.Z);
           return new Point3d(x, y, z);
       }
       protected override object Func_Vec(Vector3d p)
       {
           double x = Math.Pow(2, p.X);
           double y = Math.Pow(2, p.Y);
           double z = Math.Pow(2, p.Z);
           return new Vector3d(x, y, z);
       }
       /// <summary>
       /// Each end is mapped on its own. Because 2^x increases, the direction is kept: [-1, 3]
       /// becomes [0.5, 8].
       /// </summary>
       protected override object Func_Dom(Interval x)
       {
           double t1 = Math.Pow(2,x.T0);
           double t2 = Math.Pow(2, x.T1);
           return new Interval(t1, t2);
       }
    }
}
