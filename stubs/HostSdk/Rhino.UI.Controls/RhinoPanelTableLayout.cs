// Stand-in for the host SDK's table layout of panels: a table with the host's panel spacing.
namespace Rhino.UI.Controls
{
  public class RhinoPanelTableLayout : Eto.Forms.TableLayout
  {
    public RhinoPanelTableLayout()
    {
      Padding = new Eto.Drawing.Padding(4);
      Spacing = new Eto.Drawing.Size(4, 4);
    }
  }
}
