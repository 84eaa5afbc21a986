// Stand-in for the node editor's canvas: the document it shows (nothing is drawn).
using Grasshopper.Kernel;

namespace Grasshopper.GUI.Canvas
{
  public class GH_Canvas
  {
    public GH_Document Document { get; set; }

    public GH_Viewport Viewport { get; } = new GH_Viewport();

    public IGH_DocumentObject ActiveObject { get; set; }

    public object ActiveInteraction { get; set; }

    public System.Windows.Forms.Cursor Cursor { get; set; }

    /// <summary>Alpha (0–255) of details that fade out when zoomed out.</summary>
    public static int ZoomFadeLow { get; set; } = 255;

    public static int ZoomFadeMedium { get; set; } = 255;

    public GH_Painter Painter { get; } = new GH_Painter();

    public void Invalidate() { }

    public void ScheduleRegen(int milliseconds) { }

    public void SetSmartTextRenderingHint() { }
  }
}
