// Stand-in for the host SDK's control grid: an Eto container that holds its item controls, each in a cell of
// ItemSize (headless, nothing is laid out or drawn).
using System.Collections.ObjectModel;
using Eto.Drawing;
using Eto.Forms;

namespace Rhino.UI.Controls
{
  public class ControlGridLayout : Panel
  {
    public Size ItemSize { get; set; }

    public Collection<Control> Items { get; } = new Collection<Control>();
  }
}
