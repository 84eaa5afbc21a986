/*
 * Implements subtraction as a hidden component on AbstractGenericOperator: it registers the
 * minuend A and the subtrahend B and overrides the hooks for integers, numbers, points, vectors,
 * complex numbers and colours, while pairs it leaves alone keep the base error.
 */
using System;
using System.Drawing;

using Grasshopper.Kernel;
using Rhino.Geometry;

using MathComponents.ColourComponents;

namespace MathComponents.OperatorComponents
{
    public class Operator_Subtraction_OBSOLETE : AbstractGenericOperator
    {
        /// <summary>
        /// Passes the name "Subtraction" and the abbreviation "A-B" to the base, which files the
        /// component under Maths/Operators.
        /// </summary>
        public Operator_Subtraction_OBSOLETE() : base("Subtraction", "A-B", "Mathematical subtraction") { }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return My.Resources.Resources.Subtraction_24x24;
            }
        }

        /// <summary>
        /// Saved documents find this component by this GUID, so it has to stay fixed.
        /// </summary>
        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("{2C56AB33-C7CC-4129-886C-D5856B714010}");
            }
        }

        /// <summary>
        /// Hidden keeps the component off the toolbar while definitions that already use it still
        /// load.
        /// </summary>
        public override Grasshopper.Kernel.GH_Exposure Exposure
        {
            get
            {
                return Grasshopper.Kernel.GH_Exposure.hidden;
            }
        }


        /// <summary>
        /// Order matters here: index 0 is the minuend and index 1 the subtrahend, so swapping the
        /// registrations reverses the sign of every result.
        /// </summary>
        protected override void RegisterInputParams(Grasshopper.Kernel.GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("A", "A", "Item to subtract from (minuend)", GH_ParamAccess.item);
            pManager.AddGenericParameter("B", "B", "Item to subtract (subtrahend)", GH_ParamAccess.item);
        }

        #region Solving of Abstract Methods
        /// <summary>
        /// The difference is formed in long; int.MinValue - 1 = -2147483649 falls below int range
        /// and comes back as a double, while 5 - 8 stays the int -3.
        /// </summary>
        protected override System.Object IntInt(int A, int B)
        {
            long I;

            I = System.Convert.ToInt64(A) - System.Convert.ToInt64(B);
            if (I > int.MaxValue || I < int.MinValue)
            {
                return System.Convert.ToDouble(I);
            }
            else
            {
                return System.Convert.ToInt32(I);
            }
        }

        protected override System.Object NumNum(double A, double B)
        {
            return A - B;
        }

        protected override System.Object PtPt(Point3d A, Point3d B)
        {
            // In RhinoCommon, a point minus a point gives the Vector3d pointing from B to A.
            return A - B;
        }

        protected override System.Object VecVec(Vector3d A, Vector3d B)
        {
            return A - B;
        }

        protected override System.Object PtVec(Point3d A, Vector3d B)
        {
            return A - B;
        }

        protected override System.Object VecPt(Vector3d A, Point3d B)
        {
            // The point is turned into a vector first, so the result is a Vector3d.
            return A - new Vector3d(B);
        }

        protected override System.Object CpxCpx(Grasshopper.Kernel.Types.Complex A, Grasshopper.Kernel.Types.Complex B)
        {
            return A - B;
        }

        /// <summary>
        /// Differences can go negative, as 100 - 200 = -100 does, and are passed to ColourFromARGB
        /// without clamping here.
        /// </summary>
        protected override System.Object ColCol(Color A, Color B)
        {
            int outa = A.A - B.A;
            int outr = A.R - B.R;
            int outg = A.G - B.G;
            int outb = A.B - B.B;

            return ColourUtil.ColourFromARGB(outa, outr, outg, outb);
        }
        #endregion
    }
}
