// Stand-in for the host SDK's sun: a document's sun light, on or off. Where this computer is is not known here (no
// location service), so "here" is latitude 0, longitude 0.
namespace Rhino.Render
{
  public class Sun : RenderContent
  {
    internal Sun() { }

    public bool Enabled { get; set; }

    public static void Here(out double latitude, out double longitude)
    {
      latitude = 0;
      longitude = 0;
    }
  }
}
