// Stand-in for the host SDK's light: its kind, where it is, where it shines and how dark its shadows are (nothing is
// lit here: the host draws wireframes).
namespace Rhino.Geometry
{
  public class Light : GeometryBase
  {
    public LightStyle LightStyle { get; set; } = LightStyle.WorldPoint;

    public Point3d Location { get; set; }

    public Vector3d Direction { get; set; } = -Vector3d.ZAxis;

    public double ShadowIntensity { get; set; } = 1;

    public override bool Transform(Transform xform)
    {
      Location = xform * Location;
      Direction = xform * Direction;
      return true;
    }
  }
}
