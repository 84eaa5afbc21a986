// Stand-in for the host SDK's mesh n-gon list: this host's meshes keep no n-gons, so it is empty.
namespace Rhino.Geometry.Collections
{
  public class MeshNgonList
  {
    public int Count => 0;

    /// <summary>No n-gon is kept: every index answers null.</summary>
    public MeshNgon this[int index] => null;
  }
}
