// Stand-in for the host SDK's saved view: its name and its viewport projection.
namespace Rhino.DocObjects
{
  public class ViewInfo
  {
    internal ViewInfo(string name, ViewportInfo viewport)
    {
      Name = name;
      Viewport = viewport;
    }

    internal string Name { get; }

    public ViewportInfo Viewport { get; }
  }
}
