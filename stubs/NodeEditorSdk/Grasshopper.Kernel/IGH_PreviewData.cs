// Stand-in for the node editor's interface of values that draw their own viewport preview (this host draws no
// viewports, so nothing calls it).
using Rhino.Geometry;

namespace Grasshopper.Kernel
{
  public interface IGH_PreviewData
  {
    BoundingBox ClippingBox { get; }
    void DrawViewportMeshes(GH_PreviewMeshArgs args);
    void DrawViewportWires(GH_PreviewWireArgs args);
  }
}
