using Rhino.Geometry;

namespace DimensionComponents
{
  /// <summary>
  /// The distance between two points in a plane: both are projected to the plane and the dimension
  /// line runs parallel to them at the offset, with extension lines from the points.
  /// </summary>
  public class AlignedDimension : AbstractDimension
  {
    public AlignedDimension(Plane plane, Point3d A, Point3d B, double offset, string text, double size)
    {
      var a = plane.ClosestPoint(A);
      var b = plane.ClosestPoint(B);
      var up = Across(new Line(a, b), plane.ZAxis);
      var line = new Line(a + up * offset, b + up * offset);
      _lines.Add(new Line(a, line.From));
      _lines.Add(new Line(b, line.To));
      AddLineDimension(line, up, string.Format(text, line.Length), size);
    }
  }
}
