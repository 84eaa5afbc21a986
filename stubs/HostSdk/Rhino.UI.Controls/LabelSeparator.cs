// Stand-in for the host SDK's label separator: a label followed by a line (the line draws nothing here).
namespace Rhino.UI.Controls
{
  public class LabelSeparator : Eto.Forms.Label
  {
  }
}
