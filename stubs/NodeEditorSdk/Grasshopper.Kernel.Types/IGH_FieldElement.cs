// Stand-in for the node editor's field element: one force formula over space that a field sums.
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
  public interface IGH_FieldElement
  {
    /// <summary>The element's force at a point; Vector3d.Unset where it is not defined.</summary>
    Vector3d Force(Point3d location);
  }
}
