// Stand-in for the host SDK's legacy wrapper interface: a sphere: its equatorial plane and radius.
namespace MIROZO.OpenNURBS
{
  public interface IOnSphere
  {
    IOnPlane plane { get; }
    double radius { get; }
  }
}
