// Stand-in for the host SDK's arrowhead picker: a drop-down of the arrowhead kinds (it draws no arrowheads here).
namespace Rhino.UI.Controls
{
  public class AnnotationArrowheadControl : Eto.Forms.EnumDropDown<DocObjects.DimensionStyle.ArrowType>
  {
  }
}
