// Stand-in for the host SDK's NURBS surface: only the closed forms the stand-in makes (a sphere's exact
// rational form) are known; control-point work is kernel work and fails.
namespace Rhino.Geometry
{
  public class NurbsSurface : Surface
  {
    /// <summary>A surface from a network of curves is kernel work: null, as a failed call (error 0).</summary>
    public static NurbsSurface CreateNetworkSurface(System.Collections.Generic.IEnumerable<Curve> curves, int continuity, double edgeTolerance,
      double interiorTolerance, double angleTolerance, out int error)
    {
      error = 0;
      return null;
    }

    internal NurbsSurface(Sphere sphere) { Sphere = sphere; }

    /// <summary>The sphere this surface is the exact form of.</summary>
    internal Sphere? Sphere { get; }

    public bool TryGetSphere(out Sphere sphere)
    {
      sphere = Sphere ?? default;
      return Sphere.HasValue;
    }

    public override bool Transform(Transform xform) => false;

    public Collections.NurbsSurfacePointList Points { get; } = new Collections.NurbsSurfacePointList();

    public Collections.NurbsSurfaceKnotList KnotsU { get; } = new Collections.NurbsSurfaceKnotList();

    /// <summary>On a sphere's form: u is the longitude (0 to 2π), v the latitude (-π/2 to π/2).</summary>
    public override Point3d PointAt(double u, double v)
    {
      if (!TryGetSphere(out var s))
        return Point3d.Unset;
      return s.Center + new Vector3d(System.Math.Cos(v) * System.Math.Cos(u), System.Math.Cos(v) * System.Math.Sin(u), System.Math.Sin(v)) * s.Radius;
    }

    /// <summary>On a sphere's form: the outward unit normal at (u, v).</summary>
    public override Vector3d NormalAt(double u, double v)
    {
      if (!TryGetSphere(out var s))
        return Vector3d.Unset;
      return new Vector3d(System.Math.Cos(v) * System.Math.Cos(u), System.Math.Cos(v) * System.Math.Sin(u), System.Math.Sin(v));
    }

    /// <summary>On a sphere's form: the parameters of the point nearest testPoint; false at the centre or on other surfaces.</summary>
    public override bool ClosestPoint(Point3d testPoint, out double u, out double v)
    {
      u = v = RhinoMath.UnsetValue;
      if (!TryGetSphere(out var s))
        return false;
      var d = testPoint - s.Center;
      if (d.Length <= RhinoMath.ZeroTolerance)
        return false;
      u = System.Math.Atan2(d.Y, d.X);
      if (u < 0)
        u += 2 * System.Math.PI;
      v = System.Math.Asin(System.Math.Max(-1.0, System.Math.Min(1.0, d.Z / d.Length)));
      return true;
    }
  
    /// <summary>Ruled, fitted and interpolated surfaces are control-point work: they answer as failed calls.</summary>
    public static NurbsSurface CreateRuledSurface(Curve curveA, Curve curveB) => null;

    public static NurbsSurface CreateFromCorners(Point3d corner1, Point3d corner2, Point3d corner3, Point3d corner4) => null;

    public static NurbsSurface CreateFromPoints(System.Collections.Generic.IEnumerable<Point3d> points, int uCount, int vCount, int uDegree, int vDegree) => null;

    public static NurbsSurface CreateThroughPoints(System.Collections.Generic.IEnumerable<Point3d> points, int uCount, int vCount, int uDegree, int vDegree, bool uClosed, bool vClosed) => null;
  }
}
