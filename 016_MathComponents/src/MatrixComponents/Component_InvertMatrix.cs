using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace MathComponents.MatrixComponents
{
    /// <summary>
    /// Defines a <see cref="GH_Component"/> that can invert a <see cref="Matrix"/> instance.
    /// </summary>
    public class Component_InvertMatrix : GH_Component
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="Component_InvertMatrix"/> class.
        /// </summary>
        public Component_InvertMatrix()
          : base("Invert Matrix", "MInvert", "Invert a matrix", "Maths", "Matrix")
        {
        }
        #endregion
        /// <summary>
        /// Gets the <see cref="Bitmap"/> icon for the <see cref="Component_InvertMatrix"/> component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon { get { return MathComponents.My.Resources.Resources.InvertMatrix_24x24; } }
        /// <summary>
        /// Gets the exposure of the <see cref="Component_InvertMatrix"/> component.
        /// </summary>
        public override GH_Exposure Exposure { get { return GH_Exposure.secondary | GH_Exposure.obscure; } }
        /// <summary>
        /// Gets the unique ID for the <see cref="Component_InvertMatrix"/> component.
        /// </summary>
        public override Guid ComponentGuid { get { return new Guid("{F986E79A-1215-4822-A1E7-3311DBDEB851}"); } }
        /// <summary>
        /// Registers the input param for the <see cref="Component_InvertMatrix"/> component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddMatrixParameter("Matrix", "M", "Matrix to invert", GH_ParamAccess.item);
            // The default of zero is passed straight to Invert as its zero tolerance.
            pManager.AddNumberParameter("Tolerance", "t", "Zero-tolerance for inversion", GH_ParamAccess.item, 0.0);
        }
        /// <summary>
        /// Registers the output parameters for the <see cref="Component_InvertMatrix"/> component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddMatrixParameter("Matrix", "M", "Inverted matrix", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Success", "S", "Boolean indicating inversion success", GH_ParamAccess.item);
        }
        /// <summary>
        /// Defines the solution to be computed whenever the solver recomputes a new solution for
        /// <see cref="Component_InvertMatrix"/> component.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Matrix M = null;
            if (DA.GetData(0, ref M))
            {
                double t = 0.0;
                // The result is ignored; t keeps 0.0 when nothing is supplied.
                DA.GetData(1, ref t);

                // Invert works in place, so the input is cloned first. Otherwise the matrix held
                // upstream would be changed as well.
                M = GH_Matrix.CloneMatrix(M);
                bool rc = M.Invert(t);

                // Both outputs are written whether or not inversion succeeded, so consumers must
                // check Success before using the matrix.
                DA.SetData(0, M);
                DA.SetData(1, rc);
            }
        }
    }
}
