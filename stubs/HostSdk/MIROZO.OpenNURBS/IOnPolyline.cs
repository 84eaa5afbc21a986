// Stand-in for the host SDK's legacy wrapper interface: a polyline, the array of its points.
namespace MIROZO.OpenNURBS
{
  public interface IOnPolyline : IArrayOn3dPoint
  {
  }
}
