using System.Windows.Forms;

namespace Rhino.UI.Controls
{
  /// <summary>
  /// Provides a non-flickering TreeView control
  /// </summary>
  internal class FlickerFreeTreeView : TreeView
  {
    protected override void WndProc(ref Message m)
    {
      // Swallowing WM_ERASEBKGND skips the background erase that precedes each repaint
      // and causes flicker.
      if (Toolbars.RhInteropServices.WM_ERASEBKGND == m.Msg)
      {
        //Message reveived to erase the background, we are double
        //buffering our tree, no need to erase the background,
        //thus reducing the flicker.
        m.Msg = 0;
        return;
      }

      //pass the message to base WndProc
      base.WndProc(ref m);
    }
  }
}
