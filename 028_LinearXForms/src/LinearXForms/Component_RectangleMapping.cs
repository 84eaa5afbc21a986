/*
 * Maps geometry from one rectangle to another. It scales about the source centre along the source
 * X and Y axes by the ratio of side lengths, leaving the direction normal to the plane unscaled,
 * then orients the source frame onto the target frame. Both steps go into one compound
 * GH_Transform, which is output even without geometry. The same matrix is applied to a copy of the
 * geometry.
 */
using System;
using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Types.Transforms;

namespace LinearXForms
{
    public class Component_RectangleMapping : GH_Component
    {
        public Component_RectangleMapping()
          : base("Rectangle Mapping", "RecMap",
            "Transform geometry from one rectangle into another.",
            "Transform", "Affine")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "G", "Base geometry", GH_ParamAccess.item);
            pManager.AddRectangleParameter("Source", "S", "Rectangle to map from", GH_ParamAccess.item);
            pManager.AddRectangleParameter("Target", "T", "Rectangle to map into", GH_ParamAccess.item);

            // Geometry is optional, so only the transform can be produced.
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
            var srcrec = Rectangle3d.Unset;
            var tgtrec = Rectangle3d.Unset;

            // --- Input
            DA.GetData(0, ref geometry);
            // Unless both rectangles arrive, nothing is output.
            if (!DA.GetData(1, ref srcrec)) return;
            if (!DA.GetData(2, ref tgtrec)) return;

            // --- Validation
            if (!srcrec.IsValid) return;
            if (!tgtrec.IsValid) return;
            // Zero area means a source side of zero length, which is a divisor in the ratios
            // below. A degenerate target only gives a zero factor.
            if (srcrec.Area == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Source rectangle cannot be degenerate");
                return;
            }

            // --- Core
            var src = srcrec.Plane;
            var tgt = tgtrec.Plane;
            // With origins at the centres, the scale acts about the source centre and the
            // orientation carries centre onto centre.
            src.Origin = srcrec.Center;
            tgt.Origin = tgtrec.Center;

            // Example: a 2×4 source and a 6×2 target give sx = 3, sy = 0.5.
            var sx = tgtrec.X.Length / srcrec.X.Length;
            var sy = tgtrec.Y.Length / srcrec.Y.Length;
            // A factor of 1 leaves the extent normal to the source plane unchanged, so thickness
            // off the rectangle's plane is kept.
            var sz = 1.0;

            ITransform scale = new Scale(src, sx, sy, sz);
            ITransform orient = new Orientation(src, tgt);

            var transform = new GH_Transform();
            // Scale is listed before orientation because it is defined in the source frame.
            transform.CompoundTransforms.Add(scale);
            transform.CompoundTransforms.Add(orient);
            // Clears cached data so that Value reflects the two compound parts.
            transform.ClearCaches();

            DA.SetData(1, transform);

            // --- Mesh
            if (geometry == null)
                return;

            // The copy keeps the upstream geometry unchanged.
            geometry = geometry.DuplicateGeometry();
            geometry = geometry.Transform(transform.Value);

            DA.SetData(0, geometry);
        }

        public override GH_Exposure Exposure => GH_Exposure.secondary | GH_Exposure.obscure;
        /// <summary>
        /// Changing this GUID detaches existing instances in saved definitions.
        /// </summary>
        public override Guid ComponentGuid => new Guid("{17D40004-489E-42D9-AD10-857F7B436801}");
        protected override System.Drawing.Bitmap Icon => XformComponents.Properties.Resources.RectangleMapping_24x24;
    }
}
