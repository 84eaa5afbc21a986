using System;
using Rhino;
using Rhino.Geometry;

namespace DimensionComponents
{
  /// <summary>
  /// An angle annotated along an arc; the text is the format with the angle in degrees as {0}.
  /// </summary>
  public class AngleDimension : AbstractDimension
  {
    /// <summary>The arc's own angle, on an arc offset outward from it, with extension lines from its ends.</summary>
    public AngleDimension(Arc arc, double offset, string text, double size)
    {
      var dimension = new Arc(arc.Plane, arc.Radius + offset, arc.Angle);
      if (offset != 0)
      {
        _lines.Add(new Line(arc.StartPoint, dimension.StartPoint));
        _lines.Add(new Line(arc.EndPoint, dimension.EndPoint));
      }
      AddArcDimension(dimension, Label(text, arc.Angle), size);
    }

    /// <summary>The angle from A round to B (counter-clockwise in the circle's plane) seen from the centre, on the circle, with extension lines from the points.</summary>
    public AngleDimension(Circle circle, Point3d A, Point3d B, string text, double size)
    {
      var a = AngleOf(circle.Plane, A);
      var b = AngleOf(circle.Plane, B);
      if (b <= a)
        b += 2 * Math.PI;
      var arc = new Arc(circle, new Interval(a, b));
      _lines.Add(new Line(A, arc.StartPoint));
      _lines.Add(new Line(B, arc.EndPoint));
      AddArcDimension(arc, Label(text, arc.Angle), size);
    }

    /// <summary>The angle at the centre between the directions to A and B (or the reflex one round the other side), on an arc through A.</summary>
    public AngleDimension(Point3d center, Point3d A, Point3d B, string text, double size, bool reflex)
    {
      var plane = new Plane(center, A, B);
      var radius = center.DistanceTo(A);
      var angle = Vector3d.VectorAngle(A - center, B - center);
      var arc = reflex ? new Arc(new Circle(plane, radius), new Interval(angle, 2 * Math.PI)) : new Arc(plane, radius, angle);
      AddArcDimension(arc, Label(text, arc.Angle), size);
    }

    static double AngleOf(Plane plane, Point3d point)
    {
      plane.ClosestParameter(point, out var x, out var y);
      return Math.Atan2(y, x);
    }

    static string Label(string text, double angle) => string.Format(text, RhinoMath.ToDegrees(angle));
  }
}
