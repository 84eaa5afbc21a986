// Stand-in for the host SDK's plane value: an origin and three orthonormal axes.
using System;

namespace Rhino.Geometry
{
  public struct Plane
  {
    public Point3d Origin;
    public Vector3d XAxis, YAxis, ZAxis;

    /// <summary>A plane through origin; the X axis along xDirection, the Y axis in the plane of both directions.</summary>
    public Plane(Point3d origin, Vector3d xDirection, Vector3d yDirection)
    {
      Origin = origin;
      XAxis = xDirection;
      XAxis.Unitize();
      YAxis = yDirection - XAxis * (yDirection * XAxis);
      YAxis.Unitize();
      ZAxis = Vector3d.CrossProduct(XAxis, YAxis);
      ZAxis.Unitize();
    }

    public Plane(Plane other) => this = other;

    /// <summary>A plane through origin square to normal.</summary>
    public Plane(Point3d origin, Vector3d normal)
    {
      Origin = origin;
      ZAxis = normal;
      ZAxis.Unitize();
      XAxis = Math.Abs(ZAxis.Z) < 0.9 ? Vector3d.CrossProduct(Vector3d.ZAxis, ZAxis) : Vector3d.CrossProduct(ZAxis, Vector3d.XAxis);
      if (Math.Abs(ZAxis.Z) >= 0.9)
        XAxis = Vector3d.CrossProduct(Vector3d.YAxis, ZAxis);
      XAxis.Unitize();
      YAxis = Vector3d.CrossProduct(ZAxis, XAxis);
    }

    /// <summary>Turns the plane about the axis through the centre.</summary>
    public bool Rotate(double angle, Vector3d axis, Point3d centerOfRotation) => Transform(Geometry.Transform.Rotation(angle, axis, centerOfRotation));


    public static Plane WorldXY => new Plane(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis);
    public static Plane Unset => new Plane { Origin = Point3d.Unset };

    public bool IsValid => Origin.IsValid && XAxis.Length > 0 && YAxis.Length > 0 && ZAxis.Length > 0;

    public Vector3d Normal => ZAxis;

    public Point3d PointAt(double u, double v) => Origin + XAxis * u + YAxis * v;

    public double OriginX { get => Origin.X; set => Origin.X = value; }
    public double OriginY { get => Origin.Y; set => Origin.Y = value; }
    public double OriginZ { get => Origin.Z; set => Origin.Z = value; }

    public bool Translate(Vector3d delta)
    {
      Origin += delta;
      return true;
    }

    /// <summary>Swaps the X and Y axes, turning the normal round.</summary>
    public void Flip()
    {
      var x = XAxis;
      XAxis = YAxis;
      YAxis = x;
      ZAxis = -ZAxis;
    }

    public static PlaneFitResult FitPlaneToPoints(System.Collections.Generic.IEnumerable<Point3d> points, out Plane plane) => FitPlaneToPoints(points, out plane, out _);

    /// <summary>
    /// The least-squares plane through the centroid (normal along the points' least spread); Inconclusive
    /// when the points lie on one line, Failure for fewer than three distinct points.
    /// </summary>
    public static PlaneFitResult FitPlaneToPoints(System.Collections.Generic.IEnumerable<Point3d> points, out Plane plane, out double maximumDeviation)
    {
      plane = Unset;
      maximumDeviation = RhinoMath.UnsetValue;
      var list = new System.Collections.Generic.List<Point3d>(points);
      if (list.Count < 3 || !PrincipalAxes(list, out var centroid, out var axes, out var spread) || spread[0] <= 0)
        return PlaneFitResult.Failure;
      plane = new Plane(centroid, axes[0], axes[1]);
      var fitted = plane;
      maximumDeviation = 0;
      foreach (var p in list)
        maximumDeviation = Math.Max(maximumDeviation, Math.Abs(fitted.DistanceTo(p)));
      return spread[1] <= RhinoMath.SqrtEpsilon * spread[0] ? PlaneFitResult.Inconclusive : PlaneFitResult.Success;
    }

