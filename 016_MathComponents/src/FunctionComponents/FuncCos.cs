/*
 * Computes the cosine of its input. The input is flagged as an angle, so the user can switch it to
 * degrees; the base class then converts every part to radians before any overload here runs.
 * Points and vectors are handled per coordinate and domains per endpoint, while complex values use
 * Complex.Cos.
 */
using System;

using Grasshopper.Kernel;
using Rhino.Geometry;

using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Parameters;

namespace MathComponents.FunctionComponents
{
    public class FuncCos : AbstractGenericFunction
    {

        public FuncCos()
            : base("Cosine", "Cos", "Compute the cosine of a value", "Maths", "Trig")
        {

        }
        /// <summary>
        /// Marks the inherited input as an angle parameter, so the degrees setting that
        /// BeforeSolveInstance reads applies to it.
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
                return GH_Exposure.primary;
            }
        }
        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("{D2D2A900-780C-4d58-9A35-1F9D8D35DF6F}");
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return MathComponents.My.Resources.Resources.Cosine_24x24;
            }
        }
        /// <summary>
        /// Reached only when degrees are off, because in degree mode integers go through Func_Num.
        /// The result is a double: cos(3) is about -0.99.
        /// </summary>
        protected override object Func_Int(int x)
        {
                return Math.Cos(x);
        }
        /// <summary>
        /// With degrees on, an input of 60 arrives here as about 1.0472 and gives 0.5.
        /// </summary>
        protected override object Func_Num(double x)
        {
                return Math.Cos(x);
        }
        protected override object Func_Cpx(Grasshopper.Kernel.Types.Complex x)
        {
                return x.Cos();
        }
        protected override object Func_Pt(Point3d p)
        {
                // Each coordinate gets its own cosine, so (0, π, π/2) becomes about (1, -1, 0).
                double x = Math.Cos(p.X);
                double y = Math.Cos(p.Y);
                double z = Math.Cos(p.Z);
                return new Point3d(x, y, z);
        }
        protected override object Func_Vec(Vector3d p)
        {
                double x = Math.Cos(p.X);
                double y = Math.Cos(p.Y);
                double z = Math.Cos(p.Z);
                return new Vector3d(x, y, z);
        }
        /// <summary>
        /// Only the two ends are mapped and values between them are not sampled: [0, π] becomes [1,
        /// -1], with T0 above T1.
        /// </summary>
        protected override object Func_Dom(Interval x)
        {
                double t1 = Math.Cos(x.T0);
                double t2 = Math.Cos(x.T1);
                return new Interval(t1, t2);
        }
    }
}
