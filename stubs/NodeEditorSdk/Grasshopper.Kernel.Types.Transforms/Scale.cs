// Stand-in for the node editor's scale fragment: uniform about a point, or per axis of a plane.
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types.Transforms
{
  public class Scale : ITransform
  {
    private readonly Transform m_xform;

    private Scale(Transform xform) { m_xform = xform; }

    public Scale(Point3d anchor, double factor) { m_xform = Transform.Scale(anchor, factor); }

    public Scale(Plane plane, double factor) : this(plane, factor, factor, factor) { }

    public Scale(Plane plane, double x, double y, double z) { m_xform = Transform.Scale(plane, x, y, z); }

    public Transform ToMatrix() => m_xform;

    public ITransform Duplicate() => new Scale(m_xform);
  }
}
