using System;
using Grasshopper.Kernel;

namespace MathComponents.StringComponents
{
    /// <summary>
    /// Represents an upper case and lower case converter component.
    /// </summary>
    public class Component_Casing_OBSOLETE : GH_Component
    {
        public Component_Casing_OBSOLETE()
          : base("Text Case", "Case",
              "Change the CaSiNg of a piece of text",
              "Sets", "Text")
        {
        }

        public override GH_Exposure Exposure
        {
            // Hidden exposure keeps this component off the toolbar panels.
            get { return GH_Exposure.hidden; }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return MathComponents.My.Resources.Resources.StringCasing_24x24; }
        }

        public override Guid ComponentGuid
        {
            // The Guid identifies this class in saved documents, so it must stay fixed.
            get { return new Guid("{BDD2A14A-1302-4152-A484-7198716D1A11}"); }
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Text", "T", "Text to operate on.", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Upper Case", "U", "Upper case representation of S", GH_ParamAccess.item);
            pManager.AddTextParameter("Lower Case", "L", "Lower case representation of S", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string text = null;
            // A false return means no usable item arrived, so both outputs stay empty for this
            // iteration.
            if (!DA.GetData(0, ref text)) return;

            if (text == null) return;

            // Invariant casing gives the same result whatever the user's locale is.
            DA.SetData(0, text.ToUpperInvariant());
            DA.SetData(1, text.ToLowerInvariant());
        }
    }

    /// <summary>
    /// Represents an upper case and lower case converter component.
    /// The new component has a culture switch.
    /// </summary>
    public class Component_Casing : GH_Component
    {
        public Component_Casing()
          : base("Text Case", "Case",
              "Change the CaSiNg of a piece of text",
              "Sets", "Text")
        {
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.secondary | GH_Exposure.obscure; }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return MathComponents.My.Resources.Resources.StringCasing_24x24; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{B1991128-8BF1-4DEA-8497-4B7188A64E9D}"); }
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Text", "T", "Text to modify", GH_ParamAccess.item);
            // The InvariantCulture default makes an unconnected culture input behave like the
            // first class.
            pManager.AddCultureParameter("Culture", "C", "Cultural rules for text casing", GH_ParamAccess.item, System.Globalization.CultureInfo.InvariantCulture);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Upper Case", "U", "Upper case representation of T", GH_ParamAccess.item);
            pManager.AddTextParameter("Lower Case", "L", "Lower case representation of T", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string text = null;
            System.Globalization.CultureInfo culture = null;

            if (!DA.GetData(0, ref text)) return;
            if (!DA.GetData(1, ref culture)) return;

            // Both conversions use the same culture, so the two outputs follow one set of casing
            // rules.
            DA.SetData(0, text.ToUpper(culture));
            DA.SetData(1, text.ToLower(culture));
        }
    }
}
