// Stand-in for the host SDK's label separator: a label followed by a line (the line draws nothing here).
namespace Rhino.UI.Controls
{
  public class LabelSeparator : Eto.Forms.Label
  {
    /// <summary>The colour of the separator's line.</summary>
    public Eto.Drawing.Color Color { get; set; }
  }
}
