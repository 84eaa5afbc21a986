/*
 * Exports application options to a file. The path comes from a save dialog in interactive mode and
 * from a command-line string otherwise. It is then trimmed and given a default extension before
 * the native export call. A failure is reported by message box or command line, and the native
 * result is returned either way.
 */
using System;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.Input.Custom;
using Rhino.Runtime;
using Rhino.UI;
using SaveFileDialog = Eto.Forms.SaveFileDialog;

namespace Commands.Commands
{
  public class OptionsExportCommand : Rhino.Commands.Command
  {
    public override string EnglishName
    {
      get
      {
        // On Windows the command name is OptionsExport; on other platforms it is
        // ExportPreferences.
        return HostUtils.RunningOnWindows ?
          LOC.COMMANDNAME("OptionsExport") :
          LOC.COMMANDNAME("ExportPreferences");
      }
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      string filePath;
      bool isGuiMode = (mode == RunMode.Interactive);
      if (isGuiMode)
      {
        var dlg = new SaveFileDialog { Title = Localization.LocalizeString("Export", 1718) };
        dlg.Filters.Add(new FileFilter(OptionsImportCommand.FileDescription, OptionsImportCommand.FileExtension));
        var dr = dlg.ShowDialog(RhinoEtoApp.MainWindow);
        if (dr != DialogResult.Ok)
          return Result.Cancel;

        // Strips surrounding spaces and double quotes, so ` "prefs" ` becomes prefs.
        filePath = dlg.FileName.Trim(' ', '"');
      }
      else
      {
        var gs = new GetString();
        gs.SetCommandPrompt(Localization.LocalizeString("Options file name", 1719));
        gs.Get();
        // A cancel or any other non-success result from the prompt is returned unchanged.
        if (gs.CommandResult() != Result.Success)
          return gs.CommandResult();

        filePath = gs.StringResult().Trim(' ', '"');
      }

      if (string.IsNullOrEmpty(filePath))
        return Result.Failure;

      // A name with no extension gets the import command's extension, while a name that already
      // has any extension, such as prefs.txt, is kept.
      if (System.IO.Path.HasExtension(filePath) == false)
        filePath = System.IO.Path.ChangeExtension(filePath, OptionsImportCommand.FileExtension);

      // The native integer result is cast straight to Result and also receives the GUI flag.
      var rc = (Result)UnsafeNativeMethods.OptionsManager_Export(filePath, isGuiMode);
      if (rc != Result.Success)
      {
        var msg = Localization.LocalizeString("Unable to export options.", 1720);
        if (isGuiMode)
          MessageBox.Show(RhinoEtoApp.MainWindow, msg, EnglishName, MessageBoxType.Error);
        else
          RhinoApp.WriteLine(msg);
      }

      return rc;
    }
  }
}
