// Stand-in for the host SDK's legacy wrapper interface: a box: its plane and sizes along the plane's axes.
namespace MIROZO.OpenNURBS
{
  public interface IOnBox
  {
    IOnPlane plane { get; }
    IOnInterval dx { get; }
    IOnInterval dy { get; }
    IOnInterval dz { get; }
  }
}
