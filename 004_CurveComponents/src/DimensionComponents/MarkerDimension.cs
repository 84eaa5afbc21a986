using Rhino.Geometry;

namespace DimensionComponents
{
  /// <summary>
  /// A text marking the start of a line: an arrow there, the line as its leader and the text past
  /// its end. The text is the format with the point's X, Y and Z as {0}, {1} and {2}.
  /// </summary>
  public class MarkerDimension : AbstractDimension
  {
    public MarkerDimension(Line line, string text, double size)
    {
      if (!line.IsValid)
        return;
      var label = string.Format(text, line.From.X, line.From.Y, line.From.Z);
      var tangent = line.UnitTangent;
      var up = Up(line);
      var height = DimensionUtility.TextHeight(label, size);
      _lines.Add(line);
      AddArrow(line.From, tangent, Vector3d.CrossProduct(tangent, up), size);
      AddText(label, new Plane(line.To + tangent * DimensionUtility.GapSize(size) - up * (0.5 * height), tangent, up), size);
    }
  }
}
