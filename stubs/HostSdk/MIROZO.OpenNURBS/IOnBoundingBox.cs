// Stand-in for the host SDK's legacy wrapper interface: a box of world-aligned corners.
namespace MIROZO.OpenNURBS
{
  public interface IOnBoundingBox
  {
    IOn3dPoint m_min { get; }
    IOn3dPoint m_max { get; }
  }
}
