/*
 * Splits a branch path back into its integer indices. It reads one GH_StructurePath and, if the
 * path is valid, sends its Indices array out as a list with one integer per level. It is the
 * inverse of Construct Path, so {0;2;5} gives 0, 2, 5.
 */
using System;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using MathComponents.My.Resources;

namespace MathComponents.ArrayComponents
{
    public class Component_DeconstructBranchPath : GH_Component
    {
        public Component_DeconstructBranchPath()
          : base("Deconstruct Path", "DPath", "Deconstruct a data tree path into individual integers.", "Sets", "Tree")
        { }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddPathParameter("Branch", "B", "Branch path", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddIntegerParameter("Indices", "I", "Branch path indices", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_StructurePath path = null;
            // Nothing is output when no path arrives or when the goo reports itself invalid, so
            // the output stays unset for this iteration.
            if (DA.GetData(0, ref path))
            {
                if (path.IsValid)
                {
                    // Indices is an int array, and SetDataList takes it as the list of values in
                    // path order.
                    DA.SetDataList(0, path.Value.Indices);
                }
            }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.septenary | GH_Exposure.obscure;
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.PathDecompose_24x24;
            }
        }

        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("{DF6D9197-9A6E-41a2-9C9D-D2221ACCB49E}");
            }
        }
    }
}
