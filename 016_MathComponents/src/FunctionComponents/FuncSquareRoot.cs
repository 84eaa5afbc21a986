/*
 * Computes square roots. Negative integers and numbers switch to a complex result, while point,
 * vector and domain parts use Math.Sqrt directly. Zero and positive values give real results.
 */
using System;

using Grasshopper.Kernel;
using Rhino.Geometry;

using Grasshopper.Kernel.Types;


namespace MathComponents.FunctionComponents
{
    public class FuncSquareRoot : AbstractGenericFunction
    {
        public FuncSquareRoot()
            : base("Square Root", "Sqrt", "Compute the square root of a value", "Maths", "Polynomials")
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
                return new Guid("{AD476CB7-B6D1-41c8-986B-0DF243A64146}");
            }
        }

       protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return MathComponents.My.Resources.Resources.SquareRoot_24x24;
            }
        }
       /// <summary>
       /// Zero returns the int 0. A negative value becomes x+0i and its complex square root is
       /// returned, so for -4 the output type changes from number to complex. Positive values give
       /// a double: 9 gives 3.0.
       /// </summary>
       protected override object Func_Int(int x)
       {
           if (x == 0) return 0;
           if (x < 0)
           {
               Complex cpx = new Complex(x, 0);
               return cpx.SquareRoot();
           }
           return Math.Sqrt(x);
       }
       protected override object Func_Num(double x)
       {
           // Same rules as the integer path, except that zero returns 0.0 as a double.
           if (x == 0) return 0.0;
           if (x < 0)
           {
               Complex cpx = new Complex(x, 0);
               return cpx.SquareRoot();
           }
           return Math.Sqrt(x);
       }
       /// <summary>
       /// Complex values use the type's own SquareRoot method.
       /// </summary>
       protected override object Func_Cpx(Grasshopper.Kernel.Types.Complex x)
       {
           return x.SquareRoot();
       }
       /// <summary>
       /// There is no complex fallback per coordinate: Math.Sqrt returns NaN for a negative
       /// component, so (-4, 9, 16) becomes (NaN, 3, 4).
       /// </summary>
       protected override object Func_Pt(Point3d p)
       {
           double x = Math.Sqrt(p.X);
           double y = Math.Sqrt(p.Y);
           double z = Math.Sqrt(p.Z);
           return new Point3d(x, y, z);
       }
       protected override object Func_Vec(Vector3d p)
       {
           double x = Math.Sqrt(p.X);
           double y = Math.Sqrt(p.Y);
           double z = Math.Sqrt(p.Z);
           return new Vector3d(x, y, z);
       }
       /// <summary>
       /// Each end is mapped on its own: [4, 9] becomes [2, 3], and a negative end becomes NaN.
       /// </summary>
       protected override object Func_Dom(Interval x)
       {
           double t1 = Math.Sqrt(x.T0);
           double t2 = Math.Sqrt(x.T1);
           return new Interval(t1, t2);
       }

     
    }
}
