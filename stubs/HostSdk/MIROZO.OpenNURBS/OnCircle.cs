// Stand-in for the host SDK's legacy wrapper circle: a plane (origin at the centre) and a radius.
namespace MIROZO.OpenNURBS
{
  public class OnCircle : IOnCircle
  {
    public OnCircle(OnPlane plane, double radius)
    {
      this.plane = plane;
      this.radius = radius;
    }

    public IOnPlane plane { get; }
    public double radius { get; }
  }
}
