/*
 * Rotates geometry about an axis line and outputs the rotation as a transform; the geometry is
 * optional. The axis is reduced to its start point and unit direction, so the length of the line
 * has no effect on the result. As in the plane rotation, BeforeSolveInstance copies the angle
 * parameter's degree setting into a field. SolveInstance then converts the angle to radians when
 * that setting is on. The transform is output before the geometry is checked, so it is available
 * even when there is nothing to rotate.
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
    public class Component_RotateAxis : GH_Component
    {
        #region constructor
        public Component_RotateAxis()
            : base("Rotate Axis", "RotAx",
            "Rotate an object around an axis.",
            "Transform", "Euclidean")
        {
        }
        #endregion

        #region parameter registration
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "G", "Base geometry", GH_ParamAccess.item);
            pManager.AddAngleParameter("Angle", "A", "Rotation angle in radians", GH_ParamAccess.item, Math.PI / 2.0);
            // The default axis runs 10 units along world X from the origin. Only its start point
            // and direction affect the rotation.
            pManager.AddLineParameter("Axis", "X", "Rotation axis", GH_ParamAccess.item, new Line(Point3d.Origin, Point3d.Origin + 10 * Vector3d.XAxis));

            pManager[0].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "G", "Rotated geometry", GH_ParamAccess.item);
            pManager.AddTransformParameter("Transform", "X", "Transformation data", GH_ParamAccess.item);
        }
        #endregion

        // parameters
        bool m_degrees;

        /// <summary>
        /// Captures the degree option once before the solves, so every iteration converts angles
        /// the same way.
        /// </summary>
        protected override void BeforeSolveInstance()
        {
            // get angle parameter type
            var angle_param = Params.Input[1] as Param_Number;
            m_degrees = angle_param.UseDegrees;
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // get and prepare input
            IGH_GeometricGoo geometry = null;
            // The return value is not checked: missing geometry leaves null, which is handled
            // after the transform output is set.
            DA.GetData(0, ref geometry);
            double rotation = double.NaN;
            Line axis = Line.Unset;
            if (!DA.GetData(1, ref rotation)) { return; }
            if (!DA.GetData(2, ref axis)) { return; }
            if (!RhinoMath.IsValidDouble(rotation)) { return; }
            if (!axis.IsValid) { return; }

            // convert units
            if (m_degrees) { rotation = RhinoMath.ToRadians(rotation); }

            // create transform and output it
            var transform = new Rotation(axis.From, axis.UnitTangent, rotation);
            // The rotation pivots at axis.From about axis.UnitTangent. For example, the default
            // axis with 90 in degree mode turns about 1.5708 radians around world X.
            DA.SetData(1, transform);

            // apply transformations
            if (geometry == null) { return; }
            IGH_GeometricGoo geometry2 = geometry.DuplicateGeometry();
            // ToMatrix supplies the RhinoCommon matrix that the goo's Transform method expects.
            geometry2 = geometry2.Transform(transform.ToMatrix());
            DA.SetData(0, geometry2);
        }

        #region properties
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.primary; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{3AC8E589-37F5-477d-AA61-6699702C5728}"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return XformComponents.Properties.Resources.RotateAxis_24x24; }
        }
        #endregion
    }
}
