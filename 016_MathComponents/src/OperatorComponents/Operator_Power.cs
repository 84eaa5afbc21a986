/*
 * Raises the first item to the power of the second. It overrides the AbstractGenericOperator hooks
 * for integer, number and complex pairs, and for points, vectors and colours with a numeric
 * exponent. Points and vectors are raised per coordinate, and colours per channel after scaling to
 * 0–1.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using MathComponents.ColourComponents;
using Rhino.Geometry;

namespace MathComponents.OperatorComponents
{
    public class Operator_Power : AbstractGenericOperator
    {
        public Operator_Power() : base("Power", "Pow", "Raise a value to a power.") {}

        protected override Bitmap Icon => My.Resources.Resources.Power_24x24;

        public override Guid ComponentGuid => new Guid("{78FED580-851B-46fe-AF2F-6519A9D378E0}");

        public override GH_Exposure Exposure => GH_Exposure.primary | GH_Exposure.obscure;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("A", "A", "The item to be raised", GH_ParamAccess.item);
            pManager.AddGenericParameter("B", "B", "The exponent", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Result", "R", "A raised to the B power", GH_ParamAccess.item);
        }

        protected override object IntInt(int A, int B)
        {
            // The power is computed in double. A result outside the Int32 range, or one that is
            // not whole, is returned as a double; otherwise it is returned as an int. Example:
            // 2^10 gives the int 1024, while 2^40 and 2^−1 = 0.5 stay doubles.
            var buffer = Math.Pow(A, B);
            if (buffer < Int32.MinValue)
            {
                return buffer;
            }
            else if (buffer > Int32.MaxValue)
            {
                return buffer;
            }
            else if (buffer == Convert.ToInt32(buffer))
            {
                return Convert.ToInt32(buffer);
            }
            else
            {
                return buffer;
            }
        }

        protected override object NumNum(double A, double B)
        {
            return Math.Pow(A, B);
        }

        protected override object CpxCpx(Complex A, Complex B)
        {
            return A.Power(B);
        }

        protected override object PtNum(Point3d A, double B)
        {
            // Example: (2,3,4) raised to 2 gives (4,9,16). A negative coordinate with a fractional
            // exponent gives NaN for that coordinate.
            return new Point3d(Math.Pow(A.X, B), Math.Pow(A.Y, B), Math.Pow(A.Z, B));
        }

        protected override object VecNum(Vector3d A, double B)
        {
            return new Vector3d(Math.Pow(A.X, B), Math.Pow(A.Y, B), Math.Pow(A.Z, B));
        }

        protected override object ColNum(Color A, double B)
        {
            // Each channel, alpha included, is scaled to 0–1, raised and scaled back. Example: R =
            // 128 with B = 2 gives (128/255)² × 255 ≈ 64.25 before ColourFromARGB. Values stay
            // within 0–1 for positive exponents.
            double al = A.A / 255d;
            double r = A.R / 255d;
            double gr = A.G / 255d;
            double b = A.B / 255d;
            al = Math.Pow(al, B);
            r = Math.Pow(r, B);
            gr = Math.Pow(gr, B);
            b = Math.Pow(b, B);
            return ColourUtil.ColourFromARGB(al * 255d, r * 255d, gr * 255d, b * 255d);
        }
    }
}
