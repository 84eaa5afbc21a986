/*
 * Computes e raised to its input for integers, numbers, complex values, each point or vector
 * coordinate and each domain end. Integer and number inputs both give a double.
 */
using System;

using Grasshopper.Kernel;
using Rhino.Geometry;

using Grasshopper.Kernel.Types;


namespace MathComponents.FunctionComponents
{
    public class FuncExponential : AbstractGenericFunction
    {
        public FuncExponential()
            : base("Power of E", "Eº", "Raise E to the power of N.", "Maths", "Polynomials")
        {

        }
        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.secondary | GH_Exposure.obscure;
            }
        }
        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("{C717F26F-E4A0-475c-8E1C-B8F77AF1BC99}");
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return MathComponents.My.Resources.Resources.ePower_24x24;
            }
        }
            /// <summary>
            /// Math.Exp returns double: 0 gives 1.0 and 1 gives about 2.71828. From about 710
            /// upwards the result passes double range and becomes positive infinity.
            /// </summary>
            protected override object Func_Int(int x)
        {
            return Math.Exp(x); 
       }
       protected override object Func_Num(double x)
       {
           return Math.Exp(x);
       }
       /// <summary>
       /// Complex values use the type's own Exponential method.
       /// </summary>
       protected override object Func_Cpx(Grasshopper.Kernel.Types.Complex x)
       {
           return x.Exponential();
       }
       protected override object Func_Pt(Point3d p)
       {
           // Each coordinate is its own exponent, so (0, 1, 0) becomes about (1, 2.718, 1).
           double x = Math.Exp(p.X);
           double y = Math.Exp(p.Y);
           double z = Math.Exp(p.Z);
           return new Point3d(x, y, z);
       }
       protected override object Func_Vec(Vector3d p)
       {
           double x = Math.Exp(p.X);
           double y = Math.Exp(p.Y);
           double z = Math.Exp(p.Z);
           return new Vector3d(x, y, z);
       }
       /// <summary>
       /// e^x increases, so the domain keeps its direction: [0, 1] becomes [1, about 2.718].
       /// </summary>
       protected override object Func_Dom(Interval x)
       {
           double t1 = Math.Exp(x.T0);
           double t2 = Math.Exp(x.T1);
           return new Interval(t1, t2);
       }
    }
}
