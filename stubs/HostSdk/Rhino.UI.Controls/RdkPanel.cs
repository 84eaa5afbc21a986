// Stand-in for the host SDK's rendering-kit panel: an Eto panel for one document that the host's panel calls
// (IPanel) reach as PanelShow, HideEditor and DisposeEditor; it knows where its dock bar is docked.
namespace Rhino.UI.Controls
{
  public class RdkPanel : Eto.Forms.Panel, IPanel
  {
    public RdkPanel() { }

    public RdkPanel(uint documentSerialNumber)
    {
      m_doc_serial_number = documentSerialNumber;
    }

    /// <summary>The document the panel shows.</summary>
    protected uint m_doc_serial_number;

    /// <summary>Where the panel's dock bar is docked (a panel here is docked on the right).</summary>
    public DockLocation DockLocation { get; set; } = DockLocation.Right;

    public virtual void DockLocationChanged() { }

    public virtual void PanelShow(uint documentSerialNumber) { }

    public virtual void HideEditor(uint documentSerialNumber) { }

    public virtual void DisposeEditor() { }

    void IPanel.PanelShown(uint documentSerialNumber, ShowPanelReason reason) => PanelShow(documentSerialNumber);

    void IPanel.PanelHidden(uint documentSerialNumber, ShowPanelReason reason) => HideEditor(documentSerialNumber);

    void IPanel.PanelClosing(uint documentSerialNumber, bool onCloseDocument) => DisposeEditor();
  }
}
