/*
 * Rotates geometry about the normal of a plane, through the plane's origin, and outputs the
 * rotation as a transform; the geometry is optional. The angle input can be switched to degrees.
 * BeforeSolveInstance copies that setting into a field, and each SolveInstance call converts the
 * angle to radians when it is set. The transform is output before the geometry is checked, so a
 * transform is produced even with no geometry connected.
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
    public class Component_Rotate : GH_Component
    {
        #region constructor
        public Component_Rotate()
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
            // The default of π/2 is a quarter turn. With the parameter's degree option on, the
            // number entered is read as degrees and converted in SolveInstance.
            pManager.AddAngleParameter("Angle", "A", "Rotation angle in radians", GH_ParamAccess.item, Math.PI / 2.0);
            pManager.AddPlaneParameter("Plane", "P", "Rotation plane", GH_ParamAccess.item, Plane.WorldXY);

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
        /// Runs before the SolveInstance calls of a solution, so the angle parameter's degree flag
        /// is captured once and used by every iteration.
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
            // The return value is not checked, since the geometry is optional and simply stays
            // null when absent.
            DA.GetData(0, ref geometry);
            double rotation = double.NaN;
            Plane plane = Plane.Unset;
            if (!DA.GetData(1, ref rotation)) { return; }
            if (!DA.GetData(2, ref plane)) { return; }
            if (!RhinoMath.IsValidDouble(rotation)) { return; }
            if (!plane.IsValid) { return; }

            // convert units
            if (m_degrees) { rotation = RhinoMath.ToRadians(rotation); }

            // create transform and output it
            var transform = new Rotation(plane.Origin, plane.ZAxis, rotation);
            // Output before the geometry check, so the transform is available on its own. The
            // rotation turns about plane.ZAxis through plane.Origin by an angle now in radians: 90
            // in degree mode becomes about 1.5708.
            DA.SetData(1, transform);

            if (geometry == null) { return; }
            IGH_GeometricGoo geometry2 = geometry.DuplicateGeometry();
            // ToMatrix turns the Grasshopper rotation into the RhinoCommon matrix that the goo's
            // Transform method takes.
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
            get { return new Guid("{B7798B74-037E-4f0c-8AC7-DC1043D093E0}"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return XformComponents.Properties.Resources.Rotate_24x24; }
        }
        #endregion
    }
}
