/*
 * Hidden TextArea command that opens a modal test dialog containing the Eto test section for rich
 * text areas and returns the dialog's result.
 */
using Eto.Drawing;
using Eto.Forms;
using Eto.Test.Sections.Controls;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.UI.Forms;
using System.Runtime.CompilerServices;
using Command = Rhino.Commands.Command;

namespace Commands.Commands.Developer
{
  [CommandStyle(Style.Hidden)]
  public class TextAreaCommand : Command
  {
    public TextAreaCommand()
    {
      // The static TheCommand always points to the last instance constructed.
      TheCommand = this;
    }

    /// <summary>The only instance of the TextAreaCommand command.</summary>
    public static TextAreaCommand TheCommand { get; private set; }

    ///<returns>The command name as it appears on the Rhino command line.</returns>
    public override string EnglishName => Localization.LocalizeCommandOptionName("TextArea", 725);

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      RhinoView view = doc.Views.ActiveView;
      // An active view is required even though the dialog does not use it.
      if (view == null)
        return Result.Failure;

      var section = new RichTextAreaSection();
      // The dialog opens at 600 by 240 but can be shrunk to 300 by 240.
      var dialog = new CommandDialog
      {
        Title = Localization.LocalizeString("TextArea Test", 724),
        Content = section,
        ClientSize = new Size(600, 240),
        MinimumSize = new Size(300, 240),
      };

      return dialog.ShowModal(RhinoEtoApp.MainWindow);
    }

  }
}
