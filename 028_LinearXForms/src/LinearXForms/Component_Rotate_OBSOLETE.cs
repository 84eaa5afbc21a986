/*
 * Rotates a copy of the input geometry by an angle in radians about the normal of a plane, through
 * the plane's origin, using one RhinoCommon rotation matrix. Geometry, angle and plane must all be
 * supplied; the angle has no default, while the plane defaults to world XY. Invalid angles or
 * planes end the solve with no message. Only the rotated geometry is output, with no transform
 * output and no degree option. Hidden exposure keeps the component off the toolbar, while its Guid
 * keeps it loadable.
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
    /// Component that rotates a geometric object in a plane.
    /// </summary>
    public class Component_Rotate_OBSOLETE : GH_Component
    {
        #region constructor
        public Component_Rotate_OBSOLETE()
            : base("Rotate", "Rotate",
            "Rotate an object in a plane.",
            "Transform", "Euclidean")
        {
        }
        #endregion

        #region parameter registration
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "G", "Base geometry", GH_ParamAccess.item);
            // No default and no degree conversion; the number is used as radians.
            pManager.AddNumberParameter("Angle", "A", "Rotation angle in radians", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Plane", "P", "Rotation plane", GH_ParamAccess.item, Plane.WorldXY);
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
            Plane plane = Plane.Unset;
            // Geometry is required here, so an unconnected G input stops the solve.
            if (!DA.GetData(0, ref geometry)) { return; }
            if (!DA.GetData(1, ref rotation)) { return; }
            if (!DA.GetData(2, ref plane)) { return; }
            if (!RhinoMath.IsValidDouble(rotation)) { return; }
            if (!plane.IsValid) { return; }

            // create rotation
            Transform transform = Transform.Rotation(rotation, plane.ZAxis, plane.Origin);

            // apply transformations
            IGH_GeometricGoo geometry2 = geometry.DuplicateGeometry();
            // Rotates about plane.ZAxis through plane.Origin. With world XY and an angle of π/2,
            // (1,0,0) becomes (0,1,0).
            geometry2 = geometry2.Transform(transform);
            DA.SetData(0, geometry2);
        }

        #region properties
        public override GH_Exposure Exposure
        {
            // Hidden keeps the component off the toolbar while its Guid keeps it loadable.
            get { return GH_Exposure.hidden; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{B661519D-43FD-4e5a-B244-D54D9FAE2BDE}"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return XformComponents.Properties.Resources.Rotate_24x24; }
        }
        #endregion
    }
}
