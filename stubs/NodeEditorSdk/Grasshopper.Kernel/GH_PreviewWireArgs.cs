// Stand-in for the node editor's arguments of a wire preview draw: the pipeline, colour and thickness to draw with
// (this host draws no viewports).
using System.Drawing;
using Rhino.Display;

namespace Grasshopper.Kernel
{
  public class GH_PreviewWireArgs
  {
    public DisplayPipeline Pipeline { get; }
    public Color Color { get; }
    public int Thickness { get; }
  }
}
