/*
 * Splits one text item into a list of fragments. Every character of the Separators text acts as a
 * separate separator, rather than the whole text acting as one separator.
 */
using System;
using Grasshopper.Kernel;

namespace MathComponents.StringComponents
{
    public class Component_TextSplit : GH_Component, IGH_InitCodeAware
    {
        public Component_TextSplit()
          : base("Text Split", "Split",
              "Split some text into fragments using separators",
              "Sets", "Text")
        {
        }

        public void SetInitCode(string code)
        {
            // Init code is assigned to input 1, the separator characters.
            AssignInitCodeToInputParameter(1, code);
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.primary; }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return MathComponents.My.Resources.Resources.StringSplit_24x24; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{04887D01-504C-480e-B2A2-01EA19CC5922}"); }
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Text", "T", "Text to split.", GH_ParamAccess.item);
            pManager.AddTextParameter("Separators", "C", "Separator characters.", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Result", "R", "Resulting text fragments", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string text = null;
            string separator = null;

            if (!DA.GetData(0, ref text)) return;
            if (!DA.GetData(1, ref separator)) return;

            // With separators ",;" the text "a,b;c" gives "a", "b" and "c". Adjacent separators
            // keep an empty entry between them, so "a,,b" gives "a", "" and "b".
            string[] split = text.Split(separator.ToCharArray());
            DA.SetDataList(0, split);
        }
    }
}
