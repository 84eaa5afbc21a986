// Stand-in for the node editor's translation fragment.
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types.Transforms
{
  public class Translation : ITransform
  {
    private readonly Vector3d m_motion;

    public Translation(Vector3d motion) { m_motion = motion; }

    public Transform ToMatrix() => Transform.Translation(m_motion);

    public ITransform Duplicate() => new Translation(m_motion);
  }
}
