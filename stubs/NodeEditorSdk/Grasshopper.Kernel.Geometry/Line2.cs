// Stand-in for the node editor's 2-D line, from (x0, y0) to (x1, y1).
namespace Grasshopper.Kernel.Geometry
{
  public class Line2
  {
    public double x0, y0, x1, y1;

    public Line2(double x0, double y0, double x1, double y1)
    {
      this.x0 = x0; this.y0 = y0; this.x1 = x1; this.y1 = y1;
    }

    /// <summary>Which side of the line (x, y) lies on: positive on the left, 0 on the line.</summary>
    internal double Side(double x, double y) => (x1 - x0) * (y - y0) - (y1 - y0) * (x - x0);
  }
}
