// Stand-in for the node editor SDK's Eto window helpers.
using Eto.Forms;

namespace Grasshopper
{
  public static class EtoExtensions
  {
    /// <summary>A window over a full-screen host loses its owner; the headless host is never full screen.</summary>
    public static void ClearOwnerWhenFullScreen(Window window) { }

    /// <summary>The headless host shows no window: the result the form's own code set.</summary>
    public static System.Windows.Forms.DialogResult ShowDialog(System.Windows.Forms.Form form) => form.DialogResult;
  }
}
