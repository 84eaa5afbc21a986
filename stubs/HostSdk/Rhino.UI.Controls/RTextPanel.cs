// Stand-in for the host SDK's text panel (its text; the flags say what the host's panel shows besides).
namespace Rhino.UI.Controls
{
  public class RTextPanel : AnnotationPanel
  {
    public RTextPanel(bool allowCommandAutomation, bool allowClose, bool showTextObjectUI) { }
  }
}
