/*
 * Grasshopper component that repeats a list pattern cyclically until the output holds exactly the
 * requested number of items, cutting the last cycle short where needed.
 */
using System;
using System.Drawing;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using MathComponents.My.Resources;

namespace MathComponents.ArrayComponents
{
    public class Component_RepeatData : GH_Component, IGH_InitCodeAware
    {
        public Component_RepeatData()
            : base("Repeat Data", "Repeat", "Repeat a pattern until it reaches a certain length.", "Sets", "Sequence") { }

        public void SetInitCode(string code)
        {
            // Init code goes to input 1, the target length.
            AssignInitCodeToInputParameter(1, code);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Data", "D", "Pattern to repeat", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Length", "L", "Length of final pattern", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Data", "D", "Repeated data", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Length has no default, so an unconnected input returns before the loop.
            int length = default;

            if (!DA.GetData(1, ref length)) return;

            if (length < 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Pattern length cannot be negative");
                return;
            }

            var values = new System.Collections.Generic.List<IGH_Goo>();
            if (!DA.GetDataList(0, values)) return;
            // An empty pattern is refused, since there would be nothing to cycle through.
            if (values.Count == 0) return;

            var list = new System.Collections.Generic.List<IGH_Goo>();
            int index = -1;

            // index restarts at 0 on reaching values.Count: pattern {A, B, C} with length 5 yields
            // A, B, C, A, B. Length 0 runs no iterations and an empty list is still written.
            for (int i = 1; i <= length; i++)
            {
                index++;
                if (index == values.Count)
                {
                    index = 0;
                }
                list.Add(values[index]);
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
                return Resources.Repeat_24x24;
            }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{C40DC145-9E36-4a69-AC1A-6D825C654993}"); }
        }
    }
}
