/*
 * Computes the unnormalised sinc, sin(x)/x, with the input flagged as an angle so degree input is
 * converted to radians first. Points, vectors and domains send every coordinate or endpoint
 * through Func_Num, so the zero case applies to each part. No complex overload is provided, so
 * complex input falls to the base default, which adds an error and outputs null.
 */
using System;


using Grasshopper.Kernel;
using Rhino.Geometry;

using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Parameters;

namespace MathComponents.FunctionComponents
{
    public class FuncSinc : AbstractGenericFunction
    {

        public FuncSinc()
            : base("Sinc", "Sinc", "Compute the sinc (Sinus Cardinalis) of a value.", "Maths", "Trig")
        {

        }
        /// <summary>
        /// Marks the inherited input as an angle parameter, so the degrees setting applies to it.
        /// </summary>
        protected override void RegisterInputParams(Grasshopper.Kernel.GH_Component.GH_InputParamManager pManager)
        {
            base.RegisterInputParams(pManager);
            ((Param_GenericObject)pManager[0]).AngleParameter = true;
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
                return new Guid("{A2D9503D-A83C-4d71-81E0-02AF8D09CD0C}");
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return MathComponents.My.Resources.Resources.Sinc_24x24;
            }
        }
       /// <summary>
       /// At x = 0 the division would be 0/0, which is NaN, so the limit value 1.0 is returned
       /// instead. Math.Sin returns a double, so the division is done in floating point: 1 gives
       /// about 0.841.
       /// </summary>
       protected override object Func_Int(int x)
        {
            if (Math.Abs(x) == 0) return 1.0;
            return (Math.Sin(x) / x);
        }
       /// <summary>
       /// Magnitudes below 1e-32 count as zero and return 1.0; π/2 gives about 0.6366.
       /// </summary>
       protected override object Func_Num(double x)
       {
           if (Math.Abs(x) < 1.0E-32) return 1.0;
           return (Math.Sin(x) / x);
       }
       protected override object Func_Pt(Point3d p)
       {
           // The casts hold because Func_Num returns a double on every path; (0, π/2, 0) becomes
           // about (1, 0.6366, 1).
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
