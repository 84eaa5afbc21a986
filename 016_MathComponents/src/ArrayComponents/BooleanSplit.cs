/*
 * Three Grasshopper components send input data to one of two outputs based on boolean values. The
 * first two are hidden from the toolbar and pick a single output per solve. One sends an entire
 * list to False or True according to one flag. The other sends a single item to True or False
 * according to its own flag, so Grasshopper's per-item iteration splits paired lists item by item.
 * Component_Dispatch instead walks a list alongside a boolean pattern that repeats cyclically and
 * fills two lists in the same pass. Each component writes outputs only after its inputs have been
 * read successfully.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;

using Rhino.Geometry;


namespace MathComponents.ArrayComponents
{
    /// <summary>
    /// This class is OBSOLETE.
    /// </summary>
    public class Component_BooleanDataSplit_OBSOLETE : GH_Component
    {
        /// <summary>
        /// Registers the display name, nickname, description and the Sets tab with the Sequence
        /// panel.
        /// </summary>
        public Component_BooleanDataSplit_OBSOLETE()
            : base("Split [OBSOLETE]", "Split", "This component is OBSOLETE. It has been replaced", "Sets", "Sequence") { }

        /// <summary>
        /// Hidden exposure keeps the component off the toolbar panels, but an instance placed in a
        /// document still solves.
        /// </summary>
        public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }
        protected override void RegisterInputParams(Grasshopper.Kernel.GH_Component.GH_InputParamManager pManager)
        {
            // Data uses list access and the flag uses item access, so one solve routes a whole
            // list with one flag.
            pManager.AddGenericParameter("Data", "D", "Input data stream", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Boolean", "B", "Boolean evaluation flag", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(Grasshopper.Kernel.GH_Component.GH_OutputParamManager pManager)
        {
            // SolveInstance depends on this order: index 0 is False and index 1 is True, the
            // reverse of the second component below.
            pManager.AddGenericParameter("False", "F", "Output stream in case of B = False", GH_ParamAccess.list);
            pManager.AddGenericParameter("True", "T", "Output stream in case of B = True", GH_ParamAccess.list);
        }

        protected override void SolveInstance(Grasshopper.Kernel.IGH_DataAccess DA)
        {
            // If either the flag or the list cannot be read, neither output is assigned in this
            // iteration.
            bool flag = false;
            if (DA.GetData(1, ref flag))
            {
                List<object> list = new List<object>();
                if (DA.GetDataList(0, list))
                {
                    // Only one output receives the list and the other stays unassigned. For
                    // example, D = {1, 2, 3} with B = true gives T = {1, 2, 3}.
                    if (flag)
                    {
                        // The whole list reaches T.
                        DA.SetDataList(1, list);
                        return;
                    }
                    // Reached only when the flag is false; the whole list reaches F.
                    DA.SetDataList(0, list);
                }
            }
        }
        protected override Bitmap Icon
        {
            get
            {
                return null;
            }
        }
        public override Guid ComponentGuid
        {
            get
            {
                // This fixed GUID identifies the component type in saved documents, so changing it
                // would stop existing files from matching this class.
                return new Guid("{FBCF0D42-C9A5-4ca5-8D5B-567FB54ABC43}");
            }
        }
    }

    /// <summary>
    /// This class is OBSOLETE.
    /// </summary>
    public class Component_BooleanDataSplit_OBSOLETE_AS_WELL : GH_Component
    {
        /// <summary>
        /// Registers the display name, nickname, description and the Sets tab with the Streams
        /// panel.
        /// </summary>
        public Component_BooleanDataSplit_OBSOLETE_AS_WELL()
            : base("Separate List [OBSOLETE]", "Separate", "Separate the items in a list with a custom filter.", "Sets", "Streams")
        { }
        public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }

        protected override void RegisterInputParams(Grasshopper.Kernel.GH_Component.GH_InputParamManager pManager)
        {
            // Both inputs use item access, so each solve sees one datum and one flag, and
            // Grasshopper pairs list inputs across iterations.
            pManager.AddGenericParameter("Data", "D", "Base list", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Flag", "F", "Split redirection flag", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(Grasshopper.Kernel.GH_Component.GH_OutputParamManager pManager)
        {
            // Here True is output 0 and False is output 1, and SolveInstance relies on that order.
            pManager.AddGenericParameter("True", "T", "Items for {F = True}", GH_ParamAccess.item);
            pManager.AddGenericParameter("False", "F", "Items for {F = False}", GH_ParamAccess.item);
        }

        protected override void SolveInstance(Grasshopper.Kernel.IGH_DataAccess DA)
        {
            // The flag is read as a GH_Boolean so its Value can be tested. A failed read on either
            // input leaves both outputs unset for this iteration.
            GH_Boolean b = null;
            if (DA.GetData<GH_Boolean>(1, ref b))
            {
                IGH_Goo data = null;
                if (DA.GetData<IGH_Goo>(0, ref data))
                {
                    // Each iteration writes the datum to only one output. With Data = {a, b, c}
                    // and Flag = {true, false, true}, a and c go to T and b goes to F.
                    if (b.Value)
                    {
                        DA.SetData(0, data);
                    }
                    else
                    {
                        DA.SetData(1, data);
                    }
                }
            }
        }
        /// <summary>
        /// Uses the same bitmap resource as Component_Dispatch.
        /// </summary>
        protected override System.Drawing.Bitmap Icon { get { return MathComponents.My.Resources.Resources.BooleanSplit_24x24; } }
        public override Guid ComponentGuid { get { return new Guid("{1D55B516-CEEC-4bf1-8864-08C895AB2A70}"); } }
        protected override string HelpDescription
        {
            get
            {
                // Appends to the constructor's Description to build the longer help text.
                return Description + " List separation is very similar to the [Cull Pattern] component, with the exception that both lists are provided as outputs.";
            }
        }
    }

    public class Component_Dispatch : GH_Component
    {
        /// <summary>
        /// Registers the display name, nickname, description and the Sets tab with the List panel.
        /// </summary>
        public Component_Dispatch()
            : base("Dispatch", "Dispatch", "Dispatch the items in a list into two target lists.", "Sets", "List")
        { }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("List", "L", "List to filter", GH_ParamAccess.list);
            // The pattern is read as a whole list, so it can be shorter than the data and repeats
            // over it. Its persistent default {true, false} alternates items between A and B when
            // nothing is connected.
            pManager.AddBooleanParameter("Dispatch pattern", "P", "Dispatch pattern", GH_ParamAccess.list);
            (Params.Input[1] as Param_Boolean).SetPersistentData(new object[] { true, false });
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // List A (index 0) collects items paired with true, and List B (index 1) collects
            // those paired with false.
            pManager.AddGenericParameter("List A", "A", "Dispatch target for True values", GH_ParamAccess.list);
            pManager.AddGenericParameter("List B", "B", "Dispatch target for False values", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<IGH_Goo> data = new List<IGH_Goo>();
            List<bool> pattern = new List<bool>();
            // Both lists must be read and be non-empty. The check keeps pattern[0] from being
            // indexed on an empty pattern, and empty data produces no output.
            if (DA.GetDataList(0, data) && DA.GetDataList(1, pattern) && data.Count != 0 && pattern.Count != 0)
            {
                // Position in the pattern. It wraps back to 0 after the last entry, so the pattern
                // repeats over the data.
                int idx_pattern = 0;
                List<IGH_Goo> list_A = new List<IGH_Goo>();
                List<IGH_Goo> list_B = new List<IGH_Goo>();
                int last = data.Count - 1;
                for (int i = 0; i <= last; i++)
                {
                    // Example: data {1, 2, 3, 4, 5} with pattern {true, true, false} uses pattern
                    // positions 0, 1, 2, 0, 1, which gives List A = {1, 2, 4, 5} and List B = {3}.
                    if (pattern[idx_pattern])
                        list_A.Add(data[i]);
                    else
                        list_B.Add(data[i]);

                    idx_pattern++;
                    // Resetting here has the same effect as a modulo. Pattern entries beyond the
                    // data count are never used.
                    if (idx_pattern >= pattern.Count)
                        idx_pattern = 0;
                }
                // Once the loop has run, both outputs are set, even if one of them is empty.
                DA.SetDataList(0, list_A);
                DA.SetDataList(1, list_B);
            }
        }

        /// <summary>
        /// Places the component in the secondary group of its panel and flags it as obscure.
        /// </summary>
        public override GH_Exposure Exposure { get { return GH_Exposure.secondary | GH_Exposure.obscure; } }
        protected override System.Drawing.Bitmap Icon { get { return MathComponents.My.Resources.Resources.BooleanSplit_24x24; } }
        public override Guid ComponentGuid { get { return new Guid("{D8332545-21B2-4716-96E3-8559A9876E17}"); } }
        /// <summary>
        /// HTML help text with a worked example of the default alternating pattern. The &lt;BR&gt;
        /// tags and line breaks lay it out in the help window.
        /// </summary>
        protected override string HelpDescription { get { return Description + " List dispatching is very similar to the [Cull Pattern] component, with the exception that both lists are provided as outputs." + "<BR>" + 
                                                                                                                       "<BR>" + "\r\n" +
                                                                                                                       "Input:" + "<BR>" +
                                                                                                                       "<BR>" + "\r\n" +
                                                                                                                       "List = {<i>A, B, C, D, E, F, G, H, I, J, K, L, M, N</i>}" + "<BR>" + "\r\n" +
                                                                                                                       "Dispatch pattern = {<i>True, False</i>}" + "<BR>" +
                                                                                                                       "<BR>" + "\r\n" +
                                                                                                                       "Result:" + "<BR>" +
                                                                                                                       "<BR>" + "\r\n" +
                                                                                                                       "List A = {A, C, E, G, I, K, M</i>}" + "<BR>" + "\r\n" +
                                                                                                                       "List B = {B, D, F, H, J, L, N</i>}";
            }
        }
    }
}
