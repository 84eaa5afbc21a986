// Stand-in for the node editor's projection fragment: straight onto a plane.
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types.Transforms
{
  public class Projection : ITransform
  {
    private readonly Plane m_plane;

    public Projection(Plane plane) { m_plane = plane; }

    public Transform ToMatrix() => Transform.PlanarProjection(m_plane);

    public ITransform Duplicate() => new Projection(m_plane);
  }
}
