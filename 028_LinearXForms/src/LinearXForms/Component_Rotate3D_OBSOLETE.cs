/*
 * Rotates a copy of the input geometry by an angle in radians about an axis vector through a
 * center point, using a single RhinoCommon rotation matrix. Every input must be present. The angle
 * and center have no defaults, so the solve stops until they are connected, while the axis
 * defaults to world Z. Angles rejected by RhinoMath.IsValidDouble and invalid points or vectors
 * end the solve without a message. Only the rotated geometry is output. Hidden exposure keeps the
 * component off the toolbar, while its Guid keeps it loadable.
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
    /// Component that rotates an object around a center point and an axis.
    /// </summary>
    public class Component_Rotate3D_OBSOLETE : GH_Component
    {
        #region constructor
        public Component_Rotate3D_OBSOLETE()
            : base("Rotate 3D", "Rot3D",
            "Rotate an object around a center point and an axis vector.",
            "Transform", "Euclidean")
        {
        }
        #endregion

        #region parameter registration
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "G", "Base geometry", GH_ParamAccess.item);
            // A plain number parameter with no degree option, so the value goes into the rotation
            // as radians without conversion.
            pManager.AddNumberParameter("Angle", "A", "Rotation angle in radians", GH_ParamAccess.item);
            // No default, so without a connected center GetData fails below and nothing is output.
            pManager.AddPointParameter("Center", "C", "Center of rotation", GH_ParamAccess.item);
            pManager.AddVectorParameter("Axis", "X", "Axis of rotation", GH_ParamAccess.item, Vector3d.ZAxis);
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
            Point3d center = Point3d.Unset;
            Vector3d axis = Vector3d.Unset;
            if (!DA.GetData(0, ref geometry)) { return; }
            if (!DA.GetData(1, ref rotation)) { return; }
            if (!DA.GetData(2, ref center)) { return; }
            if (!DA.GetData(3, ref axis)) { return; }
            if (!RhinoMath.IsValidDouble(rotation)) { return; }
            if (!center.IsValid) { return; }
            if (!axis.IsValid) { return; }

            // create rotation
            Transform transform = Transform.Rotation(rotation, axis, center);

            // apply transformations
            IGH_GeometricGoo geometry2 = geometry.DuplicateGeometry();
            // Rotates about the axis through center. For example, π/2 about world Z at the origin
            // takes (1,0,0) to (0,1,0).
            geometry2 = geometry2.Transform(transform);
            DA.SetData(0, geometry2);
        }

        #region properties
        public override GH_Exposure Exposure
        {
            // Hidden keeps the component off the toolbar while its Guid below keeps it loadable.
            get { return GH_Exposure.hidden; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{955D887B-C83B-4c61-BF35-DF5D4C4ABD9B}"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return XformComponents.Properties.Resources.Rotate3D_24x24; }
        }
        #endregion
    }
}
