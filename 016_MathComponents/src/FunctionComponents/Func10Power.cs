/*
 * Raises 10 to the power of its input for every kind the base class dispatches: integers and
 * numbers, complex numbers, each coordinate of a point or vector, and each end of a domain.
 * Integer and number inputs both come back as double.
 */
using System;

using Grasshopper.Kernel;
using Rhino.Geometry;

using Grasshopper.Kernel.Types;


namespace MathComponents.FunctionComponents
{
    public class Func10Power : AbstractGenericFunction
    {
        public Func10Power()
            : base("Power of 10", "10º", "Raise 10 to the power of N.", "Maths", "Polynomials")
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
                return new Guid("{2EBB82EF-1F90-4ac9-9A71-1FE0F4EF7044}");
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return MathComponents.My.Resources.Resources.PowerOfTen_24x24;
            }
        }
       /// <summary>
       /// Math.Pow returns double, so an int input gives a double output: 3 gives 1000.0 and -2
       /// gives 0.01.
       /// </summary>
       protected override object Func_Int(int x)
        {
            return Math.Pow(10,x); 
       }
       protected override object Func_Num(double x)
       {
           return Math.Pow(10,x);
       }
       /// <summary>
       /// The base 10+0i is raised to the complex exponent through Complex.Power.
       /// </summary>
       protected override object Func_Cpx(Grasshopper.Kernel.Types.Complex x)
       {
           Complex b = new Complex(10, 0);
           return b.Power(x);
       }
       protected override object Func_Pt(Point3d p)
       {
           // Each coordinate is used as its own exponent: (1, 2, 0) becomes (10, 100, 1).
           double x = Math.Pow(10, p.X);
           double y = Math.Pow(10, p.Y);
           double z = Math.Pow(10, p.Z);
           return new Point3d(x, y, z);
       }
       protected override object Func_Vec(Vector3d p)
       {
           double x = Math.Pow(10, p.X);
           double y = Math.Pow(10, p.Y);
           double z = Math.Pow(10, p.Z);
           return new Vector3d(x, y, z);
       }
       /// <summary>
       /// Each end is mapped on its own. Because 10^x increases, [1, 2] becomes [10, 100] and a
       /// reversed domain stays reversed.
       /// </summary>
       protected override object Func_Dom(Interval x)
       {
           double t1 = Math.Pow(10,x.T0);
           double t2 = Math.Pow(10, x.T1);
           return new Interval(t1, t2);
       }
    }
}
