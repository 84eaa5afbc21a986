// Stand-in for the host SDK's linear dimension panel (its text; the flag says whether it makes a dimension or edits one).
namespace Rhino.UI.Controls
{
  public class LinearDimensionPanel : AnnotationPanel
  {
    public LinearDimensionPanel(bool create) { }
  }
}
