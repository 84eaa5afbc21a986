// Stand-in for the host SDK's legacy wrapper brep: it holds a copy of the current SDK's brep
// (Rhino.Runtime.Interop converts both ways).
using Rhino.Geometry;

namespace MIROZO.OpenNURBS
{
  public class OnBrep : IOnBrep
  {
    internal readonly Brep m_brep;

    internal OnBrep(Brep brep) { m_brep = brep; }
  }
}
