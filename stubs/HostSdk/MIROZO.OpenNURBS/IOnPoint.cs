// Stand-in for the host SDK's legacy wrapper interface: a point object.
namespace MIROZO.OpenNURBS
{
  public interface IOnPoint
  {
    IOn3dPoint point { get; }
  }
}
