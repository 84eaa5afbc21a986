// Stand-in for the host SDK's legacy wrapper interface: a vector of three floats.
namespace MIROZO.OpenNURBS
{
  public interface IOn3fVector
  {
    float x { get; }
    float y { get; }
    float z { get; }
  }
}
