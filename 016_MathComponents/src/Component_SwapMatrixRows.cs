/*
 * Grasshopper component that swaps two rows of a matrix. It reads the matrix and two zero-based
 * row indices and rejects, with an error, any negative index or one at or past the row count. When
 * both indices are equal it passes the matrix through unchanged. Otherwise it swaps the rows in a
 * copy, so the incoming matrix is not modified.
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
        public class Component_SwapMatrixRows : GH_Component
        {
            #region Component Constructors
            public Component_SwapMatrixRows() : base("Swap Rows", "SwapR", "Swap two rows in a matrix", "Maths", "Matrix") { }
            #endregion

            #region Component Properties
            protected override System.Drawing.Bitmap Icon => My.Resources.Resources.MatrixSwapRows_24x24;

            public override GH_Exposure Exposure => GH_Exposure.tertiary | GH_Exposure.obscure;

            public override Guid ComponentGuid => new Guid("{8600A3FC-30F0-4df6-B126-AAA79ECE5BFE}");
            #endregion

            #region Component Methods
            protected override void RegisterInputParams(GH_InputParamManager pManager)
            {
                pManager.AddMatrixParameter("Matrix", "M", "Matrix for row swap", GH_ParamAccess.item);
                pManager.AddIntegerParameter("Row A", "A", "First row index", GH_ParamAccess.item);
                pManager.AddIntegerParameter("Row B", "B", "Second row index", GH_ParamAccess.item);
            }

            protected override void RegisterOutputParams(GH_OutputParamManager pManager)
            {
                pManager.AddMatrixParameter("Matrix", "M", "Matrix with swapped rows", GH_ParamAccess.item);
            }

            protected override void SolveInstance(IGH_DataAccess DA)
            {
                Matrix matrix = default;
                // If the matrix or either index cannot be read, the output is left unset.
                if (DA.GetData(0, ref matrix))
                {
                    int rowA = -1;
                    int rowB = -1;
                    if (DA.GetData(1, ref rowA) && DA.GetData(2, ref rowB))
                    {
                        if (rowA < 0 || rowB < 0)
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Row index must be larger than or equal to zero");
                            return;
                        }

                        // Indices are zero-based: a 3-row matrix accepts 0 to 2, so a row index of
                        // 3 is reported here.
                        if (rowA >= matrix.RowCount || rowB >= matrix.RowCount)
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Row index must be smaller than the matrix row count");
                            return;
                        }

                        if (rowA == rowB)
                        {
                            // Swapping a row with itself changes nothing, so no copy is made.
                            DA.SetData(0, matrix);
                            return;
                        }
                        
                        // SwapRows works in place, so it runs on a copy to keep the matrix held
                        // upstream unchanged.
                        matrix = GH_Matrix.CloneMatrix(matrix);
                        matrix.SwapRows(rowA, rowB);
                        DA.SetData(0, matrix);
                    }
                }
            }
            #endregion
        }
    }
}
