/*
 * Rotates geometry about a center point so that one direction turns into another, and outputs the
 * rotation as a transform. The geometry is optional, and the transform is output before the
 * geometry is checked. The pair of directions falls into one of four cases. Both zero gives the
 * identity; exactly one zero raises a warning and produces no output; two non-zero vectors give a
 * RhinoCommon rotation about the center. Only the angle between the two vectors matters, so their
 * lengths have no effect.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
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
    /// Component that rotates an object from one direction to another.
    /// </summary>
    public class Component_RotateVector : GH_Component
    {
        #region constructor
        public Component_RotateVector()
            : base("Rotate Direction", "Rotate",
            "Rotate an object from one direction to another.",
            "Transform", "Euclidean")
        {
        }
        #endregion

        #region parameter registration
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "G", "Base geometry", GH_ParamAccess.item);
            pManager.AddPointParameter("Center", "C", "Rotation center point", GH_ParamAccess.item, Point3d.Origin);
            pManager.AddVectorParameter("From", "F", "Initial direction", GH_ParamAccess.item, Vector3d.XAxis);
            pManager.AddVectorParameter("To", "T", "Final direction", GH_ParamAccess.item, Vector3d.YAxis);

            pManager[0].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "G", "Rotated geometry", GH_ParamAccess.item);
            pManager.AddTransformParameter("Transform", "X", "Transformation data", GH_ParamAccess.item);
        }
        #endregion

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // get and prepare input
            IGH_GeometricGoo geometry = null;
            DA.GetData(0, ref geometry);
            // GetData overwrites these starting values. Center's validity is checked below, while
            // the vectors are judged only by the zero test.
            Point3d center = Point3d.Origin;
            Vector3d from = Vector3d.Zero;
            Vector3d to = Vector3d.Zero;
            if (!DA.GetData(1, ref center)) { return; }
            if (!DA.GetData(2, ref from)) { return; }
            if (!DA.GetData(3, ref to)) { return; }
            if (!center.IsValid) { return; }

            Transform transform = Transform.Unset;
            // A zero vector gives no direction, so each zero case is settled here before any
            // rotation is built.
            if (from.IsZero)
            {
                if (to.IsZero)
                {
                    // No rotation is defined between two zero vectors, so the identity is used.
                    // The geometry passes through unchanged and no warning appears.
                    transform = Transform.Identity;
                }
                else
                {
                    // tolerance zero-length vector
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "From vector cannot be zero-length");
                    return;
                }
            }
            else
            {
                if (to.IsZero)
                {
                    // tolerance zero-length vector
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "To vector cannot be zero-length");
                    return;
                }
                else
                {
                    // simple rotation
                    transform = Transform.Rotation(from, to, center);
                }
            }
            // Set before the geometry check. With the default inputs, X to Y about the origin is a
            // quarter turn about world Z, taking (1,0,0) to (0,1,0).
            DA.SetData(1, transform);

            // apply transformations
            if (geometry == null) { return; }
            IGH_GeometricGoo geometry2 = geometry.DuplicateGeometry();
            // The RhinoCommon Transform is passed directly; unlike the Grasshopper Rotation cases,
            // no ToMatrix step is needed.
            geometry2 = geometry2.Transform(transform);
            DA.SetData(0, geometry2);
        }

        #region properties
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.primary | GH_Exposure.obscure; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{5EDAEA74-32CB-4586-BD72-66694EB73160}"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return XformComponents.Properties.Resources.RotateVector_24x24; }
        }
        #endregion
    }
}
