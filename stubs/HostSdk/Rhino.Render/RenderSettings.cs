// Stand-in for the host SDK's render settings of a document: kept as set.
namespace Rhino.Render
{
  public class RenderSettings
  {
    public bool TransparentBackground { get; set; }

    /// <summary>Dots per inch of rendered and captured images.</summary>
    public double ImageDpi { get; set; } = 72;
  }
}
