/*
 * Applies the same tilt-angle shear as Component_ShearAngle, but geometry is required and only the
 * sheared geometry is output. No transform data is produced, and the shear matrix is built after
 * the geometry has been copied.
 */
using System;
using Rhino;
using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;


namespace LinearXForms
{
    public class Component_ShearAngle_OBSOLETE : GH_Component
    {
        public Component_ShearAngle_OBSOLETE()
          : base("Shear Angle", "Shear",
            "Shear an object based on tilt angles.",
            "Transform", "Affine")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "G", "Base geometry", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Base", "P", "Base plane", GH_ParamAccess.item, Plane.WorldXY);
            pManager.AddNumberParameter("Angle X", "Ax", "Rotation around {x} axis in radians", GH_ParamAccess.item);
            pManager.AddNumberParameter("Angle Y", "Ay", "Rotation around {y} axis in radians", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "G", "Sheared geometry", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            IGH_GeometricGoo geometry = null;
            var pln = Plane.Unset;
            var ax = double.NaN;
            var ay = double.NaN;

            // --- Input
            if (!DA.GetData(0, ref geometry)) return;
            if (!DA.GetData(1, ref pln)) return;
            if (!DA.GetData(2, ref ax)) return;
            if (!DA.GetData(3, ref ay)) return;

            // --- Validation
            if (!pln.IsValid) return;
            // IsValidDouble rejects NaN and unset values, so unconnected-looking defaults never
            // reach the rotation.
            if (!RhinoMath.IsValidDouble(ax)) return;
            if (!RhinoMath.IsValidDouble(ay)) return;

            // The Z axis is tilted first about the plane's X axis, then about its Y axis. The
            // order changes the result when both angles are nonzero.
            var b = pln.ZAxis;
            b.Rotate(ax, pln.XAxis);
            b.Rotate(ay, pln.YAxis);

            // --- Mesh
            geometry = geometry.DuplicateGeometry();
            // The shear keeps the plane's X and Y axes and sends its Z axis to b, so points on the
            // base plane stay fixed.
            var xf = Transform.Shear(pln, pln.XAxis, pln.YAxis, b);
            geometry = geometry.Transform(xf);

            DA.SetData(0, geometry);
        }

        /// <summary>
        /// Hidden keeps the component off the toolbar, while its GUID still matches existing saved
        /// instances.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        public override Guid ComponentGuid => new Guid("{77BFB6A1-0305-4645-B309-CD6DBF1205D7}");
        protected override System.Drawing.Bitmap Icon => XformComponents.Properties.Resources.ShearAngle_24x24;
    }
}
