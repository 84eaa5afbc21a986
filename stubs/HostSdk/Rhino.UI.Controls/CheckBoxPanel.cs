// Stand-in for the host SDK's check box panel: a check box centred in a panel (for a grid cell).
namespace Rhino.UI.Controls
{
  public class CheckBoxPanel : Eto.Forms.Panel
  {
    public CheckBoxPanel()
    {
      Content = CheckBox;
    }

    public Eto.Forms.CheckBox CheckBox { get; } = new Eto.Forms.CheckBox();
  }
}
