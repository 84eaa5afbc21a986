/*
 * Hidden command that shows the unpack-embedded-files dialog modally over the Rhino main window
 * and reports Success after it closes.
 */
using Rhino;
using Rhino.Commands;

using RDK.Panels;


namespace RDK_EtoUI
{
   [CommandStyle(Style.Hidden)]
   public class RdkEtoUiTestUnpackEmbeddedFolderDlg : Command
   {
      internal static RdkEtoUiTestUnpackEmbeddedFolderDlg Instance { get; private set; }

      public RdkEtoUiTestUnpackEmbeddedFolderDlg()
      {
         Instance = this;
      }
      ///<returns>The command name as it appears on the Rhino command line.</returns>
      public override string EnglishName => "TestRdkUnpackEmbeddedFilesDlg";

      protected override Result RunCommand(RhinoDoc doc, RunMode mode)
      {
         // The dialog is created anew on each run, so no state carries over between runs.
         var dlg = new RDK.Panels.UnPackEmbeddedFilesDialog.UnpackEmbeddedFilesDlg();
         dlg.ShowModal(Rhino.UI.RhinoEtoApp.MainWindow);
         return Result.Success;
      }
   }
}
