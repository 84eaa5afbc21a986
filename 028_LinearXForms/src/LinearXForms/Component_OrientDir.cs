/*
 * Builds a scale, rotate and move transform that carries a reference point and direction onto a
 * target point and direction. It outputs that transform and applies it to a copy of the geometry,
 * which is optional. SolveInstance reads the five inputs and stops without a message when a point
 * or vector is missing or invalid. It warns when either direction has zero length. The three steps
 * are collected in one GH_Transform, so the transform output carries them as a compound, and their
 * combined matrix moves the geometry. The transform is output before the geometry is checked, so
 * it is produced even when no geometry is connected.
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
    /// Component that orients a geometric object with a single direction change.
    /// </summary>
    public class Component_OrientDir : GH_Component
    {
        #region constructor
        public Component_OrientDir() : base("Orient Direction", "Orient",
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

            // Only the geometry is optional; the points and directions have defaults. With nothing
            // connected, the result is the identity: same point, Z to Z, scale 1.
            pManager[0].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "G", "Reoriented geometry", GH_ParamAccess.item);
            pManager.AddTransformParameter("Transform", "X", "Transformation data", GH_ParamAccess.item);
        }
        #endregion

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // get and prepare input
            IGH_GeometricGoo geometry = null;
            // The return value is not checked, so missing geometry stays null and the transform is
            // still built; the null is handled after the transform output is set.
            DA.GetData(0, ref geometry);
            Point3d refPnt = Point3d.Unset;
            Vector3d refDir = Vector3d.Unset;
            Point3d tarPnt = Point3d.Unset;
            Vector3d tarDir = Vector3d.Unset;
            if (!DA.GetData(1, ref refPnt)) { return; }
            if (!DA.GetData(2, ref refDir)) { return; }
            if (!DA.GetData(3, ref tarPnt)) { return; }
            if (!DA.GetData(4, ref tarDir)) { return; }
            if (!refPnt.IsValid) { return; }
            if (!refDir.IsValid) { return; }
            if (!tarPnt.IsValid) { return; }
            if (!tarDir.IsValid) { return; }

            // A zero reference direction would divide by zero in the scale factor, and a zero
            // target direction would scale everything to nothing; neither gives a direction to
            // turn.
            if (refDir.IsZero || tarDir.IsZero)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Direction vector is zero-length. No orientation possible.");
                return;
            }

            // create transformations
            GH_Transform transform = new GH_Transform();
            // Scaling about refPnt leaves that point fixed, so the rotation that follows still
            // pivots on it. The factor is the ratio of lengths: dA of length 2 and dB of length 6
            // scale by 3.
            transform.CompoundTransforms.Add(new Scale(refPnt, tarDir.Length / refDir.Length));
            transform.CompoundTransforms.Add(new Rotation(refPnt, refDir, tarDir));
            // Translation comes last, so the reference point, still fixed after the scale and the
            // rotation, lands exactly on tarPnt.
            transform.CompoundTransforms.Add(new Translation(tarPnt - refPnt));
            // Drops any matrix cached by the GH_Transform, so that Value, used below, is composed
            // from the three entries just added.
            transform.ClearCaches();
            DA.SetData(1, transform);

            // apply transformations to geometry
            if (geometry == null) { return; }
            // Transform is called on a duplicate rather than on the input goo, which can also feed
            // other components.
            IGH_GeometricGoo geometry2 = geometry.DuplicateGeometry();
            geometry2 = geometry2.Transform(transform.Value);
            DA.SetData(0, geometry2);
        }

        #region properties
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.secondary; }
        }

        /// <summary>
        /// Grasshopper identifies the component by this Guid when documents are saved and loaded,
        /// so it must stay the same.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("{1602B2CC-007C-4b79-8926-0067C6184E44}"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return XformComponents.Properties.Resources.OrientDir_24x24; }
        }
        #endregion
    }
}
