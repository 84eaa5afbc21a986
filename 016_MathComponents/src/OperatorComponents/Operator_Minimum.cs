/*
 * Returns the lesser of two generic items. It overrides the AbstractGenericOperator hooks for
 * integer, number, vector and colour pairs. Vectors are compared by length and colours by
 * brightness.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using MathComponents.ColourComponents;
using Rhino.Geometry;

namespace MathComponents.OperatorComponents
{
    public class Operator_Minimum : AbstractGenericOperator
    {
        public Operator_Minimum() : base("Minimum", "Min", "Return the lesser of two items.", "Maths", "Util") {}

        protected override Bitmap Icon => My.Resources.Resources.Minimum_24x24;

        public override Guid ComponentGuid => new Guid("{57308B30-772D-4919-AC67-E86C18F3A996}");

        public override GH_Exposure Exposure => GH_Exposure.secondary | GH_Exposure.obscure;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("A", "A", "First item for comparison", GH_ParamAccess.item);
            pManager.AddGenericParameter("B", "B", "Second item for comparison", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Result", "R", "The lesser of A and B", GH_ParamAccess.item);
        }

        protected override object IntInt(int A, int B)
        {
            return Math.Min(A, B);
        }

        protected override object NumNum(double A, double B)
        {
            // If either value is NaN, Math.Min returns NaN.
            return Math.Min(A, B);
        }

        /// <summary>
        /// Only lengths are compared. On a tie, B is returned.
        /// </summary>
        protected override object VecVec(Vector3d A, Vector3d B)
        {
            if (A.Length < B.Length)
                return A;
            else
                return B;
        }

        /// <summary>
        /// Compares HSB brightness in the range 0 to 1, so black (0) is lesser than white (1). On a
        /// tie, B is returned.
        /// </summary>
        protected override object ColCol(Color A, Color B)
        {
            if (A.GetBrightness() < B.GetBrightness())
                return A;
            else
                return B;
        }
    }
}
