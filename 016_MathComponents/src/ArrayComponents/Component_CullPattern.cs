/*
 * Culls a list with a repeating Boolean mask. SolveInstance walks the data list once and keeps an
 * item when the mask entry at the matching position is true. It restarts the mask from its first
 * entry each time the mask runs out. The mask input starts with persistent data false, false,
 * true, true, so with that default the component keeps the third and fourth of every four items.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace MathComponents.ArrayComponents
{
    public class Component_CullPattern : GH_Component
    {
        public Component_CullPattern()
          : base("Cull Pattern", "Cull", "Cull (remove) elements in a list using a repeating bit mask.", "Sets", "Sequence")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("List", "L", "List to cull", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Cull Pattern", "P", "Culling pattern", GH_ParamAccess.list);
            ((Param_Boolean)this.Params.Input[1]).SetPersistentData((object)false, (object)false, (object)true, (object)true);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("List", "L", "Culled list", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<IGH_Goo> list = new List<IGH_Goo>();
            List<bool> pattern = new List<bool>();
            // An empty list or an empty mask ends the solve with no output. This also keeps the
            // mask lookup below from indexing into an empty list.
            if (!DA.GetDataList<IGH_Goo>(0, list) || !DA.GetDataList<bool>(1, pattern) || (list.Count == 0 || pattern.Count == 0))
                return;
            // patternIndex runs alongside index but is reset on its own, so the two drift apart
            // once the mask is shorter than the list.
            int patternIndex = 0;
            List<IGH_Goo> culled = new List<IGH_Goo>();
            int last = checked(list.Count - 1);
            int index = 0;
            while (index <= last)
            {
                // With the mask True, True, False, False over A..N, patternIndex reads 0, 1, 2, 3,
                // 0, 1, ... and the kept items are A, B, E, F, I, J, M, N.
                if (pattern[patternIndex])
                    culled.Add(list[index]);
                ++patternIndex;
                // Wrapping to 0 makes a mask shorter than the list repeat. A mask longer than the
                // list just has its tail unused.
                if (patternIndex >= pattern.Count)
                    patternIndex = 0;
                checked { ++index; }
            }
            DA.SetDataList(0, (IEnumerable<IGH_Goo>)culled);
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.primary;
            }
        }

        protected override Bitmap Icon
        {
            get
            {
                return My.Resources.Resources.CullPattern_24x24;
            }
        }

        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("{008E9A6F-478A-4813-8C8A-546273BC3A6B}");
            }
        }

        protected override string HelpDescription
        {
            get
            {
                return this.Description + " The bit mask is defined as a list of Boolean values. The bit mask is repeated until all elements in the data list have been evaluated. <BR><BR>\r\nAn example of a Cull Pattern operation. Input: <BR><BR>\r\nList = {<i>A, B, C, D, E, F, G, H, I, J, K, L, M, N</i>} <BR>\r\nPattern = {<i>True, True, False, False</i>}<BR><BR>\r\nOutput:<BR><BR>\r\nList = {<i>A, B, E, F, I, J, M, N</i>}";
            }
        }
    }
}
