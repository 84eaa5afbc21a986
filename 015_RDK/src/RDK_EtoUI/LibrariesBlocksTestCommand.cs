/*
 * Opens the libraries panel and, when a panel object for the given document is a LibrariesDlg,
 * switches its root folder to blocks.
 */
using Eto.Forms;
using Eto.Drawing;
using Rhino.UI;
using Rhino;
using Rhino.Commands;
using Rhino.PlugIns;
using Rhino.Geometry;
using RDK.Panels.LibsFileExp;
using System;
using System.Linq;

namespace RDK_EtoUI
{
    using Command = Rhino.Commands.Command;
    public class LibrariesBlocksTestCommand : Command
    {

        /// <summary>
        /// Assigned by the constructor, so it holds the most recently constructed instance and is
        /// null before any construction.
        /// </summary>
        internal static LibrariesBlocksTestCommand Instance {get; private set; }

        public LibrariesBlocksTestCommand()
        {
            Instance = this;
        }

        public override string EnglishName => LOC.COMMANDNAME("LibrariesBlocks");

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            Panels.OpenPanel(LibrariesDlg.PanelId);

            object[] librariesPanels = Panels.GetPanels(LibrariesDlg.PanelId, doc);
            if (librariesPanels.Count() > 0)
            {
                // Only the first returned panel is used; the as-cast gives null for any other
                // type, which skips the folder change.
                LibrariesDlg dlg = librariesPanels[0] as LibrariesDlg;
                if (dlg != null)
                {
                    dlg.SetRootFolderToBlocks();
                }
            }

            // Success is returned even when no panel was found or changed.
            return Result.Success;
        }
    }
}
