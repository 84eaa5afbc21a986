// Stand-in for the host SDK's ordinate dimension panel (its text; the flag says whether it makes a dimension or edits one).
namespace Rhino.UI.Controls
{
  public class OrdinateDimensionPanel : AnnotationPanel
  {
    public OrdinateDimensionPanel(bool create) { }
  }
}
