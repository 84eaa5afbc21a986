/*
 * Extracts part of a text from a zero-based start index and an optional character count. When the
 * count input is unconnected, count stays -1, which means copy to the end. A count that runs past
 * the end is clipped instead of failing. A negative start is an error, and a start at or past the
 * end gives an empty string with a warning.
 */
using System;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;

namespace MathComponents.StringComponents
{
    public class Component_Fragment : GH_Component
    {
        public Component_Fragment()
          : base("Text Fragment", "Fragment",
              "Extract a fragment (subset) of some text",
              "Sets", "Text")
        {
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.secondary | GH_Exposure.obscure; }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return MathComponents.My.Resources.Resources.SubString_24x24; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{07E0811F-034A-4504-BCA0-2D03B2C46217}"); }
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Text", "T", "Text to operate on.", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Start", "i", "Zero based index of first character to copy.", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Count", "N", "Optional number of characters to copy. If blank, the entire remainder will be copied.", GH_ParamAccess.item);
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Fragment", "F", "The resulting text fragment", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string text = null;
            // These are -1 sentinels. Count keeps -1 when input 2 supplies no data, which selects
            // the remainder of the text.
            int start = -1;
            int count = -1;

            if (!DA.GetData(0, ref text)) return;
            if (!DA.GetData(1, ref start)) return;
            // The result is ignored because the count input is optional.
            DA.GetData(2, ref count);

            if (text == null) return;
            if (start < 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Start index must be equal to or larger than zero");
                return;
            }
            // A start at or past the end yields an empty string instead of letting Substring
            // throw. For example, "abc" with start 3 gives "".
            if (start >= text.Length)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Start index beyond end of text");
                DA.SetData(0, string.Empty);
                return;
            }
            // Any negative count, not only the default, copies the rest of the text.
            if (count < 0) { DA.SetData(0, text.Substring(start)); return; }

            // The count is clipped to the characters left. "hello" with start 3 and count 10 gives
            // Min(10, 2) = 2, so the result is "lo".
            count = Math.Min(count, (text.Length - start));
            DA.SetData(0, text.Substring(start, count));
        }
    }
}
