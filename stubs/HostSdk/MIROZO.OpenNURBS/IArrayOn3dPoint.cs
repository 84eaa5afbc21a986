// Stand-in for the host SDK's legacy wrapper interface: an array of points.
namespace MIROZO.OpenNURBS
{
  public interface IArrayOn3dPoint
  {
    long Count();
    IOn3dPoint get_Item(int index);
    double get_X(int index);
    double get_Y(int index);
    double get_Z(int index);
  }
}
