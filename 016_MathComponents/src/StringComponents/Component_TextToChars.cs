/*
 * Breaks a text into one-character strings and their numeric character codes. The two outputs are
 * parallel lists with the same length and order.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;

namespace MathComponents.StringComponents
{
    public class Component_TextToChars : GH_Component, IGH_InitCodeAware
    {
        public Component_TextToChars()
          : base("Characters", "Chars",
              "Break text into individual characters",
              "Sets", "Text")
        {
        }

        public void SetInitCode(string code)
        {
            // Init code is assigned to input 0, the component's only input.
            AssignInitCodeToInputParameter(0, code);
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.primary | GH_Exposure.obscure; }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return MathComponents.My.Resources.Resources.StringToChars_24x24; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{86503240-D884-43f9-9323-EFE30488A6E1}"); }
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Text", "T", "Text to split.", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Result", "C", "Resulting characters", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Unicode", "U", "Unicode value of character", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string text = null;

            if (!DA.GetData(0, ref text)) return;

            List<string> chars = new List<string>();
            List<int> codes = new List<int>();

            // Enumerating a string yields UTF-16 chars, so a surrogate pair appears as two
            // entries, each with the code of its own half.
            foreach (var c in text)
            {
                chars.Add(c.ToString());
                // The char converts implicitly to its integer code unit, so 'A' is added as 65.
                codes.Add(c);
            }

            DA.SetDataList(0, chars);
            DA.SetDataList(1, codes);
        }
    }
}
