// Stand-in for the host SDK's mesh unwrapper: unwrapping is the mesh kernel's work, so it fails here, as the host answers then.
using System.Collections.Generic;

namespace Rhino.Geometry
{
  public class MeshUnwrapper
  {
    readonly List<Mesh> m_meshes;

    public MeshUnwrapper(IEnumerable<Mesh> meshes)
    {
      m_meshes = new List<Mesh>(meshes);
    }

    /// <summary>False: the meshes are left as they are.</summary>
    public bool Unwrap(MeshUnwrapMethod method) => false;
  }
}
