// Stand-in for the host SDK's table layout of properties pages: a table with the host's page spacing.
namespace Rhino.UI.Controls
{
  public class RhinoPropertiesPageTableLayout : Eto.Forms.TableLayout
  {
    public RhinoPropertiesPageTableLayout()
    {
      Padding = new Eto.Drawing.Padding(8);
      Spacing = new Eto.Drawing.Size(5, 5);
    }
  }
}
