// Stand-in for the host SDK's Eto application: the main window every dialog is owned by.
using Eto.Forms;

namespace Rhino.UI
{
  public static class RhinoEtoApp
  {
    static Window g_main_window;

    public static Window MainWindow => g_main_window ?? (g_main_window = new Form { Title = "Host" });

    /// <summary>The window a document properties page shows in: the host's main window here.</summary>
    public static Window DocumentPropertiesWindowForPage(OptionsDialogPage page) => MainWindow;
  }
}
