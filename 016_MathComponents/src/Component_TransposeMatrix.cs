/*
 * Grasshopper component that outputs the transpose of its input matrix, so an m-by-n matrix comes
 * out n-by-m. Transpose works in place, so it is applied to a copy and the incoming matrix stays
 * unchanged. If no matrix can be read, nothing is output.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using System;
using System.Runtime.InteropServices;

namespace MathComponents
{
    namespace MatrixComponents
    {
        public class Component_TransposeMatrix : GH_Component
        {
            #region Component Properties
            public Component_TransposeMatrix() : base("Transpose Matrix", "Transpose", "Transpose a matrix (swap rows and columns)", "Maths", "Matrix") { }

            protected override System.Drawing.Bitmap Icon => My.Resources.Resources.TransposeMatrix_24x24;

            public override GH_Exposure Exposure => GH_Exposure.secondary | GH_Exposure.obscure;

            public override Guid ComponentGuid => new Guid("{0E90B1F3-B870-4e09-8711-4BF819675D90}");
            #endregion

            #region Component Methods
            protected override void RegisterInputParams(GH_InputParamManager pManager)
            {
                pManager.AddMatrixParameter("Matrix", "M", "A newly created matrix", GH_ParamAccess.item);
            }

            protected override void RegisterOutputParams(GH_OutputParamManager pManager)
            {
                pManager.AddMatrixParameter("Matrix", "M", "Transposed matrix", GH_ParamAccess.item);
            }

            protected override void SolveInstance(IGH_DataAccess DA)
            {
                Matrix inputMatrix = default;
                if (DA.GetData(0, ref inputMatrix))
                {
                    inputMatrix = GH_Matrix.CloneMatrix(inputMatrix);
                    // For example, the 2×3 matrix [[1,2,3],[4,5,6]] becomes the 3×2 matrix
                    // [[1,4],[2,5],[3,6]].
                    inputMatrix.Transpose();
                    DA.SetData(0, inputMatrix);
                }
            }
            #endregion
        }
    }
}
