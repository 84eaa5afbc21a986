// Stand-in for the host SDK's Windows application object: this host has no main window, so dialogs get no owner.
namespace RhinoWindows
{
  public static class RhinoWinApp
  {
    public static System.Windows.Forms.IWin32Window MainWindow => null;
  }
}
