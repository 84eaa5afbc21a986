// Stand-in for the node editor SDK's WinForms panel that paints double-buffered.
using System.Windows.Forms;

namespace Grasshopper.GUI
{
  public class GH_DoubleBufferedPanel : Panel
  {
    public GH_DoubleBufferedPanel()
    {
      DoubleBuffered = true;
    }
  }
}
