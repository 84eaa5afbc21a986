// Stand-in for the node editor SDK's canvas viewport: zoom and visible area.
using System.Drawing;

namespace Grasshopper.GUI.Canvas
{
  public class GH_Viewport
  {
    public float Zoom { get; set; } = 1f;
    public float ZoomInverse => 1f / Zoom;
    internal RectangleF VisibleRegion { get; set; } = new RectangleF(-10000, -10000, 20000, 20000);

    /// <summary>True when the rectangle, grown by padding, meets the visible region.</summary>
    public bool IsVisible(ref RectangleF rec, float padding)
    {
      var r = RectangleF.Inflate(rec, padding, padding);
      return r.IntersectsWith(VisibleRegion);
    }
  }
}
