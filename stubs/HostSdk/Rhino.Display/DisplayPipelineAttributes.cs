// Stand-in for the host SDK's display attributes of a pipeline: what it draws, kept as set.
namespace Rhino.Display
{
  public class DisplayPipelineAttributes
  {
    public bool ShowSurfaceEdges { get; set; }

    /// <summary>The realtime renderer the display mode runs; none here.</summary>
    public System.Guid RealtimeDisplayId => System.Guid.Empty;
  }
}
