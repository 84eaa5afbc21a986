/*
 * Returns the real cube root of its input, negative values included. Points, vectors and domains
 * reuse Func_Num for each coordinate or endpoint, while complex values go through Complex.Power
 * with exponent 1/3.
 */
using System;

using Grasshopper.Kernel;
using Rhino.Geometry;

using Grasshopper.Kernel.Types;


namespace MathComponents.FunctionComponents
{
    public class FuncCubeRoot : AbstractGenericFunction
    {
        public FuncCubeRoot()
            : base("Cube Root", "Cbrt", "Compute the cube root of a value", "Maths", "Polynomials")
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
                return new Guid("{5B0BE57A-31F5-4446-A11A-AE0D348BCA90}");
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return MathComponents.My.Resources.Resources.CubeRoot_24x24;
            }
        }
       /// <summary>
       /// Math.Pow gives NaN for a negative base with a fractional exponent, so the root is taken
       /// of the magnitude and then negated: -8 gives about -2. Zero returns the int 0, while every
       /// other input returns a double. checked(-x) throws OverflowException for int.MinValue,
       /// because its negation does not fit in an int.
       /// </summary>
       protected override object Func_Int(int x)
       {
           if (x == 0)
               return 0;
           if (x < 0) return -Math.Pow(checked(-x), 1.0 / 3.0);
           return Math.Pow(x, 1.0 / 3.0);
       }
       protected override object Func_Num(double x)
       {
           if (x == 0.0)
               return 0.0;
           // Same sign handling as the integer path: -27.0 gives about -3.0.
           if (x < 0) return -Math.Pow(-x, 1.0 / 3.0);
           return Math.Pow(x, 1.0 / 3.0);
       }
       /// <summary>
       /// The sign handling of the real overloads is not used here; the result is whatever
       /// Complex.Power returns for exponent 1/3+0i.
       /// </summary>
       protected override object Func_Cpx(Grasshopper.Kernel.Types.Complex x)
       {
          return x.Power(new Complex(1.0/3.0,0));
       }
       /// <summary>
       /// The casts hold because Func_Num returns a double on every path.
       /// </summary>
       protected override object Func_Pt(Point3d p)
       {
           double x = (double)Func_Num(p.X);
           double y = (double)Func_Num(p.Y);
           double z = (double)Func_Num(p.Z);
           return new Point3d(x, y, z);
       }
       protected override object Func_Vec(Vector3d p)
       {
           double x = (double)Func_Num(p.X);
           double y = (double)Func_Num(p.Y);
           double z = (double)Func_Num(p.Z);
           return new Vector3d(x, y, z);
       }
       protected override object Func_Dom(Interval x)
       {
           double t1 = (double)Func_Num(x.T0);
           double t2 = (double)Func_Num(x.T1);
           return new Interval(t1, t2);
       }
    }
}
