// Stand-in for the node editor's interface of objects that preview in the viewports (this host draws none).
using Rhino.Geometry;

namespace Grasshopper.Kernel
{
  public interface IGH_PreviewObject
  {
    bool Hidden { get; set; }
    bool IsPreviewCapable { get; }
    BoundingBox ClippingBox { get; }
    void DrawViewportMeshes(IGH_PreviewArgs args);
    void DrawViewportWires(IGH_PreviewArgs args);
  }
}
