/*
 * Shears geometry so that a grip point is moved toward a target point relative to a base plane.
 * The direction from the plane origin to the grip is rotated onto the direction to the target.
 * That same rotation tilts the plane's Z axis, which is then scaled by the distance ratio and used
 * as the image of Z in a shear that keeps X and Y. The transform is output even without geometry,
 * and equal grip and target give an identity.
 */
using System;
using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Types.Transforms;


namespace LinearXForms
{

    public class Component_ShearVector : GH_Component
    {
        public Component_ShearVector()
          : base("Shear", "Shear",
            "Shear an object based on a shearing vector.",
            "Transform", "Affine")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "G", "Base geometry", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Base", "P", "Base plane", GH_ParamAccess.item, Plane.WorldXY);
            // Grip and target default to the same point, so leaving them unconnected leads into
            // the identity branch.
            pManager.AddPointParameter("Grip", "G", "Reference point", GH_ParamAccess.item, new Point3d(0, 0, 1));
            pManager.AddPointParameter("Target", "T", "Target point", GH_ParamAccess.item, new Point3d(0, 0, 1));

            pManager[0].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "G", "Sheared geometry", GH_ParamAccess.item);
            pManager.AddTransformParameter("Transform", "X", "Transformatio data", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            IGH_GeometricGoo geometry = null;
            var pln = Plane.Unset;
            var pt0 = Point3d.Unset;
            var pt1 = Point3d.Unset;

            // --- Input
            DA.GetData(0, ref geometry);
            if (!DA.GetData(1, ref pln)) return;
            if (!DA.GetData(2, ref pt0)) return;
            if (!DA.GetData(3, ref pt1)) return;

            // --- Validation
            if (!pln.IsValid) return;
            if (!pt0.IsValid) return;
            if (!pt1.IsValid) return;

            // The comparison is exact, so points that are only nearly equal still build a shear.
            if (pt0 == pt1)
            {
                DA.SetData(0, geometry);
                DA.SetData(1, Transform.Identity);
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
            // f is the target's distance from the plane origin divided by the grip's distance.
            var f = u.Length / l;

            // Worked example on WorldXY: grip (0,0,1) and target (1,0,1) give v = (0,0,1), u =
            // (1,0,1) and f ≈ 1.414. Rotating Z by 45° toward X and scaling gives vec = (1,0,1),
            // so the grip lands exactly on the target.
            var rot = Transform.Rotation(v, u, pln.Origin);
            var vec = pln.ZAxis;
            vec.Transform(rot);
            // After unitizing, the multiplication makes vec's length exactly f.
            vec.Unitize();
            vec *= f;

            var _xf = Transform.Shear(pln, pln.XAxis, pln.YAxis, vec);
            // Generic wraps the matrix as output data, and the raw matrix _xf is applied to the
            // geometry below.
            ITransform xf = new Generic(_xf);

            DA.SetData(1, xf);

            // --- Mesh
            if (geometry == null)
                return;

            // The copy keeps the upstream instance unchanged.
            geometry = geometry.DuplicateGeometry();
            geometry = geometry.Transform(_xf);
            DA.SetData(0, geometry);
        }

        public override GH_Exposure Exposure => GH_Exposure.primary;
        /// <summary>
        /// Changing this GUID detaches saved instances.
        /// </summary>
        public override Guid ComponentGuid => new Guid("{5A27203A-E05F-4eea-B80F-A5F29A00FDF2}");
        protected override System.Drawing.Bitmap Icon => XformComponents.Properties.Resources.ShearVector_24x24;
    }

}
