/*
 * Applies the grip-to-target shear of Component_ShearVector, but geometry is required and only the
 * sheared geometry is output. The shear matrix is built after the geometry has been copied.
 */
using System;
using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

namespace LinearXForms
{

    public class Component_ShearVector_OBSOLETE : GH_Component
    {
        public Component_ShearVector_OBSOLETE()
          : base("Shear", "Shear",
            "Shear an object based on a shearing vector.",
            "Transform", "Affine")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "G", "Base geometry", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Base", "P", "Base plane", GH_ParamAccess.item, Plane.WorldXY);
            pManager.AddPointParameter("Grip", "G", "Reference point", GH_ParamAccess.item, new Point3d(0, 0, 1));
            pManager.AddPointParameter("Target", "T", "Target point", GH_ParamAccess.item, new Point3d(0, 0, 1));
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "G", "Sheared geometry", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            IGH_GeometricGoo geometry = null;
            var pln = Plane.Unset;
            var pt0 = Point3d.Unset;
            var pt1 = Point3d.Unset;

            // --- Input
            if (!DA.GetData(0, ref geometry)) return;
            if (!DA.GetData(1, ref pln)) return;
            if (!DA.GetData(2, ref pt0)) return;
            if (!DA.GetData(3, ref pt1)) return;

            // --- Validation
            if (!pln.IsValid) return;
            if (!pt0.IsValid) return;
            if (!pt1.IsValid) return;

            // Equal grip and target pass the geometry through unchanged and uncopied.
            if (pt0 == pt1)
            {
                DA.SetData(0, geometry);
                return;
            }

            // --- Core
            var v = pt0 - pln.Origin;
            var u = pt1 - pln.Origin;

            // --- Validation 2
            if (v.IsZero)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Shear vector is zero-length. Transform is infinite.");
                return;
            }

            var l = v.Length;
            // Example: a grip 2 units and a target 3 units from the origin give f = 1.5.
            var f = u.Length / l;

            // This rotation about the origin turns v's direction onto u's. Applied to Z, it gives
            // the tilted axis, which is then set to length f.
            var rot = Transform.Rotation(v, u, pln.Origin);
            var vec = pln.ZAxis;
            vec.Transform(rot);
            vec.Unitize();
            vec *= f;

            // --- Mesh
            geometry = geometry.DuplicateGeometry();
            // The shear fixes points on the base plane and sends the plane's Z axis to vec.
            var shr = Transform.Shear(pln, pln.XAxis, pln.YAxis, vec);
            geometry = geometry.Transform(shr);
            DA.SetData(0, geometry);
        }

        /// <summary>
        /// Hidden keeps the component off the toolbar, while its GUID still matches existing saved
        /// instances.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        public override Guid ComponentGuid => new Guid("{3AE3A462-38FB-4d49-9F86-7558DFED7C3E}");
        protected override System.Drawing.Bitmap Icon => XformComponents.Properties.Resources.ShearVector_24x24;
    }

}
