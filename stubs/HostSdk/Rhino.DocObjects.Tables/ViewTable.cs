// Stand-in for the host SDK's view table: one view, "Top", a plan view of the world XY plane; this host draws
// nothing, so a redraw does nothing.
using Rhino.Display;

namespace Rhino.DocObjects.Tables
{
  public class ViewTable
  {
    internal ViewTable(RhinoDoc doc)
    {
      ActiveView.Title = "Top";
      ActiveView.ActiveViewport.Document = doc;
    }

    public RhinoView ActiveView { get; } = new RhinoView();

    public void Redraw() { }

    /// <summary>The view whose main viewport has that title; null when there is none.</summary>
    public RhinoView Find(string mainViewportTitle, bool compareCaseSensitive) =>
      string.Equals(ActiveView.Title, mainViewportTitle, compareCaseSensitive ? System.StringComparison.Ordinal : System.StringComparison.OrdinalIgnoreCase) ? ActiveView : null;

    /// <summary>Whether the views redraw; no view draws here, so it is only kept.</summary>
    public bool RedrawEnabled { get; set; } = true;
  }
}
