// Stand-in for the node editor SDK's font picker window: headless, the user picks nothing (null).
using System.Drawing;
using System.Windows.Forms;

namespace Grasshopper.GUI
{
  public static class GH_FontPicker
  {
    public static Font ShowFontPickerWindow(Font font, Form owner) => null;
  }
}
