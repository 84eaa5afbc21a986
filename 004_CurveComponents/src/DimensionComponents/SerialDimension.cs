using System.Collections.Generic;
using Rhino.Geometry;

namespace DimensionComponents
{
  /// <summary>
  /// Points projected to a base line, each but the first marked with its distance from the first
  /// along the line (negative behind it): ticked arrows pointing away from the zero point, texts
  /// square to the line, extension lines from the points.
  /// </summary>
  public class SerialDimension : AbstractDimension
  {
    public SerialDimension(Line line, List<Point3d> points, string text, double size)
    {
      if (points.Count == 0)
        return;
      var tangent = line.UnitTangent;
      var up = Up(line);
      var normal = Vector3d.CrossProduct(tangent, up);
      var zero = line.ClosestPoint(points[0], false);
      double min = 0, max = 0;
      for (int i = 0; i < points.Count; i++)
      {
        var p = line.ClosestPoint(points[i], false);
        _lines.Add(new Line(points[i], p));
        var distance = (p - zero) * tangent;
        min = System.Math.Min(min, distance);
        max = System.Math.Max(max, distance);
        if (i == 0 || p.DistanceTo(zero) == 0)
          continue;
        var label = string.Format(text, distance);
        var height = DimensionUtility.TextHeight(label, size);
        AddArrow(p, zero - p, normal, size, true);
        AddText(label, new Plane(p + up * DimensionUtility.GapSize(size) + tangent * (0.5 * height), up, -tangent), size);
      }
      _lines.Add(new Line(zero + tangent * min, zero + tangent * max));
    }
  }
}
