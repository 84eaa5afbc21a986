/*
 * Runs a generic edit flow for one existing dimension: pick it, check its object and geometry
 * types, then show a modal dialog bound to a view model. Derived commands supply the prompt,
 * title, view model, panel and help page through the abstract members. DimensionGetObject limits
 * picking to TObject objects holding TGeometry. The dialog's result becomes the command result,
 * except that an empty or whitespace text string turns it into Cancel.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.UI.Forms;
using Rhino.UI.ViewModels;

namespace Commands.Commands
{
  public abstract class DimensionEditCommand<TObject, TGeometry> : Command
    where TObject : RhinoObject
    where TGeometry : AnnotationBase
  {
    protected abstract string CommandPrompt { get; }
    
    protected abstract string DialogTitle { get; }

    internal abstract AnnotationViewModel AnnotationViewModel(RhinoDoc doc, TObject[] objects);

    internal abstract AnnotationPanel AnnotationPanel { get; }

    protected abstract string HelpLink { get; }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      // Picking is narrowed to annotations here and, through the custom filter, to the exact
      // object and geometry types; the checks below still guard the returned reference.
      var go = new DimensionGetObject<TObject, TGeometry>();
      go.SetCommandPrompt(CommandPrompt);
      go.GeometryFilter = ObjectType.Annotation;
      var result = go.Get();

      if (result != GetResult.Object)
      {
        return result == GetResult.Cancel ? Result.Cancel : Result.Failure;
      }

      var objRef = go.Object(0);
      if (objRef == null)
      {
        return Result.Failure;
      }

      var rhObject = objRef.Object() as TObject;
      if (rhObject == null)
      {
        return Result.Failure;
      }

      // Checks if correct geometry was passed
      var geom = rhObject.Geometry as TGeometry;
      if (geom == null)
      {
        return Result.Failure;
      }

      var rhObjs = new TObject[] { rhObject };

      // Pop up dialog
      var vm = AnnotationViewModel(doc, rhObjs);

      // Read once, because derived properties build a new panel on each read; this keeps the panel
      // given the data context as the one that is shown.
      var panel = AnnotationPanel;
      panel.SetDataContext(vm);

      var win = new CommandDialog
      {
        Title = DialogTitle,
        MinimumSize = new Eto.Drawing.Size(425, 620),
        Resizable = true,
        AbortButton = {Text = Localization.LocalizeString("Close", 82)},
        Content = panel
      };
      
      win.HelpButtonClick += (sender, args) =>
        {
          RhinoHelp.Show(HelpLink);
        };

      win.Closed += (sender, args) => 
        {
          // if the user deleted the text string, cancel the command
          if (string.IsNullOrWhiteSpace(vm.TextString))
          {
            win.Result = Result.Cancel;
          }
        };

      // Blocks until the dialog closes, then the views redraw so edits made through the view model
      // appear before the result is returned.
      var rc = win.ShowModal(RhinoEtoApp.MainWindow);

      doc.Views.Redraw();

      return rc;
    }
  }
}
