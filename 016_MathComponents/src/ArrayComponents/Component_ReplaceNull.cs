/*
 * Replaces null items in a list, and optionally invalid items too, with values taken in order from
 * a replacement list, and reports how many were replaced. The replacement cursor j advances once
 * per replaced item and stays on the last replacement once the list runs out. The menu toggle
 * flips m_replaceInvalids, records an undo step and re-solves. The flag is saved with the document
 * only when set, and is read back with a default of false.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using MathComponents.My.Resources;
using GH_IO.Serialization;

namespace MathComponents.ArrayComponents
{
    public class Component_ReplaceNull : GH_Component
    {
        /// <summary>
        /// When true, non-null items whose IsValid is false are replaced as well as nulls.
        /// </summary>
        private bool m_replaceInvalids;
        public Component_ReplaceNull()
          : base("Replace Nulls", "NullRep", "Replace nulls or invalid data with other data", "Sets", "List")
        {
            m_replaceInvalids = false;
            // Hidden turns off the preview of this component's output.
            this.Hidden = true;
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Items", "I", "Items to test for null", GH_ParamAccess.list);
            pManager.AddGenericParameter("Replacements", "R", "Items to replace nulls with", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Items", "I", "List without any nulls", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Count", "N", "Number of items replaced", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<IGH_Goo> inputs = new List<IGH_Goo>();
            List<IGH_Goo> replacements = new List<IGH_Goo>();

            // Return values are not checked: an input that yields nothing leaves an empty list,
            // giving an empty output list and a count of 0.
            DA.GetDataList(0, inputs);
            DA.GetDataList(1, replacements);

            // j starts at -1, so the first replacement used is index 0.
            int j = -1;
            int count = 0;

            for (int i = 0; i <= inputs.Count - 1; i++) {
                if (inputs[i] == null) {
                    j = j + 1;
                    // Clamps the cursor to the last replacement: with replacements [x, y] and
                    // three nulls, the nulls receive x, y and y.
                    if (j >= replacements.Count) {
                        j = replacements.Count - 1;
                    }
                    // Replacement happens in place in the input list, which is then output, so
                    // untouched items keep their positions.
                    inputs[i] = replacements[j];
                    count = count + 1;
                }
                else if (m_replaceInvalids == true)
                {
                    // The invalid case shares the same cursor as nulls, so nulls and invalid items
                    // draw replacements from one sequence in list order.
                    if (inputs[i].IsValid == false)
                    {
                        j = j + 1;
                        if (j >= replacements.Count) {
                            j = replacements.Count - 1;
                        }
                        inputs[i] = replacements[j];
                        count = count + 1;
                    }
                }
            }

            DA.SetDataList(0, inputs);
            DA.SetData(1, count);
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.secondary | GH_Exposure.obscure;
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.ReplaceNulls_24x24;
            }
        }

        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("{F3230ECB-3631-4d6f-86F2-EF4B2ED37F45}");
            }
        }

        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            // The check mark mirrors m_replaceInvalids, and clicking runs
            // MenuReplaceInvalidsClicked.
            Menu_AppendItem(menu, "Replace Invalid Data", MenuReplaceInvalidsClicked, true, m_replaceInvalids).ToolTipText = "If checked, invalid data is also replaced";
        }

        private void MenuReplaceInvalidsClicked(object sender, EventArgs e)
        {
            // The undo event is recorded before the flag changes, so undo restores the previous
            // setting.
            this.RecordUndoEvent("Replace Invalid");
            m_replaceInvalids = !m_replaceInvalids;

            // Expiring with true re-solves at once, so the output reflects the new setting.
            ExpireSolution(true);
        }

        /// <summary>
        /// Shows "Invalids" on the component while invalid replacement is on, and clears the
        /// message otherwise.
        /// </summary>
        private void UpdateMessage()
        {
            if (m_replaceInvalids == true)
            {
                this.Message = "Invalids";
            }
            else
            {
                this.Message = null;
            }
        }

        public override bool Write(GH_IWriter writer)
        {
            if (m_replaceInvalids == true)
            {
                // The key is written only when the flag is true; Read treats a missing key as
                // false.
                writer.SetBoolean("ReplaceInvalids", m_replaceInvalids);
            }
            return base.Write(writer);
        }

        public override bool Read(GH_IReader reader)
        {
            // The flag is reset first so that a file without the key yields false instead of
            // keeping the current value.
            m_replaceInvalids = false;
            reader.TryGetBoolean("ReplaceInvalids", ref m_replaceInvalids);
            UpdateMessage();
            return base.Read(reader);
        }
    }
}
