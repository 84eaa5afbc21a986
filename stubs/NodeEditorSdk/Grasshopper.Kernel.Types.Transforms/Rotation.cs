// Stand-in for the node editor's rotation fragment: an angle about an axis through a centre, or the turn that
// takes one direction onto another.
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types.Transforms
{
  public class Rotation : ITransform
  {
    private readonly Transform m_xform;

    private Rotation(Transform xform) { m_xform = xform; }

    public Rotation(Point3d center, Vector3d axis, double angle) { m_xform = Transform.Rotation(angle, axis, center); }

    public Rotation(Point3d center, Vector3d fromDirection, Vector3d toDirection) { m_xform = Transform.Rotation(fromDirection, toDirection, center); }

    public Transform ToMatrix() => m_xform;

    public ITransform Duplicate() => new Rotation(m_xform);
  }
}
