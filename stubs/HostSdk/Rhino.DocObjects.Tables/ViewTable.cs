// Stand-in for the host SDK's view table: one view; this host draws nothing, so a redraw does nothing.
using Rhino.Display;

namespace Rhino.DocObjects.Tables
{
  public class ViewTable
  {
    public RhinoView ActiveView { get; } = new RhinoView();

    public void Redraw() { }
  }
}
