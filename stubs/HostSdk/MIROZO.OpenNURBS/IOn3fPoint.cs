// Stand-in for the host SDK's legacy wrapper interface: a point of three floats.
namespace MIROZO.OpenNURBS
{
  public interface IOn3fPoint
  {
    float x { get; }
    float y { get; }
    float z { get; }
  }
}
