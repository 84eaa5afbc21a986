// Stand-in for the node editor's viewport preview arguments; the stand-in draws no viewports, so nothing calls a preview.
using System.Drawing;
using Rhino.Display;

namespace Grasshopper.Kernel
{
  public interface IGH_PreviewArgs
  {
    DisplayPipeline Display { get; }
    RhinoViewport Viewport { get; }
    Color WireColour { get; }
    Color WireColour_Selected { get; }
    int DefaultCurveThickness { get; }
  }
}
