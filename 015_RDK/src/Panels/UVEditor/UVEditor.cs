/*
 * Hosts the UV editor as a form for one document. Construction with a nonzero serial builds the
 * view, gives it a new view model, starts the native back end with that view model's pointer, and
 * then activates the view so it lays itself out. Closing unhooks the view from selection
 * callbacks, tells native code the viewport is closing and releases the back end. Unloading
 * disposes the view.
 */
using System;

using Rhino;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Runtime;
using Rhino.UI;

using RDK_EtoUI;
using Rhino.Render;
using Rhino.Render.DataSources;

using Rhino.UI.Controls;
using System.Runtime.InteropServices;
using Eto.Forms;
using Rhino.Runtime.InteropWrappers;

namespace RDK.Panels.UVEditor
{
  [System.Runtime.InteropServices.Guid("EA67A723-9908-493F-9AFC-7FE02C4B0FC4")]
  public class UVEditor : RdkForm
  {
    private uint m_doc_serial_number;
    private RdkBackEnd m_back_end;
    private UVEditorView m_view;
    private bool m_is_closing = false;

    public bool IsClosing { get { return m_is_closing; } }

    public uint DocSerial { get { return m_doc_serial_number; } }
    /// <summary>
    /// Leaves the serial at zero, so no view or back end is created and the form has no content.
    /// </summary>
    public UVEditor()
    {
      this.MinimumSize = new Eto.Drawing.Size(300, 200);
      InitializeComponents();
      InitializeLayout();
      this.LoadComplete += OnLoadComplete;
      this.UnLoad += OnUnLoad;
    }

    public UVEditor(uint serialnumber)
    {
      this.MinimumSize = new Eto.Drawing.Size(300, 200);
      this.ShowInTaskbar = false;
      this.Title = Localization.LocalizeString("UV Editor", 422);

      if (serialnumber != 0)
      {
        m_doc_serial_number = serialnumber;
      }
      InitializeComponents();
      InitializeLayout();
      this.LoadComplete += OnLoadComplete;
      this.UnLoad += OnUnLoad;
    }

    private void InitializeComponents()
    {
      if (m_doc_serial_number != 0)
      {
        m_view = new UVEditorView(m_doc_serial_number);
        m_view.ViewModel =  new UVEditorViewModel();
        // The view model must be assigned before its CppPointer is handed to the native back end
        // and then to ViewModelActivated, which builds the view's layout.
        m_back_end = new RdkBackEnd(UnsafeNativeMethods.RdkInitializeUVEditorBackEnd(m_doc_serial_number, m_view.ViewModel.CppPointer));
        m_view.ViewModelActivated(m_view.ViewModel.CppPointer);
      }
    }
    private void InitializeLayout()
    {
      this.Content = m_view;
    }

    #region UI Event Handlers
    private void OnLoadComplete(object sender, EventArgs e)
    {

    }

    private void OnUnLoad(object sender, EventArgs e)
    {

    }
    private void RegisterControlEvents()
    {
    }

    private void UnRegisterControlEvents()
    {
    }

    #endregion

    #region Properties

    /// <summary>
    /// Taken from the Guid attribute on the class, so it is the same value on every run.
    /// </summary>
    public static Guid PanelId
    {
      get { return typeof(UVEditor).GUID; }
    }

#endregion

    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);
    }

    protected override void OnShown(EventArgs e)
    {
      base.OnShown(e);
    }

    protected override void OnUnLoad(EventArgs e)
    {
      base.OnUnLoad(e);
      // With a zero serial no view was created, so there is nothing to dispose.
      if (null != m_view && !(m_view.IsDisposed))
        m_view.Dispose();
    }

    protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
    {
      // The view leaves the static callback list first, so selection-count callbacks stop reaching
      // it.
      if (null != m_view)
        m_view.UnRegisterCallback();
      base.OnClosing(e);
      m_is_closing = true;

      UnsafeNativeMethods.MappingMeshEditor_OnCloseViewport(m_doc_serial_number);
      // The back end is set to null after disposal, so a second close does not dispose it again.
      if (null != m_back_end)
      {
        m_back_end.Dispose();
        m_back_end = null;
      }
    }

    /// <summary>
    /// Needs a view, which exists only when the form was built with a nonzero serial.
    /// </summary>
    public void OnSettingsChanged(int hint)
    {
      m_view.OnSettingsChanged(hint);
    }
  }
}
