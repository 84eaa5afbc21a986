/*
 * Reorients geometry from one plane to another by composing two ChangeBasis matrices, and outputs
 * only the transformed geometry. Unlike Component_Orient, geometry is required and the final plane
 * has no default, so if either is missing there is no output.
 */
using System;
using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

namespace LinearXForms
{

    public class Component_Orient_OBSOLETE : GH_Component
    {
        public Component_Orient_OBSOLETE()
          : base("Orient", "Orient",
            "Orient an object. Orientation is sometimes called a " +
            "'ChangeBasis tranformation'. It allows for remapping of " +
            "geometry from one axis-system to another.",
            "Transform", "Euclidean")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "G", "Base geometry", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Initial", "A", "Reference plane", GH_ParamAccess.item, Plane.WorldXY);
            pManager.AddPlaneParameter("Final", "B", "Target plane", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "G", "Reoriented geometry", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            IGH_GeometricGoo geometry = null;
            var src = Plane.Unset;
            var tgt = Plane.Unset;

            // --- Input
            if (!DA.GetData(0, ref geometry)) return;
            if (!DA.GetData(1, ref src)) return;
            if (!DA.GetData(2, ref tgt)) return;

            // --- Validation
            if (!src.IsValid) return;
            if (!tgt.IsValid) return;

            // Equal planes pass the geometry through uncopied.
            if (src == tgt)
            {
                DA.SetData(0, geometry);
                return;
            }


            // One change-of-basis step is built from src and one from tgt, each paired with
            // WorldXY.
            var xf1 = Transform.ChangeBasis(Plane.WorldXY, src);
            var xf2 = Transform.ChangeBasis(tgt, Plane.WorldXY);

            var xf = xf1 * xf2;

            // This assignment replaces the product above. With RhinoCommon's matrix product, xf2 *
            // xf1 applies xf1 first and then xf2.
            xf = xf2 * xf1;

            // --- Mesh
            geometry = geometry.DuplicateGeometry();
            geometry = geometry.Transform(xf);
            DA.SetData(0, geometry);
        }

        /// <summary>
        /// Hidden keeps the component off the toolbar, while its GUID still ties it to existing
        /// saved instances.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        public override Guid ComponentGuid => new Guid("{A35811BC-1034-4491-ACB8-608A8CFA27B1}");
        protected override System.Drawing.Bitmap Icon => XformComponents.Properties.Resources.Orient_24x24;
    }

}