    /// <summary>The centroid, and the unit axes of the points' spread (eigenvectors of their covariance by Jacobi turns), most spread first.</summary>
    internal static bool PrincipalAxes(System.Collections.Generic.IList<Point3d> points, out Point3d centroid, out Vector3d[] axes, out double[] spread)
    {
      centroid = Point3d.Unset;
      axes = null;
      spread = null;
      if (points.Count == 0)
        return false;
      double cx = 0, cy = 0, cz = 0;
      foreach (var p in points) { cx += p.X; cy += p.Y; cz += p.Z; }
      centroid = new Point3d(cx / points.Count, cy / points.Count, cz / points.Count);
      var a = new double[3, 3];
      foreach (var p in points)
      {
        var d = new[] { p.X - centroid.X, p.Y - centroid.Y, p.Z - centroid.Z };
        for (int i = 0; i < 3; i++)
          for (int j = 0; j < 3; j++)
            a[i, j] += d[i] * d[j];
      }
      var v = new double[3, 3] { { 1, 0, 0 }, { 0, 1, 0 }, { 0, 0, 1 } };
      for (int sweep = 0; sweep < 50; sweep++)
      {
        double off = Math.Abs(a[0, 1]) + Math.Abs(a[0, 2]) + Math.Abs(a[1, 2]);
        if (off <= 1e-30)
          break;
        for (int p = 0; p < 2; p++)
          for (int q = p + 1; q < 3; q++)
          {
            if (a[p, q] == 0)
              continue;
            double theta = (a[q, q] - a[p, p]) / (2 * a[p, q]);
            double t = Math.Sign(theta == 0 ? 1 : theta) / (Math.Abs(theta) + Math.Sqrt(theta * theta + 1));
            double c = 1 / Math.Sqrt(t * t + 1), s = t * c;
            for (int k = 0; k < 3; k++)
            {
              double akp = a[k, p], akq = a[k, q];
              a[k, p] = c * akp - s * akq;
              a[k, q] = s * akp + c * akq;
            }
            for (int k = 0; k < 3; k++)
            {
              double apk = a[p, k], aqk = a[q, k];
              a[p, k] = c * apk - s * aqk;
              a[q, k] = s * apk + c * aqk;
            }
            for (int k = 0; k < 3; k++)
            {
              double vkp = v[k, p], vkq = v[k, q];
              v[k, p] = c * vkp - s * vkq;
              v[k, q] = s * vkp + c * vkq;
            }
          }
      }
      var order = new System.Collections.Generic.List<int> { 0, 1, 2 };
      var eigen = new[] { a[0, 0], a[1, 1], a[2, 2] };
      order.Sort((i, j) => eigen[j].CompareTo(eigen[i]));
      axes = new Vector3d[3];
      spread = new double[3];
      for (int k = 0; k < 3; k++)
      {
        axes[k] = new Vector3d(v[0, order[k]], v[1, order[k]], v[2, order[k]]);
        spread[k] = Math.Max(0, eigen[order[k]]);
      }
      return true;
    }

    public override string ToString() => $"O({Origin}) Z({ZAxis})";

    /// <summary>The plane coordinates of the point's projection onto the plane.</summary>
    public bool ClosestParameter(Point3d testPoint, out double s, out double t)
    {
      var d = testPoint - Origin;
      s = d * XAxis;
      t = d * YAxis;
      return IsValid;
    }

    /// <summary>The point's coordinates along the plane's axes, measured from its origin.</summary>
    public bool RemapToPlaneSpace(Point3d ptSample, out Point3d ptPlane)
    {
      var d = ptSample - Origin;
      ptPlane = new Point3d(d * XAxis, d * YAxis, d * ZAxis);
      return IsValid;
    }

    /// <summary>Moves the origin and turns the axes (kept unit length) with the transform.</summary>
    public bool Transform(Transform xform)
    {
      var x = Origin + XAxis;
      var y = Origin + YAxis;
      var z = Origin + ZAxis;
      Origin = xform * Origin;
      XAxis = xform * x - Origin;
      YAxis = xform * y - Origin;
      ZAxis = xform * z - Origin;
      return XAxis.Unitize() && YAxis.Unitize() && ZAxis.Unitize();
    }

    public static Plane WorldYZ => new Plane(Point3d.Origin, Vector3d.YAxis, Vector3d.ZAxis);

    public static bool operator ==(Plane a, Plane b) => a.Origin == b.Origin && a.XAxis == b.XAxis && a.YAxis == b.YAxis && a.ZAxis == b.ZAxis;

    public static bool operator !=(Plane a, Plane b) => !(a == b);

    public override bool Equals(object obj) => obj is Plane p && p == this;

    public override int GetHashCode() => Origin.GetHashCode() ^ ZAxis.GetHashCode();

    public Point3d PointAt(double u, double v, double w) => Origin + XAxis * u + YAxis * v + ZAxis * w;

    public Point3d ClosestPoint(Point3d testPoint) => testPoint - ZAxis * ((testPoint - Origin) * ZAxis);

    /// <summary>The plane through three points: origin, a point on the X axis, a point in the plane.</summary>
    public Plane(Point3d origin, Point3d xPoint, Point3d yPoint) : this(origin, xPoint - origin, yPoint - origin)
    {
      if (ZAxis.Length == 0 || double.IsNaN(ZAxis.X))
        this = Unset;
    }
  
    /// <summary>Signed distance along the normal (positive above the plane).</summary>
    public double DistanceTo(Point3d testPoint) => (testPoint - Origin) * ZAxis / ZAxis.Length;
  }
}
