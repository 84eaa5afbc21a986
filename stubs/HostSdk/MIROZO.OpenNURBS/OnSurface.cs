// Stand-in for the host SDK's legacy wrapper surface: it holds a copy of the current SDK's surface
// (Rhino.Runtime.Interop converts both ways).
using Rhino.Geometry;

namespace MIROZO.OpenNURBS
{
  public class OnSurface : IOnSurface
  {
    internal readonly Surface m_surface;

    internal OnSurface(Surface surface) { m_surface = surface; }
  }
}
