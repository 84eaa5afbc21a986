// Stand-in for the host SDK's realtime (progressive rendering) display mode of a view; a view in a display mode that runs
// one has one that keeps its states and renders nothing.
namespace Rhino.Render
{
  public abstract class RealtimeDisplayMode
  {
    public bool Paused { get; set; }

    public bool Locked { get; set; }

    /// <summary>Whether the mode applies the post effects to its image.</summary>
    public bool PostEffectsOn { get; set; }

    /// <summary>The host's realtime display: nothing renders here.</summary>
    internal sealed class NoRendering : RealtimeDisplayMode { }
  }
}
