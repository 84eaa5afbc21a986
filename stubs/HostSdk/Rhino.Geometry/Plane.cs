// Stand-in for the host SDK's plane: an origin and two unit axes (Z is their cross product).
namespace Rhino.Geometry
{
  public struct Plane
  {
    public Point3d Origin;
    public Vector3d XAxis;
    public Vector3d YAxis;

    public Point3d PointAt(double u, double v) => Origin + XAxis * u + YAxis * v;

    public bool Transform(Transform xform)
    {
      var x = Origin + XAxis;
      var y = Origin + YAxis;
      Origin = xform * Origin;
      XAxis = xform * x - Origin;
      YAxis = xform * y - Origin;
      return XAxis.Unitize() && YAxis.Unitize();
    }
  }
}
