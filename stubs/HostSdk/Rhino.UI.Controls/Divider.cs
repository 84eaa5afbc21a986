// Stand-in for the host SDK's divider: a line between parts of a panel, in its colour (it draws nothing here).
namespace Rhino.UI.Controls
{
  public class Divider : Eto.Forms.Drawable
  {
    public Eto.Drawing.Color Color { get; set; }

    /// <summary>Whether the line is horizontal whatever the divider's shape.</summary>
    public bool ForceHorizontalLine { get; set; }
  }
}
