// Stand-in for the host SDK's angular dimension panel (its text; the flag says whether it makes a dimension or edits one).
namespace Rhino.UI.Controls
{
  public class AngularDimensionPanel : AnnotationPanel
  {
    public AngularDimensionPanel(bool create) { }
  }
}
