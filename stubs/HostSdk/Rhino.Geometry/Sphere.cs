// Stand-in for the host SDK's sphere value.
namespace Rhino.Geometry
{
  public struct Sphere
  {
    public Point3d Center;
    public double Radius;

    public Sphere(Point3d center, double radius) { Center = center; Radius = radius; }

    public bool IsValid => Center.IsValid && RhinoMath.IsValidDouble(Radius) && Radius > 0;

    /// <summary>The sphere's exact rational form: a surface that knows the sphere it represents.</summary>
    public NurbsSurface ToNurbsSurface() => IsValid ? new NurbsSurface(this) : null;
  }
}
