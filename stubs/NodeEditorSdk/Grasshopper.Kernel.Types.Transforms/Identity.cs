// Stand-in for the node editor's identity transform fragment.
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types.Transforms
{
  public class Identity : ITransform
  {
    public Transform ToMatrix() => Transform.Identity;

    public ITransform Duplicate() => new Identity();
  }
}
