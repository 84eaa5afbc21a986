// Stand-in for the host SDK's legacy wrapper interface: a torus: its plane and two radii.
namespace MIROZO.OpenNURBS
{
  public interface IOnTorus
  {
    IOnPlane plane { get; }
    double major_radius { get; }
    double minor_radius { get; }
  }
}
