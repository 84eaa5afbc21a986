// Stand-in for the host SDK's leader panel (its text; the flags say what the host's panel shows besides).
namespace Rhino.UI.Controls
{
  public class RLeaderPanel : AnnotationPanel
  {
    public RLeaderPanel(bool allowCommandAutomation, bool allowClose) { }
  }
}
