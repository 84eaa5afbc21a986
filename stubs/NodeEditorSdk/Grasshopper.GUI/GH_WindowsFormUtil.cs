// Stand-in for the node editor SDK's Windows Forms helpers.
using System.Windows.Forms;

namespace Grasshopper.GUI
{
  public static class GH_WindowsFormUtil
  {
    public static void CenterFormOnCursor(Form form, bool limitToScreen)
    {
      form.StartPosition = FormStartPosition.Manual;
      var p = Cursor.Position;
      form.Left = p.X - form.Width / 2;
      form.Top = p.Y - form.Height / 2;
    }
  }
}
