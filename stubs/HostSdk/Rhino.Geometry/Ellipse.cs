// Stand-in for the host SDK's ellipse value: a plane (origin at the centre) and its two radii.
namespace Rhino.Geometry
{
  public struct Ellipse
  {
    public Ellipse(Plane plane, double radius1, double radius2)
    {
      Plane = plane;
      Radius1 = radius1;
      Radius2 = radius2;
    }

    public Plane Plane { get; set; }

    public double Radius1 { get; set; }

    public double Radius2 { get; set; }

    /// <summary>An ellipse's curve is a NURBS form (kernel work): null, as a failed conversion.</summary>
    public NurbsCurve ToNurbsCurve() => null;
  }
}
