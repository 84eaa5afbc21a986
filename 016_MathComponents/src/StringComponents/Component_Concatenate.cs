/*
 * Two components join text fragments into a single string. The first takes exactly two item inputs
 * and writes them back to back. The second takes any number of optional inputs, which the user can
 * add or remove on the component. It skips inputs that carry no data or null, and joins the rest
 * with the separator held in m_join. That separator is edited through a text box in the context
 * menu, which records an undo step and re-solves. It is saved and loaded under the "JoinSeparator"
 * key and is shown, shortened, as the component message. VariableParameterMaintenance sets each
 * input's description from its position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;

namespace MathComponents.StringComponents
{
    /// <summary>
    /// This component is obsolete. It has been replaced by Component_Concatenate.
    /// </summary>
    public class Component_Concatenate_OBSOLETE : GH_Component, IGH_InitCodeAware
    {
        public Component_Concatenate_OBSOLETE()
          : base("Concatenate", "Concat",
              "Concatenate two fragments of text",
              "Sets", "Text")
        {
        }

        public void SetInitCode(string code)
        {
            // Init code supplied when the component is created is assigned to input 1, "End".
            AssignInitCodeToInputParameter(1, code);
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return MathComponents.My.Resources.Resources.StringConcatenation_24x24; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{01CBD6E3-CCBE-4c24-BAEB-46E10553E18B}"); }
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Start", "A", "Text to append to.", GH_ParamAccess.item);
            pManager.AddTextParameter("End", "B", "Text to append.", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Result", "R", "Resulting text consisting of A+B", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string A = null;
            string B = null;

            if (!DA.GetData(0, ref A)) return;
            if (!DA.GetData(1, ref B)) return;

            // The "{0}{1}" format writes a null argument as nothing, so "ab" followed by null
            // gives "ab".
            DA.SetData(0, string.Format("{0}{1}", A, B));
        }
    }

    public class Component_Concatenate : GH_Component, IGH_InitCodeAware, IGH_VariableParameterComponent
    {
        /// <summary>
        /// Separator placed between fragments. An empty value joins the fragments directly. It is
        /// persisted by Write and Read and is edited from the context menu.
        /// </summary>
        private string     m_join = string.Empty;

        public Component_Concatenate()
          : base("Concatenate", "Concat",
              "Concatenate some fragments of text",
              "Sets", "Text")
        {
        }

        public void SetInitCode(string code)
        {
            // If the code is not accepted as it stands, it is retried wrapped in double quotes, so
            // plain words are assigned as a quoted text value.
            if (!AssignInitCodeToInputParameter(1, code))
                AssignInitCodeToInputParameter(1, "\"" + code + "\"");
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.primary | GH_Exposure.obscure; }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return MathComponents.My.Resources.Resources.StringConcatenation_24x24; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{2013E425-8713-42e2-A661-B57E78840337}"); }
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Fragment A", "A", "First text fragment", GH_ParamAccess.item);
            pManager.AddTextParameter("Fragment B", "B", "Second text fragment", GH_ParamAccess.item);
            // Both fragments are optional, so the component solves with any subset of its inputs
            // connected.
            pManager[0].Optional = true;
            pManager[1].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Result", "R", "Resulting text consisting of all the fragments", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<string> data = new List<string>();
            for (int i = 0; i < Params.Input.Count; i += 1)
            {
                string A = null;
                // Missing or null fragments are skipped rather than stopping the solution. With
                // inputs "a", nothing and "c" and a separator "-", the result is "a-c".
                if (!DA.GetData(i, ref A)) continue;
                if (A == null) continue;
                data.Add(A);
            }

            // Guards against a null separator before it is used by Join and by the Length checks
            // below.
            if (m_join == null) m_join = string.Empty;
            DA.SetData(0, string.Join(m_join, data.ToArray()));

            if (m_join.Length == 0)
            {
                // An empty separator shows no message on the component.
                Message = null;
            }
            else
            {
                string display = m_join;
                // A separator longer than 8 characters shows only its first and last four
                // characters around an ellipsis, so "0123456789" displays as "0123…6789".
                // Separators of 8 or fewer characters are shown whole.
                if (m_join.Length > 8)
                    display = m_join.Substring(0, 4) + "…" + m_join.Substring(m_join.Length - 4);

                Message = "\"" + display + "\"";
            }
        }

        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            // An empty separator is not written. Read resets the separator to empty when the key
            // is missing, so the empty case still round-trips.
            if (!string.IsNullOrEmpty(m_join))
                writer.SetString("JoinSeparator", m_join);

            return base.Write(writer);
        }

        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            // The separator is reset first, so a document without the key does not keep the
            // separator held before the read.
            m_join = string.Empty;
            reader.TryGetString("JoinSeparator", ref m_join);

            return base.Read(reader);
        }

        protected override void AppendAdditionalComponentMenuItems(System.Windows.Forms.ToolStripDropDown menu)
        {
            // The menu text box starts with the current separator, and its key events go to
            // Menu_SegmentKeydown.
            GH_DocumentObject.Menu_AppendTextItem(Menu_AppendItem(menu, "Seperator").DropDown,
                                                  m_join,
                                                  Menu_SegmentKeydown, null,
                                                  true).ToolTipText = "This text will be inserted in between the fragments";
        }

        private void Menu_SegmentKeydown(Grasshopper.GUI.GH_MenuTextBox sender, System.Windows.Forms.KeyEventArgs e)
        {
            // Only a real change records undo and re-solves, so keys that leave the text unchanged
            // add no undo entry. The undo event is recorded before m_join changes, so undo
            // restores the old separator.
            if (sender.Text != m_join)
            {
                RecordUndoEvent("Join Separator");
                m_join = sender.Text;
                ExpireSolution(true);
            }
        }

        #region Variable Parameter Notes
        public bool CanInsertParameter(GH_ParameterSide side, int index)
        {
            // Inputs may be inserted at any position, and outputs never.
            return side == GH_ParameterSide.Input;
        }

        public bool CanRemoveParameter(GH_ParameterSide side, int index)
        {
            if (side == GH_ParameterSide.Output) return false;
            // Removal is refused when only one input remains, so at least one fragment input
            // always exists.
            if (Params.Input.Count < 2) return false;
            return true;
        }

        public IGH_Param CreateParameter(GH_ParameterSide side, int index)
        {
            var param = new Grasshopper.Kernel.Parameters.Param_String();
            // The nickname is drawn from the letters A to Z and made unique among the current
            // inputs, and the name is built from it.
            param.NickName = GH_ComponentParamServer.InventUniqueNickname("ABCDEFGHIJKLMNOPQRSTUVWXYZ", Params.Input);
            param.Name = "Fragment " + param.NickName;
            // New inputs are optional so that an unconnected fragment does not block solving.
            param.Optional = true;
            return param;
        }

        public bool DestroyParameter(GH_ParameterSide side, int index)
        {
            // Deletion is always allowed because the component keeps no per-input state.
            return true;
        }

        public void VariableParameterMaintenance()
        {
            // Descriptions follow position, so after a removal a former fourth input becomes
            // "Third text fragment". Every input is set optional again, including the original
            // two.
            for (int i = 0; i < Params.Input.Count; i += 1)
            {
                IGH_Param p = Params.Input[i];
                p.Optional = true;

                if (i == 0) { p.Description = "First text fragment"; continue; }
                if (i == 1) { p.Description = "Second text fragment"; continue; }
                if (i == 2) { p.Description = "Third text fragment"; continue; }
                p.Description = "Additional text fragment";
            }
        }
        #endregion

    }
}
