/*
 * Edits one picked text object in an RTextPanel dialog bound to RTextViewModel. A duplicate of the
 * text geometry is taken before the dialog opens. The Closed handler either commits the edited
 * string or turns an empty one into a cancel, and any cancel restores the saved duplicate by
 * object id. The views are redrawn in every case that reaches the dialog.
 */
using System;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Runtime;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.UI.Forms;
using Rhino.UI.ViewModels;

namespace Commands.Commands
{
  class TextGetObject : GetObject
  {
    /// <summary>
    /// Rejects anything that is not a text object with text-entity geometry before applying the
    /// base filter.
    /// </summary>
    public override bool CustomGeometryFilter(RhinoObject rhObject, GeometryBase geometry, ComponentIndex componentIndex)
    {
      var text_object = rhObject as TextObject;
      var text_geometry = geometry as TextEntity;
      if (null == text_object || null == text_geometry)
        return false;

      return base.CustomGeometryFilter(rhObject, geometry, componentIndex);
    }
  }

  public class RTextEditCommand : Command
  {
    public override string EnglishName => LOC.COMMANDNAME("RTextEdit");
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      TextGetObject getter = new TextGetObject();
      getter.SetCommandPrompt(Rhino.UI.Localization.LocalizeString("Text to edit", 80));
      // The annotation filter narrows the candidates first; the custom filter then keeps only
      // text.
      getter.GeometryFilter = ObjectType.Annotation;
      GetResult res = getter.Get();
      if (res == GetResult.Cancel)
        return Rhino.Commands.Result.Cancel;
      if (res != GetResult.Object)
        return Rhino.Commands.Result.Failure;

      ObjRef objRef = getter.Object(0);
      if (null == objRef)
        return Rhino.Commands.Result.Failure;
      TextObject text_object = objRef.Object() as TextObject;
      if (null == text_object)
        return Rhino.Commands.Result.Failure;
      TextEntity text_entity = text_object.TextGeometry;
      if (null == text_entity)
        return Rhino.Commands.Result.Failure;

      TextObject[] objects = { text_object };
      // Taken before the view model or panel can preview changes on the object, so a cancel has
      // the untouched geometry to restore.
      TextEntity originalGeometry = text_object.TextGeometry.Duplicate() as TextEntity;
      Guid id = text_object.Id;

      var vm = new RTextViewModel(0, doc, objects, Cep.Cpt);
      RTextPanel panel = new RTextPanel(true, false, false);
      panel.SetDataContext(vm);
      var win = new CommandDialog
      {
        Title = Localization.LocalizeString("Edit Text", 81),
        MinimumSize = HostUtils.RunningOnOSX ? new Eto.Drawing.Size(397, 519) : new Eto.Drawing.Size(327, 449),
        Resizable = true,
        Content = panel,
        FocusDefaultButtonOnLoad = false,
      };

      win.HelpButtonClick += (sender, args) =>
      {
        RhinoHelp.Show("commands/text.htm");
      };

      // Runs when the dialog closes. Whitespace-only text turns an accepted dialog into Cancel and
      // discards the preview; any other text is committed.
      win.Closed += (sender, args) =>
      {
        if (win.Result != Result.Cancel)
        {
          if (string.IsNullOrWhiteSpace(vm.TextString))
          {
            // For better user experience; bail out of the dialog immediately.
            win.Result = Rhino.Commands.Result.Cancel;

            RhinoApp.WriteLine(Localization.LocalizeString("Can't commit an empty string.  Reverting back to original", 1502));
            vm.CancelPreviewAndDiscardUncommittedChanges();
          }
          else
            vm.CommitTextString();
        }
      };
      Result rc = win.ShowModal(RhinoEtoApp.MainWindow);
      if (rc == Rhino.Commands.Result.Cancel)
      {
        // Puts the saved duplicate back under the same id, undoing any previewed edits, and clears
        // the selection.
        doc.Objects.Replace(id, originalGeometry);
        doc.Objects.UnselectAll();
      }
      doc.Views.Redraw();
      return rc;
    }
  }
}
