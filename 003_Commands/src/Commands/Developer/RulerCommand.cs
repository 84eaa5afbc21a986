/*
 * Hidden Ruler command that opens a modal test dialog hosting a wrap panel bound to a text-wrap
 * view model, and returns whatever the dialog returns.
 */
using Eto.Drawing;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.UI;
using Rhino.UI.Forms;

namespace Commands.Commands.Developer
{
  [CommandStyle(Style.Hidden)]

  public class RulerCommand : Command
  {
    public RulerCommand()
    {
      // Each construction overwrites the static TheCommand, so it refers to the most recently
      // created instance.
      TheCommand = this;
    }

    /// <summary>The only instance of the RulerCommand command.</summary>
    public static RulerCommand TheCommand { get; private set; }

    ///<returns>The command name as it appears on the Rhino command line.</returns>
    public override string EnglishName => Localization.LocalizeCommandOptionName("Ruler", 733);

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      RhinoView view = doc.Views.ActiveView;
      // The command fails when no view is active, although the view is not used afterwards.
      if (view == null)
        return Result.Failure;

      var vm = new ViewModels.TextWrapViewModel();
      var section = new UI.WrapPanel(vm);

      var dialog = new CommandDialog
      {
        Title = Localization.LocalizeString("Ruler Test", 735),
        Content = section,
        ClientSize = new Size(300, 240),
        MinimumSize = new Size(300, 240),
      };

      return dialog.ShowModal(RhinoEtoApp.MainWindow);
    }
  }
}
