// Stand-in for the host SDK's label aligned with the controls beside it (it draws nothing here).
namespace Rhino.UI.Controls
{
  public class StaticAlignedLabel : Eto.Forms.Label
  {
  }
}
