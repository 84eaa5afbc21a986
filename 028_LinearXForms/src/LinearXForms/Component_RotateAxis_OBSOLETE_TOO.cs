/*
 * Rotates a copy of the input geometry by an angle in radians about an axis line, pivoting at the
 * line's start and turning about its unit direction. Geometry, angle and axis are all required and
 * none has a default, so the solve stops until each is connected. Invalid angles or lines end the
 * solve without a message. There is no transform output and no degree option. Hidden exposure
 * keeps the component off the toolbar, while its Guid keeps it loadable.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Timers;
using System.Windows.Forms;
using System.Xml.Serialization;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Types.Transforms;
using Grasshopper.Kernel.Parameters;
using Rhino;
using Rhino.Geometry;

namespace LinearXForms
{
    /// <summary>
    /// Component that rotates an object around an axis line.
    /// </summary>
    public class Component_RotateAxis_OBSOLETE_TOO : GH_Component
    {
        #region constructor
        public Component_RotateAxis_OBSOLETE_TOO()
            : base("Rotate Axis", "RotAx",
            "Rotate an object around an axis.",
            "Transform", "Euclidean")
        {
        }
        #endregion

        #region ui registration
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "G", "Base geometry", GH_ParamAccess.item);
            // A plain number, read as radians with no conversion.
            pManager.AddNumberParameter("Angle", "A", "Rotation angle in radians", GH_ParamAccess.item);
            // No default axis, so an unconnected X input stops the solve at GetData.
            pManager.AddLineParameter("Axis", "X", "Rotation axis", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "G", "Rotated geometry", GH_ParamAccess.item);
        }
        #endregion

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // get and prepare input
            IGH_GeometricGoo geometry = default(IGH_GeometricGoo);
            double rotation = double.NaN;
            Line axis = Line.Unset;
            if (!DA.GetData(0, ref geometry)) { return; }
            if (!DA.GetData(1, ref rotation)) { return; }
            if (!DA.GetData(2, ref axis)) { return; }
            if (!RhinoMath.IsValidDouble(rotation)) { return; }
            if (!axis.IsValid) { return; }

            // create rotation
            Transform transform = Transform.Rotation(rotation, axis.UnitTangent, axis.From);

            // apply transformations
            IGH_GeometricGoo geometry2 = geometry.DuplicateGeometry();
            // The matrix comes from Transform.Rotation about axis.UnitTangent through axis.From,
            // so the length of the line does not change the result.
            geometry2 = geometry2.Transform(transform);
            DA.SetData(0, geometry2);
        }

        #region properties
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }

        public override Guid ComponentGuid
        {
            // Grasshopper finds the component by this Guid in saved documents, so it must not
            // change.
            get { return new Guid("{55959599-0B44-4333-8427-A73564EA7FFB}"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return XformComponents.Properties.Resources.RotateAxis_24x24; }
        }
        #endregion
    }
}
