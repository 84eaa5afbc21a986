// Stand-in for the host SDK's arc curve: an arc over the domain [0, angle].
using System;

namespace Rhino.Geometry
{
  public class ArcCurve : Curve
  {
    public ArcCurve(Arc arc) { Arc = arc; }

    public Arc Arc { get; private set; }

    public override Point3d PointAtStart => Arc.StartPoint;

    public override Point3d PointAtEnd => Arc.EndPoint;

    public override Interval Domain { get => Arc.IsValid ? new Interval(0, Arc.Angle) : Interval.Unset; set { } }

    public override Point3d PointAt(double t) => Arc.PointAt(t);

    public ArcCurve(Circle circle) : this(new Arc(circle, 2 * Math.PI)) { }

    public override Vector3d TangentAt(double t) => Arc.TangentAt(t);

    public override int Degree => 2;

    /// <summary>
    /// The rational degree-2 form: the arc cut into equal spans of at most a quarter turn, each an end point (weight 1) and
    /// the point where the end tangents meet (weight cos(span / 2)); double knots at the span ends, so the domain stays [0, angle].
    /// </summary>
    public override NurbsCurve ToNurbsCurve()
    {
      if (!Arc.IsValid)
        return null;
      var spans = (int)Math.Ceiling(Arc.Angle / (Math.PI / 2) - 1e-9);
      var step = Arc.Angle / spans;
      var points = new System.Collections.Generic.List<ControlPoint> { (ControlPoint)Arc.PointAt(0) };
      var knots = new System.Collections.Generic.List<double> { 0, 0 };
      for (int i = 0; i < spans; i++)
      {
        var middle = Arc.Center + (Arc.PointAt((i + 0.5) * step) - Arc.Center) / Math.Cos(step / 2);
        points.Add(new ControlPoint(middle, Math.Cos(step / 2)));
        points.Add((ControlPoint)Arc.PointAt((i + 1) * step));
        knots.Add((i + 1) * step);
        knots.Add((i + 1) * step);
      }
      return new NurbsCurve(this, 2, points, knots);
    }

    /// <summary>The k-th derivative of centre + r (cos t X + sin t Y) is r (cos(t + k pi/2) X + sin(t + k pi/2) Y).</summary>
    public override Vector3d[] DerivativeAt(double t, int derivativeCount)
    {
      if (!Arc.IsValid)
        return null;
      var d = new Vector3d[derivativeCount + 1];
      d[0] = new Vector3d(PointAt(t));
      for (int k = 1; k <= derivativeCount; k++)
        d[k] = (Arc.Plane.XAxis * Math.Cos(t + k * Math.PI / 2) + Arc.Plane.YAxis * Math.Sin(t + k * Math.PI / 2)) * Arc.Radius;
      return d;
    }

    double Clamp(double t) => Math.Max(0, Math.Min(Arc.Angle, t));

    public override double GetLength(Interval subdomain) => Arc.IsValid ? Arc.Radius * Math.Abs(Clamp(subdomain.T1) - Clamp(subdomain.T0)) : 0;

    public override bool LengthParameter(double segmentLength, out double t)
    {
      t = Arc.IsValid ? Clamp(segmentLength / Arc.Radius) : RhinoMath.UnsetValue;
      return Arc.IsValid;
    }

    /// <summary>X along the tangent, Y towards the centre.</summary>
    public override bool FrameAt(double t, out Plane plane)
    {
      plane = Plane.Unset;
      if (!Arc.IsValid)
        return false;
      var point = Arc.PointAt(t);
      plane = new Plane(point, Arc.TangentAt(t), Arc.Center - point);
      return true;
    }

    public override bool ClosestPoint(Point3d testPoint, out double t)
    {
      t = Arc.IsValid ? Arc.ClosestParameter(testPoint) : RhinoMath.UnsetValue;
      return Arc.IsValid;
    }

    /// <summary>Moves the centre and the circle's points at angles 0 and a quarter turn (right for moves, turns, mirrors and uniform scales; a whole circle too).</summary>
    public override bool Transform(Transform xform)
    {
      var centre = xform * Arc.Center;
      var start = xform * Arc.StartPoint;
      Arc = new Arc(new Circle(new Plane(centre, start - centre, xform * Arc.PointAt(Math.PI / 2) - centre), start.DistanceTo(centre)), Arc.Angle);
      return Arc.IsValid;
    }
  }
}
