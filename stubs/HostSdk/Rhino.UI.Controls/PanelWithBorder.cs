// Stand-in for the host SDK's bordered panel: a panel with a border of a thickness (not drawn here).
namespace Rhino.UI.Controls
{
  public class PanelWithBorder : Eto.Forms.Panel
  {
    public int BorderThickness { get; set; } = 1;

    public Eto.Drawing.Color BorderColor { get; set; } = Eto.Drawing.Colors.Black;
  }
}
