using System;
using System.Linq;
using Grasshopper.Kernel;

namespace MathComponents.StringComponents
{
    /// <summary>
    /// Represents a string trimmer component.
    /// Trimming, the process of removing whitespace characters from the start and end of a string, is always useful.
    /// </summary>
    public class Component_TextTrim : GH_Component
    {
        public Component_TextTrim()
          : base("Text Trim", "Trim",
              "Remove whitespace characters from the start and end of some text.",
              "Sets", "Text")
        {
        }

        /// <summary>
        /// Represents the visibility level of this component.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.secondary | GH_Exposure.obscure; }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return MathComponents.My.Resources.Resources.StringTrim_24x24; }
        }

        /// <summary>
        /// This component is guaranteed to be unique amongst other components.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("{E4CB7168-5E32-4c54-B425-5A31C6FD685A}"); }
        }

        /// <summary>
        /// Provides the list of parameters that this component needs in order to solve.
        /// </summary>
        /// <param name="pManager">A parameter manager. Use this to register the input parameters.</param>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Start and End default to true, so an unconnected component trims both sides.
            pManager.AddTextParameter("Text", "T", "Text to split.", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Start", "S", "Trim whitespace at start.", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("End", "E", "Trim whitespace at end.", GH_ParamAccess.item, true);
        }

        /// <summary>
        /// Provides the list of parameters that this component delivers as output.
        /// </summary>
        /// <param name="pManager">A parameter manager. Use this to register the output parameters.</param>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Result", "R", "Trimmed text.", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string text = null;
            bool trimStart = false;
            bool trimEnd = false;

            if (!DA.GetData(0, ref text)) return;
            // A missing flag stops the solution rather than falling back to false.
            if (!DA.GetData(1, ref trimStart)) return;
            if (!DA.GetData(2, ref trimEnd)) return;

            // TrimStart and TrimEnd with no arguments remove every whitespace character as defined
            // by char.IsWhiteSpace, including tabs and line breaks, not just spaces.
            if (trimStart)
                text = text.TrimStart();

            if (trimEnd)
                text = text.TrimEnd();

            DA.SetData(0, text);
        }
    }
}
