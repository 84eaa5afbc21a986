// Stand-in for the host SDK's legacy wrapper interface: a line from one point to another.
namespace MIROZO.OpenNURBS
{
  public interface IOnLine
  {
    IOn3dPoint from { get; }
    IOn3dPoint to { get; }
  }
}
