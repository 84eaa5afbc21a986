// Stand-in for the host SDK's radial dimension panel (its text; the flag says whether it makes a dimension or edits one).
namespace Rhino.UI.Controls
{
  public class RadialDimensionPanel : AnnotationPanel
  {
    public RadialDimensionPanel(bool create) { }
  }
}
