// Stand-in for the host SDK's panel interface: the host tells a panel it is shown, hidden and closing.
namespace Rhino.UI
{
  public interface IPanel
  {
    void PanelShown(uint documentSerialNumber, ShowPanelReason reason);

    void PanelHidden(uint documentSerialNumber, ShowPanelReason reason);

    void PanelClosing(uint documentSerialNumber, bool onCloseDocument);
  }
}
