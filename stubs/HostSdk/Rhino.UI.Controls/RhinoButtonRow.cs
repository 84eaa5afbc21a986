// Stand-in for the host SDK's row of buttons: buttons side by side, added in order; a button made from an image has
// its tool tip as its text here, as the image is not drawn.
using Eto.Forms;

namespace Rhino.UI.Controls
{
  public class RhinoButtonRow : Panel
  {
    readonly StackLayout m_row = new StackLayout { Orientation = Orientation.Horizontal, Spacing = 4 };

    public RhinoButtonRow() { Content = m_row; }

    public Button AddButton(Button button)
    {
      m_row.Items.Add(button);
      return button;
    }

    /// <summary>A button showing the host's image of that resource id (none here), with the tool tip.</summary>
    public Button AddButton(string imageResourceId, string toolTip) => AddButton(new Button { Text = toolTip, ToolTip = toolTip });
  }
}
