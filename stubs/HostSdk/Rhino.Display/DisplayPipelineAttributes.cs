// Stand-in for the host SDK's display mode attributes: the point size and style a display mode draws with, and what else it
// draws, kept as set.
namespace Rhino.Display
{
  public class DisplayPipelineAttributes
  {
    public float PointRadius { get; set; } = 3;

    public PointStyle PointStyle { get; set; } = PointStyle.ControlPoint;

    /// <summary>The colour objects are drawn with.</summary>
    public System.Drawing.Color ObjectColor { get; set; } = System.Drawing.Color.Black;

    public bool ShowSurfaceEdges { get; set; }

    /// <summary>The width curves are drawn with, in pixels.</summary>
    public int CurveThickness { get; set; } = 1;

    /// <summary>The realtime renderer the display mode runs; none here.</summary>
    public System.Guid RealtimeDisplayId => System.Guid.Empty;
  }
}
