/*
 * Implements addition as a hidden component on AbstractGenericOperator: it registers inputs A and
 * B and overrides the hooks for integers, numbers, points, vectors, complex numbers and colours,
 * while pairs it leaves alone, such as a point with a number, keep the base error.
 */
using System;
using System.Drawing;

using Grasshopper.Kernel;
using Rhino.Geometry;

using MathComponents.ColourComponents;

namespace MathComponents.OperatorComponents
{
    public class Operator_Addition_OBSOLETE : AbstractGenericOperator
    {
        /// <summary>
        /// Passes the name "Addition" and the abbreviation "A+B" to the base, which files the
        /// component under Maths/Operators.
        /// </summary>
        public Operator_Addition_OBSOLETE() : base("Addition", "A+B", "Mathematical addition") { }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return My.Resources.Resources.Addition_24x24;
            }
        }

        /// <summary>
        /// Saved documents find this component by this GUID, so it has to stay fixed.
        /// </summary>
        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("{D18DB32B-7099-4eea-85C4-8BA675EE8EC3}");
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
        /// A and B take indices 0 and 1, the indices SolveInstance reads.
        /// </summary>
        protected override void RegisterInputParams(Grasshopper.Kernel.GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("A", "A", "First item for addition", GH_ParamAccess.item);
            pManager.AddGenericParameter("B", "B", "Second item for addition", GH_ParamAccess.item);
        }

        #region Solving of Abstract Methods

        /// <summary>
        /// The sum is formed in long so it can't overflow; int.MaxValue + 1 = 2147483648 is out of
        /// int range and comes back as a double, while 3 + 4 stays the int 7.
        /// </summary>
        protected override System.Object IntInt(int A, int B)
        {
            long I;

            I = System.Convert.ToInt64(A) + System.Convert.ToInt64(B);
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
            return A + B;
        }

        protected override System.Object PtPt(Point3d A, Point3d B)
        {
            // In RhinoCommon, Point3d plus Point3d adds coordinate by coordinate and returns a
            // Point3d.
            return A + B;
        }

        protected override System.Object VecVec(Vector3d A, Vector3d B)
        {
            return A + B;
        }

        protected override System.Object PtVec(Point3d A, Vector3d B)
        {
            return A + B;
        }

        protected override System.Object VecPt(Vector3d A, Point3d B)
        {
            // RhinoCommon's vector-plus-point operator returns a Point3d.
            return A + B;
        }

        protected override System.Object CpxCpx(Grasshopper.Kernel.Types.Complex A, Grasshopper.Kernel.Types.Complex B)
        {
            return A + B;
        }

        /// <summary>
        /// Channels are summed as ints, so 200 + 100 gives 300; ColourFromARGB builds the colour
        /// from these unclamped values.
        /// </summary>
        protected override System.Object ColCol(Color A, Color B)
        {
            int outa = A.A + B.A;
            int outr = A.R + B.R;
            int outg = A.G + B.G;
            int outb = A.B + B.B;

            return ColourUtil.ColourFromARGB(outa, outr, outg, outb);
        }
        #endregion
    }
}
