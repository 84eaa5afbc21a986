// Stand-in for the host SDK's sun: where this computer is is not known here (no location service), so "here" is
// latitude 0, longitude 0.
namespace Rhino.Render
{
  public static class Sun
  {
    public static void Here(out double latitude, out double longitude)
    {
      latitude = 0;
      longitude = 0;
    }
  }
}
