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

    /// <summary>The host's icons by resource id (Assets.Rhino.Eto.Icons: the host has no image assets, so none is found).</summary>
    public static class Icons
    {
      public static Eto.Drawing.Icon TryGet(string resourceId, Eto.Drawing.Size size) => Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(resourceId, size);
    }
  }
}
