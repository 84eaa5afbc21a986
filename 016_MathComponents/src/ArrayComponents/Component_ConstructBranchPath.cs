/*
 * Builds a Grasshopper branch path from a list of integers. The Indices list is read in one call,
 * and each GH_Integer is unwrapped into a plain int. The resulting array becomes a GH_Path, which
 * is wrapped as a GH_StructurePath and emitted. Deconstruct Path performs the reverse mapping.
 */
using System;
using System.Collections.Generic;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using MathComponents.My.Resources;

namespace MathComponents.ArrayComponents
{
    public class Component_ConstructBranchPath : GH_Component
    {
        public Component_ConstructBranchPath()
          : base("Construct Path", "Path", "Construct a data tree branch path.", "Sets", "Tree")
        { }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddIntegerParameter("Indices", "I", "Branch path indices", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPathParameter("Branch", "B", "Branch path", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Output is set only when GetDataList succeeds and the list is non-empty, so an empty
            // list leaves the output unset instead of producing an empty path.
            List<GH_Integer> indices = new List<GH_Integer>();
            if (DA.GetDataList(0, indices))
            {
                if (indices.Count > 0)
                {
                    List<int> idx = new List<int>();
                    // List order becomes path order: indices 0, 2, 5 give the path {0;2;5}.
                    foreach (GH_Integer i in indices) {
                        idx.Add(i.Value);
                    }
                    GH_Path path = new GH_Path(idx.ToArray());
                    DA.SetData(0, new GH_StructurePath(path));
                }
            }
        }

        public override GH_Exposure Exposure
        {
            get {
                return GH_Exposure.septenary | GH_Exposure.obscure;
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.PathCompose_24x24;
            }
        }

        public override Guid ComponentGuid
        {
            get
            {
                // This GUID identifies the component type in saved documents, so changing it stops
                // existing files from finding this component.
                return new Guid("{946CB61E-18D2-45e3-8840-67B0EFA26528}");
            }
        }
    }
}
