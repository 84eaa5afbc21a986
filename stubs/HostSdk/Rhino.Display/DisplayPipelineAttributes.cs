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

    /// <summary>The width surface edges are drawn with, in pixels.</summary>
    public int SurfaceEdgeThickness { get; set; } = 1;

    /// <summary>The realtime renderer the display mode runs; empty for none.</summary>
    public System.Guid RealtimeDisplayId { get; internal set; }

    /// <summary>The display mode's name, and as shown (the host has no translations).</summary>
    public string EnglishName { get; set; } = "Wireframe";
    public string LocalName => EnglishName;

    /// <summary>What a draw is for: an ordinary frame, or a special pass.</summary>
    public enum ContextsForDraw
    {
      Unset = 0,
      Normal = 1,
      ViewCapture = 2,
      Preview = 3,
      Gumball = 4,
      ModelAndPageOverlay = 5,
    }

    /// <summary>What the current draw is for; the host's views draw ordinary frames.</summary>
    public ContextsForDraw ContextForDraw { get; set; } = ContextsForDraw.Normal;
  }
}
