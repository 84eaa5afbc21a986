/*
 * Shears geometry relative to a base plane. The plane's Z axis is tilted by two angles, and a
 * shear keeps the plane's X and Y axes while mapping Z onto the tilted vector. The matrix is
 * wrapped in a Generic ITransform for output, and the raw matrix is applied to a copy of the
 * geometry when geometry is given.
 */
using System;
using Rhino;
using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Types.Transforms;


namespace LinearXForms
{
     public class Component_ShearAngle : GH_Component
    {
        public Component_ShearAngle()
          : base("Shear Angle", "Shear",
            "Shear an object based on tilt angles.",
            "Transform", "Affine")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "G", "Base geometry", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Base", "P", "Base plane", GH_ParamAccess.item, Plane.WorldXY);
            // The angles have no default, so both must be connected for any output.
            pManager.AddNumberParameter("Angle X", "Ax", "Rotation around {x} axis in radians", GH_ParamAccess.item);
            pManager.AddNumberParameter("Angle Y", "Ay", "Rotation around {y} axis in radians", GH_ParamAccess.item);

            pManager[0].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "G", "Sheared geometry", GH_ParamAccess.item);
            pManager.AddTransformParameter("Transform", "X", "Transformation data", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            IGH_GeometricGoo geometry = null;
            var pln = Plane.Unset;
            var ax = double.NaN;
            var ay = double.NaN;

            // --- Input
            DA.GetData(0, ref geometry);
            if (!DA.GetData(1, ref pln)) return;
            if (!DA.GetData(2, ref ax)) return;
            if (!DA.GetData(3, ref ay)) return;

            // --- Validation
            if (!pln.IsValid) return;
            // IsValidDouble rejects NaN and RhinoMath's unset value, so the initial NaN never
            // reaches the rotation.
            if (!RhinoMath.IsValidDouble(ax)) return;
            if (!RhinoMath.IsValidDouble(ay)) return;

            // b starts as the plane's Z axis, and the rotations below keep its length.
            var b = pln.ZAxis;
            // The X rotation comes first, then the Y rotation. Rotations do not commute, so
            // swapping them changes b when both angles are nonzero. Example: ax = 0, ay = π/4
            // gives b ≈ (0.707, 0, 0.707) in plane coordinates.
            b.Rotate(ax, pln.XAxis);
            b.Rotate(ay, pln.YAxis);

            // Points on the base plane stay fixed, while points off it slide toward b.
            var _xf = Transform.Shear(pln, pln.XAxis, pln.YAxis, b);
            // Generic wraps the Rhino matrix so it can be output as Grasshopper transform data.
            ITransform xf = new Generic(_xf);

            DA.SetData(1, xf);

            // --- Mesh
            if (geometry == null)
                return;

            // The transform acts on a copy so the upstream instance is unchanged.
            geometry = geometry.DuplicateGeometry();
            geometry = geometry.Transform(_xf);

            DA.SetData(0, geometry);
        }

        public override GH_Exposure Exposure => GH_Exposure.primary;
        /// <summary>
        /// Changing this GUID detaches saved instances.
        /// </summary>
        public override Guid ComponentGuid => new Guid("{F19EE36C-F21F-4e25-BE4C-4CA4B30EDA0D}");
        protected override System.Drawing.Bitmap Icon => XformComponents.Properties.Resources.ShearAngle_24x24;
    }

}
