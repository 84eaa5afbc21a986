/*
 * Removes every Nth item from a list. SolveInstance reads the frequency from the second input and
 * rejects values below 2 with an error. Otherwise it copies each item whose 1-based position is
 * not a multiple of N into a new list, which goes to the single output. SetInitCode sends typed
 * init code to that frequency input, and the help text repeats the worked example.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace MathComponents.ArrayComponents
{
    public class Component_CullNthItem : GH_Component, IGH_InitCodeAware
    {
        public Component_CullNthItem()
          : base("Cull Nth", "CullN", "Cull (remove) every Nth element in a list.", "Sets", "Sequence")
        {
        }

        public void SetInitCode(string code)
        {
            // Index 1 is the frequency input, so init code sets N rather than the list.
            this.AssignInitCodeToInputParameter(1, code);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("List", "L", "List to cull", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Cull frequency", "N", "Cull frequency", GH_ParamAccess.item, 2);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("List", "L", "Culled list", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            int frequency = 0;
            // If no frequency arrives, the solve ends before any message or output is produced.
            if (!DA.GetData<int>(1, ref frequency))
                return;
            // An N of 1 would cull every item, and 0 would divide by zero in the modulo below.
            // Both, along with negatives, are stopped here before the list is even read, so no
            // output is set in that case.
            if (frequency < 2)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Frequency must be at least 2");
            }
            else
            {
                List<IGH_Goo> list = new List<IGH_Goo>();
                // A missing or empty list ends the solve with no output.
                if (!DA.GetDataList<IGH_Goo>(0, list) || list.Count == 0)
                    return;
                List<IGH_Goo> culled = new List<IGH_Goo>();
                int last = checked(list.Count - 1);
                int index = 0;
                while (index <= last)
                {
                    // The test uses the 1-based position. With N = 3 on A..N, positions 3, 6, 9
                    // and 12 (C, F, I, L) are dropped, leaving A, B, D, E, G, H, J, K, M, N.
                    if (checked(index + 1) % frequency != 0)
                        culled.Add(list[index]);
                    checked { ++index; }
                }
                DA.SetDataList(0, (IEnumerable<IGH_Goo>)culled);
            }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.primary | GH_Exposure.hidden;
            }
        }

        protected override Bitmap Icon
        {
            get
            {
                return My.Resources.Resources.CullNth_24x24;
            }
        }

        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("{932B9817-FCC6-4ac3-B5FD-C0E8EEADC53F}");
            }
        }

        protected override string HelpDescription
        {
            get
            {
                return this.Description + " Culling starts at {frequency - 1}. If you need to offset the cull frequency you should consider using a [Cull Pattern] component. <BR><BR>\r\nAn example of a Cull N operation. Input: <BR><BR>\r\nList = {<i>A, B, C, D, E, F, G, H, I, J, K, L, M, N</i>} <BR>\r\nFrequency = 3<BR><BR>\r\nOutput:<BR><BR>\r\nList = {<i>A, B, D, E, G, H, J, K, M, N</i>}";
            }
        }
    }
}
