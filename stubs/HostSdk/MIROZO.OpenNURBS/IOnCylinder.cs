// Stand-in for the host SDK's legacy wrapper interface: a cylinder: its base circle and its two heights (0, 1).
namespace MIROZO.OpenNURBS
{
  public interface IOnCylinder
  {
    IOnCircle circle { get; }
    double get_height(int index);
  }
}
