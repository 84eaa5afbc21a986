/*
 * Opens a modal editing dialog for the one selected text annotation. The edit is committed to the
 * document only when the dialog returns success and the text is not empty or whitespace.
 */
using System.Linq;
using AnnotationsUI;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.DocObjects;
using Rhino.Collections;
using Rhino.UI;

namespace Commands.Commands
{
  [Rhino.Commands.CommandStyle(Style.Hidden)]
  public class AnnotationTextEditCommand : Rhino.Commands.Command
  {
    public override string EnglishName => "TestAnnotationTextEdit";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var textObjects = doc.Objects.GetSelectedObjects(false, false)
        .Where(o => o.Geometry is TextEntity)
        .ToList();
      // Zero or several selected text objects both cancel the command with a message.
      if (textObjects.Count != 1)
      {
        RhinoApp.WriteLine("Select exactly one text annotation before running the command");
        return Result.Cancel;
      }

      var obj = textObjects.First();
      var text = obj.Geometry as TextEntity;

      var dlg = new AnnotationTextCommandDialog(text);
      var result = dlg.ShowModal(RhinoEtoApp.MainWindow);
      if (result == Result.Success)
      {
        // An empty or whitespace-only result is not committed, although the command still returns
        // the dialog's result.
        if (!string.IsNullOrWhiteSpace(text.PlainText))
        {
          obj.CommitChanges();
          doc.Views.Redraw();
        }
      }
      return result;
    }
  }
}
