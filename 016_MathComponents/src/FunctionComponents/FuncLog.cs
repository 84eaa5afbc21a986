/*
 * Computes the natural logarithm of its input. Points and vectors are handled per coordinate and
 * domains per endpoint; complex inputs use Complex.Log.
 */
using System;

using Grasshopper.Kernel;
using Rhino.Geometry;

using Grasshopper.Kernel.Types;


namespace MathComponents.FunctionComponents
{
    public class FuncLog : AbstractGenericFunction
    {
        public FuncLog()
            : base("Natural logarithm", "Ln", "Compute the natural logarithm of a value.", "Maths", "Polynomials")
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
                return new Guid("{23AFC7AA-2D2F-4ae7-B876-BF366246B826}");
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return MathComponents.My.Resources.Resources.NaturalLogarithm_24x24;
            }
        }
      /// <summary>
      /// Math.Log gives negative infinity for 0 and NaN for negative input, and these are returned
      /// as they are with no runtime message. Integers give a double: 1 gives 0.0.
      /// </summary>
      protected override object Func_Int(int x)
       {
            return Math.Log(x);
       }
       protected override object Func_Num(double x)
       {
           return Math.Log(x);
       }
       /// <summary>
       /// Complex values use the type's own Log method.
       /// </summary>
       protected override object Func_Cpx(Grasshopper.Kernel.Types.Complex x)
       {
           return x.Log();
       }
       protected override object Func_Pt(Point3d p)
       {
           // A coordinate at or below zero yields infinity or NaN in that coordinate, while the
           // others are still computed.
           double x = Math.Log(p.X);
           double y = Math.Log(p.Y);
           double z = Math.Log(p.Z);
           return new Point3d(x, y, z);
       }
       protected override object Func_Vec(Vector3d p)
       {
           double x = Math.Log(p.X);
           double y = Math.Log(p.Y);
           double z = Math.Log(p.Z);
           return new Vector3d(x, y, z);
       }
       /// <summary>
       /// Each end is mapped on its own: [1, e] becomes [0, 1].
       /// </summary>
       protected override object Func_Dom(Interval x)
       {
           double t1 = Math.Log(x.T0);
           double t2 = Math.Log(x.T1);
           return new Interval(t1, t2);
       }
    }
}
