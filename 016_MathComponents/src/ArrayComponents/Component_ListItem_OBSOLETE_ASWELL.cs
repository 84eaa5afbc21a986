/*
 * Implements a hidden Grasshopper list-item component with a defaulted index (0) and an optional
 * Wrap flag. Each input is read first, and a failed read ends the solve. When Wrap is true, the
 * index is passed through GH_MathUtil.WrapInteger against the list length before the same low and
 * high range checks run. Items are handled as IGH_Goo, so the element goes out as the same goo
 * object that came in. SetInitCode sends init text to the Index input.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Parameters;

namespace MathComponents.ArrayComponents
{
    public class Component_ListItem_OBSOLETE_ASWELL : GH_Component, IGH_InitCodeAware
    {
        public Component_ListItem_OBSOLETE_ASWELL()
          : base("List Item", "Item",
              "Retrieve a specific item from a list.",
              "Sets", "List")
        {
        }

        /// <summary>
        /// Init code typed for this component is routed to input 1, the Index, not to the list.
        /// </summary>
        public void SetInitCode(string code)
        {
            AssignInitCodeToInputParameter(1, code);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("List", "L", "Base list", GH_ParamAccess.list);
            // Index defaults to 0 and Wrap to false, so with only a list connected the first
            // element is returned.
            pManager.AddIntegerParameter("Index", "i", "Item index", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("Wrap", "W", "Wrap index to list bounds", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Element", "E", "Item at {i'}", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Integer i = null;
            GH_Boolean W = null;
            if (!DA.GetData(1, ref i)) return;
            if (!DA.GetData(2, ref W)) return;

            List<IGH_Goo> l = new List<IGH_Goo>();
            // The list is read after the index and wrap inputs, so any failed input ends the solve
            // before an element is picked.
            if (!DA.GetDataList(0, l)) return;

            // An empty list ends the solve with no output and no message, and this happens before
            // wrapping, so WrapInteger is never given a zero count.
            if (l.Count == 0) { return; }

            // Wrapping replaces the index object before the range checks, and those checks below
            // still guard whatever WrapInteger returns.
            if (W.Value) i = new GH_Integer(GH_MathUtil.WrapInteger(i.Value, l.Count));

            if (i.Value < 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Supplied index too low, no possible solution");
                return;
            }

            // Without Wrap, a list of 3 items with index 3 lands here, as does any negative index
            // at the check above.
            if (i.Value >= l.Count)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Supplied index too high, no possible solution");
                return;
            }


            DA.SetData(0, l[i.Value]);

        }

        public override GH_Exposure Exposure => GH_Exposure.hidden;
        protected override Bitmap Icon => MathComponents.My.Resources.Resources.ListIndex_24x24;

        public override Guid ComponentGuid
        {
            get { return new Guid("{285DDD8A-5398-4a3e-B3C2-361025711A51}"); }
        }

        protected override string HelpDescription
        {
            get
            {
                return Description + " Elements in a list are identified by their index. The first element is stored at index zero, the second element is stored at index one and so on and so forth. This component allows you to extract a single item from a list by index. <BR><BR> If Wrap equals true, then the index is always remapped (tiled) to be within the valid range of indices.";
            }
        }
    }
}
