// Stand-in for the host SDK's Windows Forms localization: the host runs in English, so a control's texts are already
// its local texts and stay as they are.
using System.Windows.Forms;

namespace RhinoWindows.WindowsLocalization
{
  public static class WinFormExtensions
  {
    public static void LocalizeControl(this Control control) { }

    public static void LocalizeForm(this Form form) { }
  }
}
