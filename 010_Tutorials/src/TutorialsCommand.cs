/*
 * Runs the hidden tutorials command, which shows the tutorials window and then acts on the file it
 * chose. Rhino models are passed to Rhino's scripted _-New command, PDFs open with their default
 * handler, and any other file is shown selected in Explorer.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using Rhino;
using Rhino.Commands;
using Rhino.PlugIns;
using Rhino.UI;
using Tutorials.ViewModels;

namespace Tutorials
{
  [System.Runtime.InteropServices.Guid("3cb89688-5758-47d1-a3eb-62202a57e51f")]
  [CommandStyle(Style.Hidden | Style.ScriptRunner)]
  public class TutorialsCommand : Command
  {
    public override string EnglishName { get { return LOC.COMMANDNAME("TutorialsOld"); } }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var vm = new TutorialsWindowViewModel();
      var rc = vm.ShowDialog("TutorialsWindow");
      var dialog_result = rc == Result.Success;

      // The window sets FileToOpen only after a successful download, so an empty value here means
      // nothing was fetched.
      if( dialog_result && !String.IsNullOrWhiteSpace(vm.FileToOpen))
      {
        string file_to_open = vm.FileToOpen;
        string extension = Path.GetExtension(file_to_open);

        try 
        {
          if (".3dm".Equals(extension, StringComparison.OrdinalIgnoreCase))
          {
            RhinoApp.RunScript("_-New \"" + file_to_open + "\"", true);
          }
          else if (".pdf".Equals(extension, StringComparison.OrdinalIgnoreCase) )
					{
						Process.Start(file_to_open);
					}
					else
          {
            Process.Start("explorer.exe", String.Format("/select,\"{0}\"", file_to_open));
					}
        }
        catch (Exception ex)
        {
          // A failure to open is reported and shown, but the command still returns Success because
          // the dialog itself succeeded.
          Rhino.Runtime.HostUtils.ExceptionReport(ex);
          Dialogs.ShowMessage(ex.Message, Localization.LocalizeString("Error Opening File", 1), ShowMessageButton.OK, ShowMessageIcon.Exclamation);
        }

        return Result.Success;
      }

      // Cancel covers both a dismissed dialog and one that closed without a file.
      return Result.Cancel;
    }
  }

  ///<summary>
  /// <para>Every RhinoCommon .rhp assembly must have one and only one PlugIn-derived
  /// class. DO NOT create instances of this class yourself. It is the
  /// responsibility of Rhino to create an instance of this class.</para>
  ///</summary>
  public class TutorialsPlugIn : PlugIn
  {
    }
}
