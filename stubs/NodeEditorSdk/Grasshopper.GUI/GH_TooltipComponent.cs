// Stand-in for the node editor SDK's tooltip service of a WinForms control: asks its handlers to fill the tip.
using System.ComponentModel;
using System.Windows.Forms;

namespace Grasshopper.GUI
{
  public class GH_TooltipComponent : Component
  {
    public delegate void PopulateTooltipEventHandler(object sender, GH_TooltipDisplayEventArgs e);

    public event PopulateTooltipEventHandler PopulateTooltip;

    public object Tag { get; set; }

    public Control Target { get; set; }
  }
}
