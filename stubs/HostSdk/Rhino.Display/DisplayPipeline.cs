// Stand-in for the host SDK's display pipeline: the viewport being drawn, and the events raised around each object.
// This host draws nothing itself, so there is nothing pending to flush.
using System;

namespace Rhino.Display
{
  public class DisplayPipeline
  {
    internal DisplayPipeline(RhinoViewport viewport) { Viewport = viewport; }

    public RhinoViewport Viewport { get; }

    public static event EventHandler<DrawObjectEventArgs> PreDrawObject;

    public static event EventHandler<DrawObjectEventArgs> PostDrawObject;

    internal static void OnPreDrawObject(DrawObjectEventArgs e) => PreDrawObject?.Invoke(null, e);

    internal static void OnPostDrawObject(DrawObjectEventArgs e) => PostDrawObject?.Invoke(null, e);

    public void Flush() { }
  }
}
