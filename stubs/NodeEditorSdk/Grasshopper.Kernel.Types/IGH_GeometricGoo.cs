// Stand-in for the node editor's geometric goo interface: a goo that holds geometry and knows its bounding box.
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
  public interface IGH_GeometricGoo : IGH_Goo
  {
    BoundingBox Boundingbox { get; }
  }
}
