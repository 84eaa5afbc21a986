// Stand-in for the host SDK's panel table layout: a table layout with the host's panel padding and spacing.
namespace Rhino.UI.Controls
{
  public class RhinoPanelTableLayout : Eto.Forms.TableLayout
  {
    public RhinoPanelTableLayout()
    {
      Padding = new Eto.Drawing.Padding(8);
      Spacing = new Eto.Drawing.Size(4, 4);
    }
  }
}
