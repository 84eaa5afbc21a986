/*
 * Replaces text fragments and keeps one persisted switch, the recursive mode, which controls how
 * many replacement passes run. The context menu toggles the switch, records an undo step,
 * refreshes the label under the component and re-solves. Write and Read store the switch in the
 * document. UpdateMessage must follow any change of the flag, because the label is only refreshed
 * there.
 */
using Grasshopper.Kernel;
using System;
using System.Drawing;
using System.Windows.Forms;
using GH_IO.Serialization;

namespace MathComponents.StringComponents
{
    /// <summary>
    /// Replaces every occurrence of Find in Text. With RecursiveReplace on, it keeps repeating
    /// until a pass leaves the length unchanged, or stops after one pass when Replace contains
    /// Find.
    /// </summary>
    public class Component_ReplaceText : GH_Component
    {
        /// <summary>
        /// Backing field of RecursiveReplace. It stays false unless the menu or a saved document
        /// sets it.
        /// </summary>
        private bool _RecursiveReplace;

        public Component_ReplaceText()
            : base("Replace Text", "Rep", "Replace all occurences of a specific text fragment with another", "Sets", "Text")
        {
            // The mode is set before UpdateMessage, so a new component starts without a label.
            this.RecursiveReplace = false;
            this.UpdateMessage();
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.tertiary; }
        }

        protected override Bitmap Icon
        {
            get { return MathComponents.My.Resources.Resources.ReplaceString_24x24; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{4DF8DF00-3635-45bd-95E6-F9206296C110}"); }
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Text", "T", "Text to operate on.", GH_ParamAccess.item);
            pManager.AddTextParameter("Find", "F", "Fragment to replace.", GH_ParamAccess.item);
            pManager.AddTextParameter("Replace", "R", "Optional fragment to replace with. If blank, all occurences of F will be removed.", GH_ParamAccess.item);

            // Find and Replace may be left unwired. An empty Find returns Text unchanged, and an
            // empty Replace deletes every match.
            pManager[1].Optional = true;
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Result", "R", "Result of text replacement", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string text = null;
            string find = null;
            string repl = null;
            if (DA.GetData(0, ref text))
            {
                if (null != text)
                {
                    DA.GetData(1, ref find);

                    // An empty Find is passed through untouched, because String.Replace throws on
                    // an empty search string.
                    if (string.IsNullOrEmpty(find))
                    {
                        DA.SetData(0, text);
                    }
                    else
                    {
                        DA.GetData(2, ref repl);
                        // A missing Replace is treated as empty text, which removes every
                        // occurrence of Find.
                        if (null == repl)
                            repl = string.Empty;

                        // Example with recursion on: Text "aaaa", Find "aa" and Replace "a". The
                        // passes give "aa", then "a", then "a" again, and the unchanged length on
                        // that last pass ends the loop.
                        int length = text.Length;

                        while (true)
                        {
                            text = text.Replace(find, repl);

                            int length_n = text.Length;
                            if (length == length_n)
                                break;
                            length = length_n;

                            // Without recursion, or when Replace contains Find, the first pass
                            // that changes the text ends the loop.
                            if (!RecursiveReplace || repl.Contains(find))
                                break;
                        }

                        DA.SetData(0, text);
                    }
                }
            }
        }

        public bool RecursiveReplace
        {
            get { return _RecursiveReplace; }
            set { this._RecursiveReplace = value; }
        }

        private void UpdateMessage()
        {
            if (RecursiveReplace)
            {
                Message = "Recursive";
            }
            else
            {
                Message = null;
            }
        }

        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            Menu_AppendItem(menu, "Recursive", Menu_RecursiveClicked, true, this.RecursiveReplace).ToolTipText = "Perform replacement until the text no longer changes";
        }

        private void Menu_RecursiveClicked(object sender, EventArgs e)
        {
            // The undo record is taken before the flag flips, so undo restores the previous mode.
            RecordUndoEvent("Recursive Replacement");
            RecursiveReplace = !RecursiveReplace;
            UpdateMessage();
            // Expiring the solution makes the output reflect the new mode straight away.
            ExpireSolution(true);
        }

        public override bool Write(GH_IWriter writer)
        {
            writer.SetBoolean("RecursiveReplace", RecursiveReplace);

            return base.Write(writer);
        }

        public override bool Read(GH_IReader reader)
        {
            // A document without this entry keeps the current value, which is false for a new
            // instance.
            if (reader.ItemExists("RecursiveReplace"))
                RecursiveReplace = reader.GetBoolean("RecursiveReplace");

            // The label is refreshed in either case, because the setter alone never touches
            // Message.
            UpdateMessage();

            return base.Read(reader);
        }
    }
}
