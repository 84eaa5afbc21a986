// Stand-in for the host SDK's panel scroll area: scrolls its content, with no border, as the host's panels do.
using Eto.Forms;

namespace Rhino.UI.Controls
{
  public class RhinoPanelScrollable : Scrollable
  {
    public RhinoPanelScrollable()
    {
      Border = BorderType.None;
      ExpandContentWidth = true;
    }
  }
}
