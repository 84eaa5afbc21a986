// Stand-in for the node editor's transform fragment: one step of a compound transform, as a matrix.
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types.Transforms
{
  public interface ITransform
  {
    Transform ToMatrix();

    ITransform Duplicate();
  }
}
