// Stand-in for the host SDK's legacy wrapper interface: a point array.
namespace MIROZO.OpenNURBS
{
  public interface IOn3dPointArray : IArrayOn3dPoint
  {
  }
}
