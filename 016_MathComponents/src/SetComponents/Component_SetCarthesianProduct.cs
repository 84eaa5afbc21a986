/*
 * Pairs the items of two equal-length lists by index and writes each pair as its own branch of a
 * data tree. Both inputs are read as lists and their counts compared. For each index i, a two-item
 * branch holding A[i] then B[i] is appended under the output's target path extended by i. Only
 * matching indices are combined, not every A item with every B item.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Grasshopper;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;


namespace MathComponents.SetComponents
{
    public class Component_SetCarthesianProduct : GH_Component
    {
        public Component_SetCarthesianProduct()
            : base("Carthesian Product", "CProd", "Create the Carthesian product for two sets of identical cardinality.", "Sets", "Sets")
        {
        }

        public override GH_Exposure Exposure => GH_Exposure.secondary;

        public override Guid ComponentGuid => new Guid("{DEFFAF1E-270A-4c15-A693-9216B68AFD4A}");

        protected override System.Drawing.Bitmap Icon => MathComponents.My.Resources.Resources.CarthesianProduct_24x24;

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Set A", "A", "First set for carthesian product.", GH_ParamAccess.list);
            pManager.AddGenericParameter("Set B", "B", "Second set for carthesian product.", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Product", "P", "Carthesian product of A and B.", GH_ParamAccess.tree);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var A_set = new List<IGH_Goo>();
            var B_set = new List<IGH_Goo>();

            if (DA.GetDataList(0, A_set) && DA.GetDataList(1, B_set))
            {
                // Unequal counts stop the solve with an error message and leave the output unset.
                // For example, three items in A and two in B produce no tree.
                if (A_set.Count != B_set.Count)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "A and B must have the same cardinality");
                    return;
                }

                var output = new GH_Structure<IGH_Goo>();
                // Branch paths are built from the output's target path, so each solve iteration's
                // pairs sit beneath it.
                var set_path = DA.ParameterTargetPath(0);
                var loopTo = A_set.Count - 1;
                for (int i = 0; i <= loopTo; i++)
                {
                    // For A = {a, b}, B = {x, y} and target path {0}, this gives branch {0;0} =
                    // (a, x) and branch {0;1} = (b, y).
                    var path = set_path.AppendElement(i);
                    var tuple = new List<IGH_Goo>(2);
                    tuple.Add(A_set[i]);
                    tuple.Add(B_set[i]);
                    output.AppendRange(tuple, path);
                }

                // The whole structure is written at once because the output was registered with
                // tree access.
                DA.SetDataTree(0, output);
            }
        }
    }
}
