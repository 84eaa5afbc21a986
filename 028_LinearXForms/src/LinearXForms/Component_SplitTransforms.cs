/*
 * Breaks a compound transformation into its fragments and wraps each fragment in its own new
 * GH_Transform. The output list keeps the fragment order, so feeding it into
 * Component_CompoundTransforms rebuilds a transform with the same fragments. Each fragment is
 * duplicated, so the input transform's fragment objects do not appear in the output.
 */
using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Types.Transforms;

using Rhino.Geometry;

namespace LinearXForms
{
    public class Component_SplitTransforms : GH_Component
    {
        public Component_SplitTransforms()
          : base("Split", "Split",
              "Split a compound transformation into fragments.",
              "Transform", "Util")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTransformParameter("Transform", "T", "Compound transformation", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTransformParameter("Fragments", "F", "Fragments making up the compound transformation", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Transform T = null;
            // A missing input ends the solve with the fragment list unset.
            if (!DA.GetData(0, ref T)) return;

            List<GH_Transform> GH_transforms = new List<GH_Transform>();

            // One output item is made per fragment: fragments [T1, R1] give two items, [T1] and
            // then [R1]. An input with no fragments yields an empty list.
            foreach (ITransform t in T.CompoundTransforms)
            {
                var new_T = new GH_Transform();
                new_T.CompoundTransforms.Add(t.Duplicate());
                // Clears the new wrapper's caches after its single fragment has been added.
                new_T.ClearCaches();

                GH_transforms.Add(new_T);
            }

            DA.SetDataList(0, GH_transforms);
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.primary; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{915F8F93-F5D1-4a7b-AECB-C327BAB88FFB}"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return XformComponents.Properties.Resources.SplitTransformation_24x24; }
        }
    }
}
