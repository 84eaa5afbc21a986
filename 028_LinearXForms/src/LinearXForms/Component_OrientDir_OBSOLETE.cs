/*
 * Orients geometry from a reference point and direction to a target point and direction by
 * applying three RhinoCommon transforms, one after another, to a copy of the input. Unlike the
 * compound GH_Transform component, the geometry is required and no transform is output. Each step
 * is applied and checked on its own, so a failed step ends the solve with no output. Invalid
 * points or vectors stop the solve silently, while zero-length directions raise a warning. Hidden
 * exposure keeps the component off the toolbar, while its Guid still lets documents that refer to
 * it load.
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
using Grasshopper.Kernel.Parameters;
using Rhino;
using Rhino.Geometry;

namespace LinearXForms
{
    /// <summary>
    /// Component that orients a geometric object with a single direction change.
    /// </summary>
    public class Component_OrientDir_OBSOLETE : GH_Component
    {
        #region constructor
        public Component_OrientDir_OBSOLETE()
            : base("Orient Direction", "Orient",
            "Orient an object using directional constraints only.",
            "Transform", "Affine")
        {
        }
        #endregion

        #region parameter registration
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "G", "Base geometry", GH_ParamAccess.item);
            pManager.AddPointParameter("Point A", "pA", "Reference point", GH_ParamAccess.item, Point3d.Origin);
            pManager.AddVectorParameter("Direction A", "dA", "Reference direction", GH_ParamAccess.item, Vector3d.ZAxis);
            pManager.AddPointParameter("Point B", "pB", "Target point", GH_ParamAccess.item, Point3d.Origin);
            pManager.AddVectorParameter("Direction B", "dB", "Target direction", GH_ParamAccess.item, Vector3d.ZAxis);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "G", "Reoriented geometry", GH_ParamAccess.item);
        }
        #endregion

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // get and prepare input
            IGH_GeometricGoo geometry = default(IGH_GeometricGoo);
            Point3d refPnt = Point3d.Unset;
            Vector3d refDir = Vector3d.Unset;
            Point3d tarPnt = Point3d.Unset;
            Vector3d tarDir = Vector3d.Unset;
            // Geometry has no default and is not optional, so an unconnected G input ends the
            // solve here.
            if (!DA.GetData(0, ref geometry)) { return; }
            if (!DA.GetData(1, ref refPnt)) { return; }
            if (!DA.GetData(2, ref refDir)) { return; }
            if (!DA.GetData(3, ref tarPnt)) { return; }
            if (!DA.GetData(4, ref tarDir)) { return; }
            if (!refPnt.IsValid) { return; }
            if (!refDir.IsValid) { return; }
            if (!tarPnt.IsValid) { return; }
            if (!tarDir.IsValid) { return; }

            // A zero reference direction would divide by zero in the scale factor, and a zero
            // target direction would leave no direction to rotate towards.
            if (refDir.IsZero || tarDir.IsZero)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Direction vector is zero-length. No orientation possible.");
                return;
            }

            // duplicate geometry
            IGH_GeometricGoo geometry2 = geometry.DuplicateGeometry();

            // apply transformations
            Transform scale = Transform.Scale(refPnt, tarDir.Length / refDir.Length);
            geometry2 = geometry2.Transform(scale);
            // A null result ends the solve before the next step, so no later Transform is called
            // on null and nothing is output.
            if (geometry2 == null) { return; }

            // Turns refDir onto tarDir about refPnt, which the scale left unmoved.
            Transform rotate = Transform.Rotation(refDir, tarDir, refPnt);
            geometry2 = geometry2.Transform(rotate);
            if (geometry2 == null) { return; }

            // Applied last, so refPnt, fixed through the scale and the rotation, ends up on
            // tarPnt.
            Transform translate = Transform.Translation(tarPnt - refPnt);
            geometry2 = geometry2.Transform(translate);
            if (geometry2 == null) { return; }

            // set output
            DA.SetData(0, geometry2);
        }

        #region properties
        /// <summary>
        /// Hidden keeps the component off the toolbar; it can still be created through the Guid
        /// below.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{4041BE93-6746-4cdb-AA95-929BFF544FB0}"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return XformComponents.Properties.Resources.OrientDir_24x24; }
        }
        #endregion
    }
}
