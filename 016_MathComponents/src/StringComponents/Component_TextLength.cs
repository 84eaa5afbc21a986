/*
 * Outputs the character count of each text item, with a null text counted as zero.
 */
using System;
using Grasshopper.Kernel;

namespace MathComponents.StringComponents
{
    public class Component_TextLength : GH_Component
    {
        public Component_TextLength()
          : base("Text Length", "Len",
              "Get the length (character count) of some text",
              "Sets", "Text")
        {
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.primary | GH_Exposure.obscure; }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return MathComponents.My.Resources.Resources.StringLength_24x24; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{DCA05F6F-E3D9-42e3-B3BB-EB20363FB335}"); }
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Text", "T", "Text to measure.", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddIntegerParameter("Length", "L", "Number of characters", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string text = null;
            if (!DA.GetData(0, ref text)) return;

            // A null text outputs 0 rather than nothing, so each input item still has a matching
            // length.
            if (text == null)
            {
                DA.SetData(0, 0);
                return;
            }

            // Length counts UTF-16 code units, so a character outside the Basic Multilingual
            // Plane, such as many emoji, counts as 2.
            DA.SetData(0, text.Length);
        }
    }
}
