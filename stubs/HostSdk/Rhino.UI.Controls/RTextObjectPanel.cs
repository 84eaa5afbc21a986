// Stand-in for the host SDK's text object panel: the text panel of a text made into geometry.
namespace Rhino.UI.Controls
{
  public class RTextObjectPanel : RTextPanel
  {
    public RTextObjectPanel(bool allowCommandAutomation, bool allowClose, bool showTextObjectUI) : base(allowCommandAutomation, allowClose, showTextObjectUI) { }
  }
}
