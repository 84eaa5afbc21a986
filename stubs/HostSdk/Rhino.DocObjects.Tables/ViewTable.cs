// Stand-in for the host SDK's view table: a document has one view, "Top", a plan view of the world XY plane.
namespace Rhino.DocObjects.Tables
{
  public class ViewTable
  {
    internal ViewTable(RhinoDoc doc)
    {
      ActiveView = new Display.RhinoView { Title = "Top", MainViewport = new Display.RhinoViewport(doc) };
    }

    public Display.RhinoView ActiveView { get; set; }
  }
}
