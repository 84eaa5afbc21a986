// Stand-in for the host SDK's realtime (progressive rendering) display mode of a view; no view here runs one.
namespace Rhino.Render
{
  public abstract class RealtimeDisplayMode
  {
    public bool Paused { get; set; }

    public bool Locked { get; set; }

    /// <summary>Whether the mode applies the post effects to its image.</summary>
    public bool PostEffectsOn { get; set; }
  }
}
