/*
 * Merges a list of transformations into one by collecting every fragment of every input, in input
 * order, into a fresh GH_Transform. Each fragment is duplicated, so the output shares no fragment
 * objects with the inputs. Component_SplitTransforms does the reverse, giving one fragment per
 * output item.
 */
using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Types.Transforms;

using Rhino.Geometry;

namespace LinearXForms
{
    public class Component_CompoundTransforms : GH_Component
    {
        public Component_CompoundTransforms()
          : base("Compound", "Comp",
              "Compound two transformations.",
              "Transform", "Util")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTransformParameter("Transforms", "T", "Transformations to compound", GH_ParamAccess.list);

        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTransformParameter("Compound", "X", "Compound transformation", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<GH_Transform> GH_transforms = new List<GH_Transform>();
            // The input is a list. If no list is available, the solve ends without output.
            if (!DA.GetDataList(0, GH_transforms)) return;

            GH_Transform T = new GH_Transform();
            // Order is kept: inputs [A, B], where B itself holds fragments B1 and B2, give the
            // sequence A, B1, B2. Nested compounds are therefore flattened rather than stored as a
            // single fragment.
            foreach (GH_Transform t in GH_transforms)
            {
                foreach(ITransform comp_t in t.CompoundTransforms)
                    T.CompoundTransforms.Add(comp_t.Duplicate());
            }

            // Called once, after the fragment list has been fully rebuilt and before T is output.
            T.ClearCaches();
            DA.SetData(0, T);
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.primary; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{CA80054A-CDE0-4f69-A132-10502B24866D}"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return XformComponents.Properties.Resources.CompoundTransformation_24x24; }
        }
    }
}
