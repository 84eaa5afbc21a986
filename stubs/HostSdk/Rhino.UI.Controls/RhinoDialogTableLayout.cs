// Stand-in for the host SDK's table layout with the host's dialog spacing; dynamic or fixed rows are alike here.
namespace Rhino.UI.Controls
{
  public class RhinoDialogTableLayout : Eto.Forms.TableLayout
  {
    public RhinoDialogTableLayout(bool isDynamic) { }
  }
}
