// Stand-in for the host SDK's selection command base: after the command's RunCommand (which sets up its filter) the host
// selects every selectable object of the document that the filter takes (or those of their sub-objects the
// sub-object filter names), and reports how many were added to the selection.
using System.Collections.Generic;
using Rhino.DocObjects;

namespace Rhino.Commands
{
  public abstract class SelCommand : Command
  {
    protected abstract bool SelFilter(RhinoObject rhObj);

    /// <summary>The sub-objects of the object to select; none by default.</summary>
    protected virtual bool SelSubObjectFilter(RhinoObject rhObj, List<Geometry.ComponentIndex> indicesToSelect) => false;

    /// <summary>Whether lights are tested too (this host has no lights).</summary>
    protected bool TestLights { get; set; }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode) => Result.Success;

    internal override Result Run(RhinoDoc doc, RunMode mode)
    {
      var rc = RunCommand(doc, mode);
      if (rc != Result.Success)
        return rc;
      var count = 0;
      foreach (var obj in doc.Objects)
      {
        if (!obj.IsNormal || !obj.Visible || obj.IsSelected(false) > 0)
          continue;
        if (SelFilter(obj))
          count += obj.Select(true);
        else
        {
          var indices = new List<Geometry.ComponentIndex>();
          if (SelSubObjectFilter(obj, indices))
            foreach (var index in indices)
              count += obj.SelectSubObject(index, true, true, true) > 0 ? 1 : 0;
        }
      }
      RhinoApp.WriteLine(count == 1 ? "1 object added to selection." : $"{count} objects added to selection.");
      doc.Views.Redraw();
      return Result.Success;
    }
  }
}
