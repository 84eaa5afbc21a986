// Stand-in for the host SDK's legacy wrapper interface: a circle: its plane (origin at the centre) and radius.
namespace MIROZO.OpenNURBS
{
  public interface IOnCircle
  {
    IOnPlane plane { get; }
    double radius { get; }
  }
}
