using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace MathComponents.MatrixComponents
{
    /// <summary>
    /// Defines a <see cref="GH_Component"/> that can deconstruct a <see cref="Matrix"/> into
    /// its component parts.
    /// </summary>
    public class Component_DeconstructMatrix : GH_Component
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="Component_DeconstructMatrix"/> class.
        /// </summary>
        public Component_DeconstructMatrix()
          : base("Deconstruct Matrix", "DeMatrix", "Deconstruct a matrix into its component parts", "Maths", "Matrix")
        {
        }
        #endregion
        /// <summary>
        /// Gets the <see cref="Bitmap"/> icon for the <see cref="Component_DeconstructMatrix"/> component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon { get { return MathComponents.My.Resources.Resources.DecomposeMatrix_24x24; } }
        /// <summary>
        /// Gets the exposure of the <see cref="Component_DeconstructMatrix"/> component.
        /// </summary>
        public override GH_Exposure Exposure { get { return GH_Exposure.primary | GH_Exposure.obscure; } }
        /// <summary>
        /// Gets the unique ID for the <see cref="Component_DeconstructMatrix"/> component.
        /// </summary>
        public override Guid ComponentGuid { get { return new Guid("{3AA2A080-E322-4be3-8C6E-BAF6C8000CF1}"); } }
        /// <summary>
        /// Registers the input param for the <see cref="Component_DeconstructMatrix"/> component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddMatrixParameter("Matrix", "M", "Matrix to deconstruct", GH_ParamAccess.item);
        }
        /// <summary>
        /// Registers the output parameters for the <see cref="Component_DeconstructMatrix"/> component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // Outputs 0 to 2 are written by position in SolveInstance.
            pManager.AddIntegerParameter("Rows", "R", "Number of rows in the matrix", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Columns", "C", "Number of columns in the matrix", GH_ParamAccess.item);
            pManager.AddNumberParameter("Values", "V", "Matrix values", GH_ParamAccess.list);
        }
        /// <summary>
        /// Defines the solution to be computed whenever the solver recomputes a new solution for
        /// <see cref="Component_DeconstructMatrix"/> component.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Matrix M = null;
            if (DA.GetData(0, ref M))
            {
                int rows = M.RowCount;
                int columns = M.ColumnCount;

                List<double> values = new List<double>();
                // Row-major order matches Construct Matrix, so feeding Rows, Columns and Values
                // back in rebuilds the same matrix. A 2 by 3 matrix yields six values, with cell
                // [1,0] at index 3.
                for (int i = 0; i < rows; i++)
                {
                    for (int j = 0; j < columns; j++)
                        values.Add(M[i, j]);
                }

                DA.SetData(0, rows);
                DA.SetData(1, columns);
                DA.SetDataList(2, values);
            }
        }
    }
}
