/*
 * Provides the Grasshopper parameter that carries LoftOptions values. It is hidden from the
 * toolbar and edited through a context-menu item that opens a modal options dialog. Before the
 * dialog is shown, the current persistent values are copied. On OK the persistent data is replaced
 * by the single value from the dialog; on cancel the copies are restored. Either way the solution
 * is expired.
 */
using System;
using System.Collections.Generic;
using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.Kernel;
using SurfaceComponents.My.Resources;

namespace SurfaceComponents.SurfaceComponents
{
    public class Param_LoftOptions : GH_PersistentParam<LoftOptions>
    {
        public Param_LoftOptions()
            : base(new GH_InstanceDescription("Loft Options", "Loft", "Contains a collection of lofting options", "Surface", "Util"))
        {
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.hidden;
            }
        }

        /// <summary>
        /// Assigns a fresh default LoftOptions to the reference but reports cancel to the caller.
        /// </summary>
        protected override GH_GetterResult Prompt_Singular(ref LoftOptions value)
        {
            value = new LoftOptions();
            return GH_GetterResult.cancel;
        }

        /// <summary>
        /// Reports accept without touching the list.
        /// </summary>
        protected override GH_GetterResult Prompt_Plural(ref List<LoftOptions> values)
        {
            return GH_GetterResult.accept;
        }

        /// <summary>
        /// Adds the menu entry whose click opens the options dialog.
        /// </summary>
        protected override System.Windows.Forms.ToolStripMenuItem Menu_CustomSingleValueItem()
        {
            System.Windows.Forms.ToolStripMenuItem menuItem = new System.Windows.Forms.ToolStripMenuItem("Loft options...");
            menuItem.Click += (sender, e) => ShowLoftOptionsDialog();
            return menuItem;
        }

        /// <summary>
        /// Holds duplicates of the persistent data taken just before the dialog opens, used to
        /// restore it on cancel.
        /// </summary>
        private List<LoftOptions> _oldOptions;

        private void ShowLoftOptionsDialog()
        {
            LoftOptionsDialog dialog = new LoftOptionsDialog();

            // The dialog starts from the stored value only when there is exactly one. With zero or
            // several stored values it starts from defaults, and OK then replaces them all with
            // one value.
            if (this.PersistentDataCount == 1)
            {
                dialog.UI.SetArgs(this.PersistentData.get_DataItem(0));
            }
            else
            {
                dialog.UI.SetArgs(new LoftOptions());
            }

            GH_EtoUtil.CenterFormOnCursor(dialog, true);
            // Duplicates are stored rather than the items themselves, so the restored data does
            // not share instances with the value handed to the dialog.
            this._oldOptions = new List<LoftOptions>();
            foreach (LoftOptions li in this.PersistentData)
            {
                this._oldOptions.Add(li.DuplicateLoftOptions());
            }
            if (dialog.ShowModal(Instances.EtoDocumentEditor))
            {
                this.PersistentData.Clear();
                this.PersistentData.Append(dialog.UI.GetArgs());
                this.ExpireSolution(true);
            }
            else
            {
                // Even on cancel, the data is cleared, refilled from the snapshot and the solution
                // is expired.
                this.PersistentData.Clear();
                if (this._oldOptions != null)
                {
                    this.PersistentData.AppendRange(this._oldOptions);
                }

                this.ExpireSolution(true);
            }
        }

        /// <summary>
        /// The empty body adds nothing to the menu at this point.
        /// </summary>
        protected override void Menu_AppendPromptMore(System.Windows.Forms.ToolStripDropDown menu)
        {
        }

        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("{A8DA9901-F5FB-49ec-9CD1-DFA7B788263E}");
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.Parameter_LoftOptions_24x24;
            }
        }
    }
}
