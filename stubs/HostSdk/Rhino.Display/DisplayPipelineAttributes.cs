// Stand-in for the host SDK's display attributes of a pipeline: what it draws, kept as set.
namespace Rhino.Display
{
  public class DisplayPipelineAttributes
  {
    public bool ShowSurfaceEdges { get; set; }
  }
}
