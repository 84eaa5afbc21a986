// Stand-in for the node editor's orientation fragment: plane to plane.
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types.Transforms
{
  public class Orientation : ITransform
  {
    private readonly Plane m_from, m_to;

    public Orientation(Plane from, Plane to) { m_from = from; m_to = to; }

    public Transform ToMatrix() => Transform.PlaneToPlane(m_from, m_to);

    public ITransform Duplicate() => new Orientation(m_from, m_to);
  }
}
