/*
 * Reorients geometry by carrying it from a source plane to a target plane with Grasshopper's
 * Orientation transform. The transform is output even without geometry. When the planes are equal,
 * an identity is output and the geometry is passed through untransformed.
 */
using System;
using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Types.Transforms;

namespace LinearXForms
{

    public class Component_Orient : GH_Component
    {
        public Component_Orient()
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
            // Both planes default to WorldXY, so leaving them unconnected leads into the
            // equal-planes branch.
            pManager.AddPlaneParameter("Source", "A", "Initial plane", GH_ParamAccess.item, Plane.WorldXY);
            pManager.AddPlaneParameter("Target", "B", "Final plane", GH_ParamAccess.item, Plane.WorldXY);

            pManager[0].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "G", "Reoriented geometry", GH_ParamAccess.item);
            pManager.AddTransformParameter("Transform", "X", "Transformation data", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            IGH_GeometricGoo geometry = null;
            var src = Plane.Unset;
            var tgt = Plane.Unset;

            // --- Input
            DA.GetData(0, ref geometry);
            if (!DA.GetData(1, ref src)) return;
            if (!DA.GetData(2, ref tgt)) return;

            // --- Validation
            if (!src.IsValid) return;
            if (!tgt.IsValid) return;

            // Equal planes need no transform, so the geometry, which may be null, goes out as is
            // without a copy.
            if (src == tgt)
            {
                DA.SetData(0, geometry);
                DA.SetData(1, Transform.Identity);
                return;
            }


            // The same ITransform is output here and, through ToMatrix, applied to the geometry
            // below, so both outputs agree.
            ITransform xf = new Orientation(src, tgt);
            DA.SetData(1, xf);

            // --- Mesh
            if (geometry == null)
                return;

            // The copy keeps the upstream geometry unchanged.
            geometry = geometry.DuplicateGeometry();
            geometry = geometry.Transform(xf.ToMatrix());

            DA.SetData(0, geometry);
        }

        public override GH_Exposure Exposure => GH_Exposure.primary;

        /// <summary>
        /// Changing this GUID detaches the component from saved definitions.
        /// </summary>
        public override Guid ComponentGuid => new Guid("{378D0690-9DA0-4dd1-AB16-1D15246E7C22}");
        protected override System.Drawing.Bitmap Icon => XformComponents.Properties.Resources.Orient_24x24;
    }

}
