// Stand-in for the host SDK's selection command base: selects every selectable object of the document that the
// command's filter takes, and reports how many were added to the selection.
using Rhino.DocObjects;

namespace Rhino.Commands
{
  public abstract class SelCommand : Command
  {
    protected abstract bool SelFilter(RhinoObject rhObj);

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var count = 0;
      foreach (var obj in doc.Objects)
        if (obj.IsNormal && obj.Visible && !obj.IsSelected && SelFilter(obj))
          count += obj.Select(true);
      RhinoApp.WriteLine(count == 1 ? "1 object added to selection." : $"{count} objects added to selection.");
      doc.Views.Redraw();
      return Result.Success;
    }
  }
}
