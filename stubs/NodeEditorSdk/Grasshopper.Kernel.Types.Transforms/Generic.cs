// Stand-in for the node editor's generic transform fragment: any matrix.
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types.Transforms
{
  public class Generic : ITransform
  {
    private readonly Transform m_xform;

    public Generic(Transform xform) { m_xform = xform; }

    public Transform ToMatrix() => m_xform;

    public ITransform Duplicate() => new Generic(m_xform);
  }
}
