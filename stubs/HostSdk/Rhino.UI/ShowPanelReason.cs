// Stand-in for the host SDK's reasons a panel is shown or hidden.
namespace Rhino.UI
{
  public enum ShowPanelReason
  {
    Show,
    ShowOnDeactivate,
    Hide,
    HideOnDeactivate
  }
}
