/*
 * Maps geometry from one box into another. It first scales about the source box centre along each
 * source axis by the ratio of the two boxes' edge lengths, then reorients from the source box
 * frame to the target box frame. Both steps go into one compound GH_Transform, which is output
 * even when no geometry is given. The same matrix is then applied to a copy of the geometry.
 */
using System;
using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Types.Transforms;

namespace LinearXForms
{
    public class Component_BoxMapping : GH_Component
    {
        public Component_BoxMapping()
          : base("Box Mapping", "BoxMap",
            "Transform geometry from one box into another.",
            "Transform", "Affine")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "G", "Base geometry", GH_ParamAccess.item);
            pManager.AddBoxParameter("Source", "S", "Box to map from", GH_ParamAccess.item);
            pManager.AddBoxParameter("Target", "T", "Box to map into", GH_ParamAccess.item);

            // Geometry is optional, so the component can output only the transform.
            pManager[0].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "G", "Mapped geometry", GH_ParamAccess.item);
            pManager.AddTransformParameter("Transform", "X", "Transformation data", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            IGH_GeometricGoo geometry = null;
            var srcbox = Box.Unset;
            var tgtbox = Box.Unset;

            // --- Input
            DA.GetData(0, ref geometry);
            // Unless both boxes arrive, nothing is output.
            if (!DA.GetData(1, ref srcbox)) return;
            if (!DA.GetData(2, ref tgtbox)) return;

            // --- Validation
            if (!srcbox.IsValid) return;
            if (!tgtbox.IsValid) return;
            // A zero volume means at least one source edge length is zero, and those lengths are
            // divisors in the ratios below. A flat target is allowed and simply gives a zero
            // factor.
            if (srcbox.Volume == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Source box cannot be degenerate");
                return;
            }

            // --- Core
            var src = srcbox.Plane;
            var tgt = tgtbox.Plane;
            // Moving both origins to the box centres makes the scale act about the source centre
            // and lets the orientation carry centre onto centre.
            src.Origin = srcbox.Center;
            tgt.Origin = tgtbox.Center;

            // Example: a 2×4×6 source and a 4×4×3 target give sx = 2, sy = 1, sz = 0.5.
            var sx = tgtbox.X.Length / srcbox.X.Length;
            var sy = tgtbox.Y.Length / srcbox.Y.Length;
            var sz = tgtbox.Z.Length / srcbox.Z.Length;

            ITransform scale = new Scale(src, sx, sy, sz);
            ITransform orient = new Orientation(src, tgt);

            var transform = new GH_Transform();
            // The scale is added before the orientation because it is defined in the source frame,
            // and after reorienting the geometry no longer sits in that frame.
            transform.CompoundTransforms.Add(scale);
            transform.CompoundTransforms.Add(orient);
            // Clears cached data so that Value is rebuilt from the two compound parts.
            transform.ClearCaches();

            DA.SetData(1, transform);

            // --- Mesh
            if (geometry == null)
                return;

            // The transform acts on a copy, so the upstream instance stays unchanged.
            geometry = geometry.DuplicateGeometry();
            geometry = geometry.Transform(transform.Value);

            DA.SetData(0, geometry);
        }

        public override GH_Exposure Exposure => GH_Exposure.secondary | GH_Exposure.obscure;
        /// <summary>
        /// The GUID identifies the component in saved definitions, so changing it detaches existing
        /// instances.
        /// </summary>
        public override Guid ComponentGuid => new Guid("{8465BCCE-9E0A-4CF4-BBDA-1A7CE5681E10}");
        protected override System.Drawing.Bitmap Icon => XformComponents.Properties.Resources.BoxMapping_24x24;
    }
}
