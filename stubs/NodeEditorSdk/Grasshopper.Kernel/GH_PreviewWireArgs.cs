// Stand-in for the node editor's arguments of a wire preview draw: the viewport, the pipeline, colour and thickness to
// draw with (this host draws no viewports).
using System.Drawing;
using Rhino.Display;

namespace Grasshopper.Kernel
{
  public class GH_PreviewWireArgs
  {
    public GH_PreviewWireArgs(RhinoViewport viewport, DisplayPipeline pipeline, Color color, int thickness)
    {
      Viewport = viewport;
      Pipeline = pipeline;
      Color = color;
      Thickness = thickness;
    }

    public RhinoViewport Viewport { get; }
    public DisplayPipeline Pipeline { get; }
    public Color Color { get; }
    public int Thickness { get; }
  }
}
