/*
 * Grasshopper component that reports how many items are in its input list as a single integer.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using MathComponents.My.Resources;

namespace MathComponents.ArrayComponents
{
    public class Component_ListLength : GH_Component
    {
        public Component_ListLength()
            : base("List Length", "Lng", "Measure the length of a list.", "Sets", "List") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("List", "L", "Base list", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddIntegerParameter("Length", "L", "Number of items in L", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<IGH_Goo> L = new List<IGH_Goo>();

            // When GetDataList fails the output is left unset; otherwise Count is written as is,
            // so an empty list read successfully gives 0.
            if (DA.GetDataList(0, L))
            {
                DA.SetData(0, L.Count);
            }
        }

        public override GH_Exposure Exposure
        {
            // Primary exposure places the component in the first group of its panel section.
            get { return GH_Exposure.primary; }
        }

        protected override Bitmap Icon
        {
            get { return Resources.ListLength_24x24; }
        }

        public override Guid ComponentGuid
        {
            // The GUID identifies this component type in saved documents and must not change.
            get { return new Guid("{1817FD29-20AE-4503-B542-F0FB651E67D7}"); }
        }

        protected override string HelpDescription
        {
            get
            {
                // The help text adds to the short description how zero-based indices relate to the
                // length: a list of length 5 has indices 0 to 4.
                return this.Description + " Elements in a list are identified by their index. The first element is stored at index zero, the second element is stored at index one and so on and so forth. The highest possible index in a list equals the length of the list minus one.";
            }
        }
    }
}
