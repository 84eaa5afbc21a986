/*
 * Grasshopper component that repeats each list item a number of times taken from a count pattern,
 * cycling the pattern when the list is longer than it. The output keeps item order, with each
 * item's copies grouped together.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using MathComponents.My.Resources;

namespace MathComponents.ArrayComponents
{
    public class Component_StackData : GH_Component
    {
        public Component_StackData()
            : base("Stack Data", "Stack", "Duplicate individual items in a list of data", "Sets", "Sequence") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Data", "D", "Data to stack", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Stack", "S", "Stacking pattern", GH_ParamAccess.list);

            var param1 = (Param_GenericObject)pManager[0];
            var param2 = (Param_Integer)pManager[1];

            param1.SetPersistentData("A", "B", "C", "D");
            // The defaults let an unconnected component show the pattern: A, B, C, D with counts
            // 1, 2, 3, 4 give A, B, B, C, C, C, D, D, D, D.
            param2.SetPersistentData(1, 2, 3, 4);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Data", "D", "Stacked data", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var values = new List<IGH_Goo>();
            if (!DA.GetDataList(0, values)) return;
            if (values.Count == 0) return;

            var stack = new List<int>();
            if (!DA.GetDataList(1, stack)) return;
            // An empty pattern gives no counts to cycle, so nothing is output.
            if (stack.Count == 0) return;

            var list = new List<IGH_Goo>();
            int stackIndex = -1;

            for (int i = 0; i <= values.Count - 1; i++)
            {
                stackIndex++;
                // Pattern positions wrap independently of the data: items {A, B, C} with counts
                // {2, 1} use 2, 1, 2, giving A, A, B, C, C.
                if (stackIndex >= stack.Count)
                {
                    stackIndex = 0;
                }
                // A count of zero or below runs no iterations, which drops that item from the
                // output.
                for (int j = 1; j <= stack[stackIndex]; j++)
                {
                    list.Add(values[i]);
                }
            }
            DA.SetDataList(0, list);
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.secondary | GH_Exposure.obscure;
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.Stack_24x24;
            }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{5FA4E736-0D82-4af0-97FB-30A79F4CBF41}"); }
        }
    }
}
