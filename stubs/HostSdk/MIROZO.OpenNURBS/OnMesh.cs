// Stand-in for the host SDK's legacy wrapper mesh: it holds a copy of the current SDK's mesh
// (Rhino.Runtime.Interop converts both ways).
using Rhino.Geometry;

namespace MIROZO.OpenNURBS
{
  public class OnMesh : IOnMesh
  {
    internal readonly Mesh m_mesh;

    internal OnMesh(Mesh mesh) { m_mesh = mesh; }
  }
}
