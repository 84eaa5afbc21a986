// Stand-in for the host SDK's legacy wrapper interface: a point of three doubles.
namespace MIROZO.OpenNURBS
{
  public interface IOn3dPoint
  {
    double x { get; }
    double y { get; }
    double z { get; }
  }
}
