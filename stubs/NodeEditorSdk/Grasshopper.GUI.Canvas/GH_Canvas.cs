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
    public static float ZoomFadeLow { get; set; } = 255f;

    public void Invalidate() { }

    public void ScheduleRegen(int milliseconds) { }

    public void SetSmartTextRenderingHint() { }
  }
}
