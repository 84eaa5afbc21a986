using Eto.Forms;
using System;
using Rhino;
using Rhino.UI;
using System.Runtime.InteropServices;
using Rhino.Render.DataSources;
using RDK.Controls;
using Rhino.UI.Controls;

namespace RDK.Panels.Snapshots
{
  /// <summary>
  /// The Guid attribute gives the panel a fixed type id that the host uses to register and find it.
  /// </summary>
  [Guid("1013BD51-1D25-4796-90AA-583BD2629873")]
  public class SnapshotsPanel : Panel, IRhinoDocObserver, IPanel
  {
    private RdkBackEnd m_back_end;
    /// <summary>
    /// This stays zero when no serial number is supplied, and is passed unchanged to the native
    /// back end.
    /// </summary>
    private UInt32 m_doc_serial_number = 0;
    private SnapshotsPanelUI m_snapshost_ui;

    public SnapshotsPanel()
    {
      // Initialize the layout stuff of the panel.
      InitializeComponents();
      InitializeLayout();

      // Register to receive the LoadCompleted event so I can do stuff when I've finished loading.
      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;
    }
    public SnapshotsPanel(UInt32 serialnumber)
    {
      // A zero argument leaves the field at its default of zero.
      if (serialnumber != 0)
      {
        this.m_doc_serial_number = serialnumber;
      }

      // Initialize the layout stuff of the panel.
      InitializeComponents();
      InitializeLayout();

      // Register to receive the LoadCompleted event so I can do stuff when I've finished loading.
      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;
    }

    /// <summary>
    /// The UI must exist before the back end, because the back end is initialised with the view
    /// model's native pointer. The view model is activated only after the back end exists.
    /// </summary>
    private void InitializeComponents()
    {
      // Create ui.
      m_snapshost_ui = new SnapshotsPanelUI();

      // Create the back-end.
      m_back_end = new RdkBackEnd(UnsafeNativeMethods.RdkInitializeNamedItemBackEnd(m_doc_serial_number, m_snapshost_ui.ViewModel.CppPointer));

      // Pass the ui view model.
      m_snapshost_ui.ViewModelActivated();
    }

    void InitializeLayout()
    {
      TableLayout layout = new TableLayout
      {
        Rows = { new TableRow ("Snapshots") }
      };

      Content = layout;
    }

        public static Guid PanelId => typeof(SnapshotsPanel).GUID;
        public void RhinoDocClosed(RhinoDocObserverArgs e)
        {
        }
        public void ActiveRhinoDocChanged(RhinoDocObserverArgs e)
        {
        }

    private void OnLoadComplete(object sender, EventArgs e)
    {
    }

    void OnUnLoad(object sender, EventArgs e)
    {
    }

    void RegisterControlEvents()
    {
    }

    protected override void OnLoad(EventArgs e)
    {
      // Just to be sure...
      base.OnLoad(e);
    }
    protected override void OnShown(EventArgs e)
    {
      // Just to be sure...
      base.OnShown(e);
    }
    protected override void OnUnLoad(EventArgs e)
    {
      // Just to be sure...
      base.OnUnLoad(e);
    }

    void UnRegisterControlEvents()
    {
    }

        #region IPanel interface
        void IPanel.PanelShown(uint documentSerialNumber, ShowPanelReason reason)
        {
            // Hooking is guarded inside the UI, so repeated show calls subscribe only once.
            m_snapshost_ui.HookViewModel();
        }
        void IPanel.PanelHidden(uint documentSerialNumber, ShowPanelReason reason)
        {
            m_snapshost_ui.UnHookViewModel();
        }
        void IPanel.PanelClosing(uint documentSerialNumber, bool onCloseDocument)
        {
            // Unhook before disposing the back end, so that no data change events reach the
            // handler after the native store is released.
            m_snapshost_ui.UnHookViewModel();
            m_back_end.Dispose();
        }
        #endregion
    }
}
