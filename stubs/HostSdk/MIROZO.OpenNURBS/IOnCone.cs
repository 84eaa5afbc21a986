// Stand-in for the host SDK's legacy wrapper interface: a cone: its plane (apex at the origin), height and radius.
namespace MIROZO.OpenNURBS
{
  public interface IOnCone
  {
    IOnPlane plane { get; }
    double height { get; }
    double radius { get; }
  }
}
