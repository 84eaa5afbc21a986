using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using System;
using System.Linq;
using Rhino;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Rhino.Collections;
using System.Drawing;
using VectorComponents.My;

namespace VectorComponents.DivisionComponents
{
    /// <summary>
    /// Component that retrieves the frame of a curve at a specific parameter.
    /// </summary>
    public class Component_CurveFrame : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the Component_CurveFrame class.
        /// </summary>
        public Component_CurveFrame() : base("Curve Frame", "Frame", "Get the curvature frame of a curve at a specified parameter.", "Curve", "Analysis")
        {
        }


        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Parameter is read in curve domain units, not normalized.
            pManager.AddCurveParameter("Curve", "C", "Curve to evaluate", GH_ParamAccess.item);
            pManager.AddNumberParameter("Parameter", "t", "Parameter on curve domain to evaluate", GH_ParamAccess.item);
        }


        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPlaneParameter("Frame", "F", "Curve frame at {t}", GH_ParamAccess.item);
        }


        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="iData">The iData object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess iData)
        {
            Curve crv = null;
            double t = double.NaN;

            if (!(iData.GetData(0, ref crv) && iData.GetData(1, ref t) && RhinoMath.IsValidDouble(t)))
                return;

            // Where a curvature frame exists it is returned unchanged.
            if (crv.FrameAt(t, out var plane))
            {
                iData.SetData(0, plane);
                return;
            }

            var tangent = crv.TangentAt(t);
            var axis = new Vector3d(0, 0, 1);
            // IsParallelTo reports parallel or antiparallel as non-zero, so tangents along either
            // Z direction switch the reference to world X and the cross product is never zero.
            if (tangent.IsParallelTo(axis) != 0)
                axis = new Vector3d(1, 0, 0);
            axis = Vector3d.CrossProduct(tangent, axis);
            axis.Unitize();
            // The fallback plane has its X axis on the tangent and its Y axis perpendicular to
            // both the tangent and the reference.
            plane = new Plane(crv.PointAt(t), tangent, axis);

            iData.SetData(0, plane);
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.tertiary | GH_Exposure.obscure;
            }
        }
        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return My.Resources.Resources.CurveFrame_24x24;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("{6B2A5853-07AA-4329-BA84-0A5D46B51DBD}");
            }
        }
    }
}
