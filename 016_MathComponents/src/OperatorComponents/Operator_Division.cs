/*
 * Handles division for several operand pairings: two integers, two numbers, a vector or a point
 * divided by a number, two complex numbers, and a colour divided by a number. Each override
 * returns the quotient as an object. Where the divisor is a plain number, a zero divisor adds a
 * "Division by zero" error and returns null instead of a value.
 */
using System;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper.Kernel.Types;
using System.Drawing;
using MathComponents.ColourComponents;

namespace MathComponents.OperatorComponents
{
    public class Operator_Division : AbstractGenericOperator
    {
        /// <summary>
        /// Converts a 0–255 colour channel into a fraction; ColNum multiplies each divided channel
        /// by it before building the colour.
        /// </summary>
        private static double _255 = 1.0 / 255.0;

        public Operator_Division()
            : base("Division", "A/B", "Mathematical division")
        {
        }

        //Defaults
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return My.Resources.Resources.Division_24x24;
            }
        }

        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("{9C85271F-89FA-4e9f-9F4A-D75802120CCC}");
            }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.primary;
            }
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("A", "A", "Item to divide (dividend)", GH_ParamAccess.item);
            pManager.AddGenericParameter("B", "B", "Item to divide with (divisor)", GH_ParamAccess.item);
        }


        //++++++++++++++++++++++++++
        //Custom operation methods
        //++++++++++++++++++++++++++

        protected override object IntInt(int A, int B)
        {
            //Display error if divisor is zero, return Nothing
            object output;
            if (B == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Division by zero");
                output = null;
            }
            else
            {
                // Both operands are cast to double so the result is a real quotient: 7 and 2 give
                // 3.5, not 3.
                output = (double)A / (double)B;
            }

            return output;
        }

        protected override object NumNum(double A, double B)
        {
            //Display error if divisor is zero, return Nothing
            object output;
            if (B == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Division by zero");
                output = null;
            }
            else
            {
                // With a nonzero divisor this is ordinary floating point division: 1 and 4 give
                // 0.25.
                output = A / B;
            }

            return output;
        }

        protected override object VecNum(Vector3d A, double B)
        {
            //Display error if divisor is zero, return Nothing
            object output;
            if (B == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Division by zero");
                output = null;
            }
            else
            {
                // Divides each vector component by B: (2, 4, 6) and 2 give (1, 2, 3).
                output = A / B;
            }

            return output;
        }

        protected override object PtNum(Point3d A, double B)
        {
            //Display error if divisor is zero, return Nothing
            object output;
            if (B == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Division by zero");
                output = null;
            }
            else
            {
                // Divides each coordinate of the point by B, so the point moves toward or away
                // from the origin.
                output = A / B;
            }

            return output;
        }

        protected override object CpxCpx(Complex A, Complex B)
        {
            // The quotient comes directly from the Complex division operator.
            return A / B;
        }

        protected override object ColNum(Color A, double B)
        {
            //Display error if divisor is zero, return Nothing
            object output;
            if (B == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Division by zero");
                output = null;
            }
            else
            {

                // Every channel, alpha included, is divided by B and then scaled by 1/255: a
                // channel of 255 divided by 2 gives 127.5, passed on as 0.5.
                double _A = A.A / B;
                double _R = A.R / B;
                double _G = A.G / B;
                double _B = A.B / B;

                output = ColourUtil.ColourFromARGB(_A * _255, _R * _255, _G * _255, _B * _255);
            }

            return output;
        }

    }
}
