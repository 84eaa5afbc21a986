/*
 * Joins a whole list of text fragments into one string, with an optional separator placed between
 * them. The list is read in a single call, and a missing separator joins the fragments with
 * nothing between them. An empty list produces no output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;

namespace MathComponents.StringComponents
{
    public class Component_TextJoin : GH_Component, IGH_InitCodeAware
    {
        public Component_TextJoin()
          : base("Text Join", "Join",
              "Join a collection of text fragments into one",
              "Sets", "Text")
        {
        }

        public void SetInitCode(string code)
        {
            // Init code is assigned to input 1, the "Join" separator.
            AssignInitCodeToInputParameter(1, code);
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.primary; }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return MathComponents.My.Resources.Resources.JoinStrings_24x24; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{1274D51A-81E6-4ccf-AD1F-0EDF4C769CAC}"); }
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Text", "T", "Text fragments to join.", GH_ParamAccess.list);
            pManager.AddTextParameter("Join", "J", "Fragment separator.", GH_ParamAccess.item);
            pManager[1].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Result", "R", "Resulting text", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<string> parts = new List<string>();
            // List access delivers every fragment at once, so the component solves once per list
            // rather than once per item.
            if (!DA.GetDataList(0, parts)) return;

            string join = null;
            // The result is ignored because the separator is optional, and join stays null when
            // none arrives.
            DA.GetData(1, ref join);

            // An empty list sets no output at all rather than an empty string.
            if (parts.Count == 0) return;

            if (join == null) join = string.Empty;
            // For example, "a", "b" and "c" joined with ", " give "a, b, c".
            DA.SetData(0, string.Join(join, parts.ToArray()));
        }

    }
}
