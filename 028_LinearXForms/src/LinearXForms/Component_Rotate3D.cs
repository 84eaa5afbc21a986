/*
 * Rotates geometry about an axis through a center point and outputs both the rotated copy and the
 * rotation used. BeforeSolveInstance reads the angle input's degree setting into m_degrees once
 * per solution. SolveInstance relies on that flag to convert the angle to radians. Geometry is
 * optional, so the transform output can be produced on its own.
 */
using System;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Types.Transforms;

using Rhino;
using Rhino.Geometry;

namespace LinearXForms
{
    public class Component_Rotate3D : GH_Component
    {
        public Component_Rotate3D()
          : base("Rotate 3D", "Rot3D",
              "Rotate an object around a center point and an axis vector.",
              "Transform", "Euclidean")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "G", "Base geometry", GH_ParamAccess.item);
            pManager.AddAngleParameter("Angle", "A", "Rotation angle in radians", GH_ParamAccess.item, RhinoMath.HalfPI);
            pManager.AddPointParameter("Center", "C", "Center of rotation", GH_ParamAccess.item, Point3d.Origin);
            pManager.AddVectorParameter("Axis", "X", "Axis of rotation", GH_ParamAccess.item, Vector3d.ZAxis);

            // Only the geometry is optional, because angle, center and axis all have defaults.
            pManager[0].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "G", "Rotated geometry", GH_ParamAccess.item);
            pManager.AddTransformParameter("Transform", "X", "Transformation data", GH_ParamAccess.item);
        }

        /// <summary>
        /// True when the angle input is set to degrees. It is refreshed in BeforeSolveInstance
        /// before any SolveInstance call of a solution.
        /// </summary>
        bool m_degrees;
        protected override void BeforeSolveInstance()
        {
            // Index 1 is the angle parameter registered above. Its number parameter carries the
            // UseDegrees flag read here.
            m_degrees = ((Params.Input[1] as Grasshopper.Kernel.Parameters.Param_Number).UseDegrees);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            IGH_GeometricGoo geom = null;
            // The return value is ignored because geometry is optional; geom stays null when it is
            // absent.
            DA.GetData(0, ref geom);

            double angle = double.NaN;
            Point3d center = Point3d.Unset;
            Vector3d axis = Vector3d.Unset;

            if (!DA.GetData(1, ref angle)) return;
            if (!DA.GetData(2, ref center)) return;
            if (!DA.GetData(3, ref axis)) return;

            // Invalid values end the solve silently, with no runtime message and no output.
            if (!RhinoMath.IsValidDouble(angle)) return;
            if (!center.IsValid) return;
            if (!axis.IsValid) return;

            // Example: an input of 90 with degrees on becomes about 1.5708 radians before the
            // rotation is built.
            if(m_degrees)
                angle = RhinoMath.ToRadians(angle);

            var rotation = new Rotation(center, axis, angle);
            // The transform is output before the geometry check, so it is available even when no
            // geometry is connected.
            DA.SetData(1, rotation);

            // With no geometry, the geometry output is left unset.
            if (geom == null) return;

            IGH_GeometricGoo geo = geom.DuplicateGeometry();
            geo = geo.Transform(rotation.ToMatrix()) as IGH_GeometricGoo;

            DA.SetData(0, geo);
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.primary; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{3DFB9A77-6E05-4016-9F20-94F78607D672}"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return XformComponents.Properties.Resources.Rotate3D_24x24; }
        }
    }
}
