/*
 * Grasshopper component that swaps two columns of a matrix. It reads the matrix and two zero-based
 * column indices and rejects, with an error, any negative index or one at or past the column
 * count. When both indices are equal it passes the matrix through as is. Otherwise it swaps the
 * columns in a copy, so the incoming matrix is left unchanged.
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
        public class Component_SwapMatrixColumns : GH_Component
        {
            #region Component Constructors
            public Component_SwapMatrixColumns() : base("Swap Columns", "SwapC", "Swap two columns in a matrix", "Maths", "Matrix") { }
            #endregion

            #region Component Properties
            protected override System.Drawing.Bitmap Icon => My.Resources.Resources.MatrixSwapColumns_24x24;

            public override GH_Exposure Exposure => GH_Exposure.tertiary | GH_Exposure.obscure;

            public override Guid ComponentGuid => new Guid("{4CEBCAF7-9A6A-435b-8F8F-95A62BACB0F2}");
            #endregion

            #region Component Methods
            protected override void RegisterInputParams(GH_InputParamManager pManager)
            {
                pManager.AddMatrixParameter("Matrix", "M", "Matrix for column swap", GH_ParamAccess.item);
                pManager.AddIntegerParameter("Column A", "A", "First column index", GH_ParamAccess.item);
                pManager.AddIntegerParameter("Column B", "B", "Second column index", GH_ParamAccess.item);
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
                    int columnA = -1;
                    int columnB = -1;
                    if (DA.GetData(1, ref columnA) && DA.GetData(2, ref columnB))
                    {
                        if (columnA < 0 || columnB < 0)
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Column index must be larger than or equal to zero");
                            return;
                        }

                        // Indices are zero-based: a matrix with 4 columns accepts 0 to 3, so an
                        // index of 4 is reported here.
                        if (columnA >= matrix.ColumnCount || columnB >= matrix.ColumnCount)
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Column index must be smaller than the matrix column count");
                            return;
                        }

                        if (columnA == columnB)
                        {
                            // Swapping a column with itself changes nothing, so the input is
                            // passed on without copying.
                            DA.SetData(0, matrix);
                            return;
                        }

                        // SwapColumns works in place, so it runs on a copy to keep the matrix held
                        // upstream unchanged.
                        matrix = GH_Matrix.CloneMatrix(matrix);
                        matrix.SwapColumns(columnA, columnB);
                        DA.SetData(0, matrix);
                    }
                }
            }
            #endregion
        }
    }
}
