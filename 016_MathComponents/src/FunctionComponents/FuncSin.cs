/*
 * Computes the sine of its input. The input is flagged as an angle, so degree input is converted
 * to radians by the base class before these overloads run. Points and vectors are mapped per
 * coordinate and domains per endpoint; complex values use Complex.Sin.
 */
using System;


using Grasshopper.Kernel;
using Rhino.Geometry;

using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Parameters;

namespace MathComponents.FunctionComponents
{
    public class FuncSin : AbstractGenericFunction
    {

        public FuncSin()
            : base("Sine", "Sin", "Compute the sine of a value", "Maths", "Trig")
        {

        }
        /// <summary>
        /// Marks the inherited input as an angle parameter, so the degrees setting read in
        /// BeforeSolveInstance applies to it.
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
                return new Guid("{7663EFBB-D9B8-4c6a-A0DA-C3750A7BBE77}");
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return MathComponents.My.Resources.Resources.Sine_24x24;
            }
        }
        /// <summary>
        /// Reached only with degrees off, because degree-mode integers go to Func_Num. The result
        /// is a double: sin(1) is about 0.841.
        /// </summary>
        protected override object Func_Int(int x)
        {
                return Math.Sin(x);
        }
        /// <summary>
        /// With degrees on, an input of 30 arrives here as about 0.5236 and gives 0.5.
        /// </summary>
        protected override object Func_Num(double x)
        {
                return Math.Sin(x);
        }
        protected override object Func_Cpx(Grasshopper.Kernel.Types.Complex x)
        {
                return x.Sin();
        }
        protected override object Func_Pt(Point3d p)
        {
                // Each coordinate gets its own sine: (0, π/2, 0) becomes (0, 1, 0).
                double x = Math.Sin(p.X);
                double y = Math.Sin(p.Y);
                double z = Math.Sin(p.Z);
                return new Point3d(x, y, z);
        }
        protected override object Func_Vec(Vector3d p)
        {
                double x = Math.Sin(p.X);
                double y = Math.Sin(p.Y);
                double z = Math.Sin(p.Z);
                return new Vector3d(x, y, z);
        }
        /// <summary>
        /// Only the ends are mapped: [0, π/2] becomes [0, 1], while [π/2, π] becomes [1, about 0],
        /// with T0 above T1.
        /// </summary>
        protected override object Func_Dom(Interval x)
        {
                double t1 = Math.Sin(x.T0);
                double t2 = Math.Sin(x.T1);
                return new Interval(t1, t2);
        }
    }
}
