// Stand-in for the host SDK's view table: this host draws nothing, so a redraw does nothing.
namespace Rhino.DocObjects.Tables
{
  public class ViewTable
  {
    public void Redraw() { }
  }
}
