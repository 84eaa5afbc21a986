using Rhino.Geometry;

namespace DimensionComponents
{
  /// <summary>
  /// The distance between two points along a base line: both are projected to the (infinite) line,
  /// which carries the dimension, with extension lines from the points.
  /// </summary>
  public class LinearDimension : AbstractDimension
  {
    public LinearDimension(Point3d A, Point3d B, Line line, string text, double size)
    {
      var a = line.ClosestPoint(A, false);
      var b = line.ClosestPoint(B, false);
      _lines.Add(new Line(A, a));
      _lines.Add(new Line(B, b));
      var measured = new Line(a, b);
      AddLineDimension(measured, Up(line), string.Format(text, measured.Length), size);
    }
  }
}
