// Stand-in for the host SDK's legacy wrapper interface: an ellipse: its plane and its two radii (0, 1).
namespace MIROZO.OpenNURBS
{
  public interface IOnEllipse
  {
    IOnPlane plane { get; }
    double get_radius(int index);
  }
}
