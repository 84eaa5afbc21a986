// Stand-in for the host SDK's row of buttons: buttons side by side, added in order; a button made from an image has
// its tool tip as its text here, as the image is not drawn.
using Eto.Forms;

namespace Rhino.UI.Controls
{
  public class RhinoButtonRow : StackLayout
  {
    public RhinoButtonRow()
    {
      Orientation = Orientation.Horizontal;
      Spacing = 4;
    }

    public Button AddButton(Button button)
    {
      Items.Add(button);
      return button;
    }

    /// <summary>A button with the tool tip (its image is bound later).</summary>
    public Button AddButton(string toolTip) => AddButton(new Button { Text = toolTip, ToolTip = toolTip });

    /// <summary>A button showing the host's image of that resource id (none here), with the tool tip.</summary>
    public Button AddButton(string imageResourceId, string toolTip) => AddButton(toolTip);

    public Button AddButton(Eto.Drawing.Image image, string toolTip) => AddButton(new Button { Image = image, Text = toolTip, ToolTip = toolTip });
  }
}
