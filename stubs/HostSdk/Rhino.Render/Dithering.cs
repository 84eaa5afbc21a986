// Stand-in for the host SDK's dithering settings of a document's render settings: on or off, and how.
namespace Rhino.Render
{
  public class Dithering
  {
    public enum Methods
    {
      None = 0,
      SimpleNoise = 1,
      FloydSteinberg = 2,
    }

    public bool Enabled { get; set; }

    public Methods Method { get; set; } = Methods.FloydSteinberg;
  }
}
