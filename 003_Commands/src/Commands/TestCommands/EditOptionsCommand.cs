/*
 * Shows or prints the application's option settings through one view model. RunCommand prints a
 * header, fills the view model's settings dictionary, then branches on run mode. Interactive runs
 * show the options panel in a modal dialog bound to that view model, and scripted runs print the
 * settings to the command line. Both paths return Success however the dialog is closed.
 */
using Rhino;
using Rhino.Commands;
using Rhino.UI;
using Rhino.UI.Forms;
using Commands.UI;
using Commands.ViewModels;

namespace Commands.Commands.TestCommands
{
   [CommandStyle(Style.Hidden)]
   public class EditOptionsCommand : Command
   {
      public EditOptionsCommand()
      {
         // The static Instance holds whichever command object was constructed most recently.
         Instance = this;
      }

      public static EditOptionsCommand Instance { get; private set; }

      public override string EnglishName => "EditOptions";

      protected override Result RunCommand(RhinoDoc doc, RunMode mode)
      {
         var viewModel = new EditOptionsViewModel();

         RhinoApp.WriteLine("Processing plug-ins");
         RhinoApp.WriteLine("________________________________________________________________________________");

         // Built once before branching, so both the dialog path and the scripted path start from a
         // filled view model.
         viewModel.BuildSettingsDictionary();

         Result rc = mode == RunMode.Interactive ? RunInteractive(viewModel) : RunScripted(viewModel);

         return rc;
      }

      Result RunInteractive(EditOptionsViewModel viewModel)
      {
         var dialog = new CommandDialog
         {
            Title = Localization.LocalizeString("Edit Options", 114),
            Content = new EditOptionsPanel(),
            ClientSize = new Eto.Drawing.Size(600, 400),
            Resizable = true,
            DataContext = viewModel
         };
         // ShowModal blocks until the dialog closes, and its outcome is ignored.
         dialog.ShowModal(RhinoEtoApp.MainWindow);
         return Result.Success;
      }

      Result RunScripted(EditOptionsViewModel viewModel)
      {
         RhinoApp.WriteLine("================================================================================");
         RhinoApp.WriteLine("All settings");
         RhinoApp.WriteLine("================================================================================");
         viewModel.DumpSettings();
         return Result.Success;
      }
   }
}
