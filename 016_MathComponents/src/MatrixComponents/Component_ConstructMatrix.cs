using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace MathComponents.MatrixComponents
{
    /// <summary>
    /// Represents a <see cref="GH_Component"/> class that can construct a new <see cref="Matrix"/> instance.
    /// </summary>
    public class Component_ConstructMatrix : GH_Component
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="Component_ConstructMatrix"/> class.
        /// </summary>
        public Component_ConstructMatrix() : base("Construct Matrix", "Matrix", "Construct a matrix from initial values", "Maths", "Matrix")
        {
        }
        #endregion
        /// <summary>
        /// Gets the <see cref="Bitmap"/> icon for the <see cref="Component_ConstructMatrix"/> component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon { get { return MathComponents.My.Resources.Resources.CreateMatrix_24x24; } }
        /// <summary>
        /// Gets the exposure of the <see cref="Component_ConstructMatrix"/> component.
        /// </summary>
        public override GH_Exposure Exposure { get { return GH_Exposure.primary; } }
        /// <summary>
        /// Gets the unique ID for the <see cref="Component_ConstructMatrix"/> component.
        /// </summary>
        public override Guid ComponentGuid { get { return new Guid("{54AC80CF-74F3-43f7-834C-0E3FE94632C6}"); } }
        /// <summary>
        /// Registers the input param for the <see cref="Component_ConstructMatrix"/> component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddIntegerParameter("Rows", "R", "Number of rows in the matrix", GH_ParamAccess.item, 3);
            pManager.AddIntegerParameter("Columns", "C", "Number of columns in the matrix", GH_ParamAccess.item, 3);
            // Values are consumed in row-major order, one full row after another.
            pManager.AddNumberParameter("Values", "V", "Optional matrix values, if omitted, an identity matrix will be created", GH_ParamAccess.list);
            pManager[2].Optional = true;
        }
        /// <summary>
        /// Registers the output parameters for the <see cref="Component_ConstructMatrix"/> component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddMatrixParameter("Matrix", "M", "A newly created matrix", GH_ParamAccess.item);
        }
        /// <summary>
        /// Defines the solution to be computed whenever the solver recomputes a new solution for
        /// <see cref="Component_ConstructMatrix"/> component.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            int rows = 0, columns = 0;
            if (DA.GetData(0, ref rows) && DA.GetData(1, ref columns))
            {
                // Both sizes are checked before the value count, so rows times columns below is at
                // least 1.
                if (rows <= 0)
                {
                    this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Matrix must have at least one row");
                    return;
                }
                if (columns <= 0)
                {
                    this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Matrix must have at least one column");
                    return;
                }

                List<double> values = new List<double>();
                DA.GetDataList(2, values);
                // A count of 0 gives identity, a count of 1 fills every cell, and any other count
                // must equal rows times columns exactly. A 1 by 1 matrix with one value takes the
                // fill branch.
                if (values.Count > 1 && values.Count != rows * columns)
                {
                    this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Amount of Matrix values must equal rows*columns");
                    return;
                }

                Matrix M = new Matrix(rows, columns);
                if (values.Count == 0)
                {
                    M.SetDiagonal(1.0);
                }
                else if (values.Count == 1)
                {
                    for (int i = 0; i < rows; i++)
                    {
                        for (int j = 0; j < columns; j++)
                            M[i, j] = values[0];
                    }
                }
                else
                {
                    // Index starts at -1 and is incremented before use, so the first cell reads
                    // values[0]. For 2 rows and 3 columns, cell [1,0] takes values[3].
                    int index = -1;
                    for (int i = 0; i < rows; i++)
                    {
                        for (int j = 0; j < columns; j++)
                        {
                            index++;
                            M[i, j] = values[index];
                        }
                    }
                }

                DA.SetData(0, M);
            }
        }
    }
}
