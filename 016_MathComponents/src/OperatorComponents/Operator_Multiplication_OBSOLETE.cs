/*
 * Implements multiplication for several operand pairings: integers, numbers, vectors, points,
 * complex numbers and colours, each override returning the product as an object. Integer products
 * that leave the 32-bit range are returned as doubles. Colour channels are converted to fractions
 * of 255 before they are combined. The hidden exposure keeps the component off the toolbar, while
 * its fixed GUID still identifies it.
 */
using System;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper.Kernel.Types;
using System.Drawing;
using MathComponents.ColourComponents;

namespace MathComponents.OperatorComponents
{
    public class Operator_Multiplication_OBSOLETE : AbstractGenericOperator
    {
        /// <summary>
        /// Factor that turns a 0–255 colour channel into a fraction.
        /// </summary>
        private static double OneOver255 = 1.0 / 255.0;

        public Operator_Multiplication_OBSOLETE()
            : base("Multiplication", "A×B", "Mathematical multiplication")
        {
        }

        //Defaults
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return My.Resources.Resources.Multiplication_24x24;
            }
        }

        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("{B8963BB1-AA57-476e-A20E-ED6CF635A49C}");
            }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.hidden;
            }
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("A", "A", "First item for multiplication", GH_ParamAccess.item);
            pManager.AddGenericParameter("B", "B", "Second item for multiplication", GH_ParamAccess.item);
        }


        //++++++++++++++++++++++++++
        //Custom operation methods
        //++++++++++++++++++++++++++

        protected override object IntInt(int A, int B)
        {
            //Converted operands to Long, multiply products as Long
            //If product is beyond 32-bit signed (Integer) range, then output is converted to Double

            object output;
            // Widening to long before multiplying means two ints cannot overflow: the largest
            // magnitude, (-2^31)², is 2^62, well inside the long range.
            long product = checked((long)A * (long)B);

            // A product that fits stays an Int32; otherwise it becomes a double: 50000 × 50000 =
            // 2,500,000,000 is above 2147483647 and comes out as a double.
            if (product <= 2147483647L && product >= -2147483648L)
            {
                output = Convert.ToInt32(product);
            }
            else
            {
                output = Convert.ToDouble(product);
            }

            return output;
        }

        protected override object NumNum(double A, double B)
        {
            return A * B;
        }

        protected override object VecVec(Vector3d A, Vector3d B)
        {
            // RhinoCommon's Vector3d × Vector3d is the dot product, so this returns a double
            // rather than a vector.
            return A * B;
        }

        protected override object NumVec(double A, Vector3d B)
        {
            return A * B;
        }

        protected override object VecNum(Vector3d A, double B)
        {
            return A * B;
        }

        protected override object PtNum(Point3d A, double B)
        {
            // Scales each coordinate of the point by B.
            return A * B;
        }

        protected override object NumPt(double A, Point3d B)
        {
            return A * B;
        }

        protected override object CpxCpx(Complex A, Complex B)
        {
            return A * B;
        }

        protected override object ColCol(Color A, Color B)
        {
            // Both channels become fractions before multiplying, so 255 and 255 give 1, and 128
            // and 255 give about 0.5.
            double _A = OneOver255 * A.A * (OneOver255 * B.A);
            double _R = OneOver255 * A.R * (OneOver255 * B.R);
            double _G = OneOver255 * A.G * (OneOver255 * B.G);
            double _B = OneOver255 * A.B * (OneOver255 * B.B);

            return ColourUtil.ColourFromARGB(_A, _R, _G, _B);
        }

        protected override object NumCol(double A, Color B)
        {
            // The number scales each channel, alpha included: 0.5 times a channel of 200 gives
            // 100/255, about 0.39.
            double _A = B.A * A * OneOver255;
            double _R = B.R * A * OneOver255;
            double _G = B.G * A * OneOver255;
            double _B = B.B * A * OneOver255;

            return ColourUtil.ColourFromARGB(_A, _R, _G, _B);
        }

        protected override object ColNum(Color A, double B)
        {
            // Same scaling as NumCol with the operands in the other order.
            double _A = A.A * B * OneOver255;
            double _R = A.R * B * OneOver255;
            double _G = A.G * B * OneOver255;
            double _B = A.B * B * OneOver255;

            return ColourUtil.ColourFromARGB(_A, _R, _G, _B);
        }

    }
}
