// Stand-in for the host SDK's line curve: a line over the domain [0, length].
using System;

namespace Rhino.Geometry
{
  public class LineCurve : Curve
  {
    Interval m_domain;

    public LineCurve(Point3d from, Point3d to) : this(new Line(from, to)) { }

    public LineCurve(Line line) { Line = line; m_domain = new Interval(0, line.Length); }

    public Line Line { get; set; }

    public override Point3d PointAtStart => Line.From;

    public override Point3d PointAtEnd => Line.To;

    public override Interval Domain { get => m_domain; set => m_domain = value; }

    public override bool IsClosed => false;

    double Normalized(double t) => m_domain.NormalizedParameterAt(t);

    public override Point3d PointAt(double t) => Line.PointAt(Normalized(t));

    public override Vector3d TangentAt(double t)
    {
      var direction = Line.Direction;
      direction.Unitize();
      return direction;
    }

    public override double GetLength(Interval subdomain) => Math.Abs(Normalized(subdomain.T1) - Normalized(subdomain.T0)) * Line.Length;

    public override bool LengthParameter(double segmentLength, out double t)
    {
      t = m_domain.ParameterAt(Line.Length > 0 ? segmentLength / Line.Length : 0);
      return Line.Length > 0;
    }

    public override bool ClosestPoint(Point3d testPoint, out double t)
    {
      var direction = Line.Direction;
      var lengthSquared = direction * direction;
      var s = lengthSquared > 0 ? Math.Max(0, Math.Min(1, ((testPoint - Line.From) * direction) / lengthSquared)) : 0;
      t = m_domain.ParameterAt(s);
      return true;
    }

    public override bool IsLinear(double tolerance) => true;

    public override int Degree => 1;

    public override NurbsCurve ToNurbsCurve() => new NurbsCurve(this, 1, new[] { (ControlPoint)Line.From, (ControlPoint)Line.To }, new[] { m_domain.T0, m_domain.T1 });

    public override Vector3d[] DerivativeAt(double t, int derivativeCount)
    {
      var d = new Vector3d[derivativeCount + 1];
      d[0] = new Vector3d(PointAt(t));
      if (derivativeCount > 0)
        d[1] = Line.Direction / m_domain.Length;
      return d;
    }

    public override bool Transform(Transform xform)
    {
      Line = new Line(xform * Line.From, xform * Line.To);
      return true;
    }
  }
}
