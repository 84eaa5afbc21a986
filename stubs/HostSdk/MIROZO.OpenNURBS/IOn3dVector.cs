// Stand-in for the host SDK's legacy wrapper interface: a vector of three doubles.
namespace MIROZO.OpenNURBS
{
  public interface IOn3dVector
  {
    double x { get; }
    double y { get; }
    double z { get; }
  }
}
