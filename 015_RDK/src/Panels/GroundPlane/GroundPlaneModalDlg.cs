/*
 * Runs the ground plane editor as a modal dialog: a GroundPlaneView in modal mode above OK (Apply
 * off Windows) and Cancel buttons. The constructors build nothing. The caller may set
 * RenderSettingsBackEnd and must then call InitializeDialog, which reads that property once when
 * it creates the native back end. The back end is built from the document serial, the render
 * settings pointer and the view model pointer. OnLoad hooks the view model, and the buttons close
 * the dialog with true or false. OnClosing saves the window position, unhooks the view model, then
 * disposes the back end and the view model. OnUnLoad cleans up the view.
 */
using System;
using System.ComponentModel;

using Eto.Forms;
using Eto.Drawing;
using Rhino;
using Rhino.UI;
using System.Runtime.InteropServices;
using Rhino.Render;
using Rhino.Render.Controls.Definitions;
using Rhino.Render.DataSources;

namespace RDK.Panels.GroundPlane
{
  /// <summary>
  /// The actual modal dailog box.  Hosts a GroundPlaneView control.
  /// </summary>
  [Guid("9C4C8F0A-588A-41B6-959D-982C1908E72F")]
  class GroundPlaneModalDlg : RdkDialog, IHelp
  {
    GroundPlaneView m_ground_plane_view;
    RdkBackEnd m_groundplane_backend;
    /// <summary>
    /// Stays zero when the parameterless constructor is used.
    /// </summary>
    readonly uint rhino_doc_serial;

    public string HelpUrl { get { return "commands/groundplane.htm"; } }

    /// <summary>
    /// Must be assigned before InitializeDialog, because InitializeComponents reads it only once,
    /// when it builds the back end.
    /// </summary>
    internal RdkRenderSettingsBackEnd RenderSettingsBackEnd { get; set; }

    public GroundPlaneModalDlg()
      : base()
    {

    }

    public GroundPlaneModalDlg(uint doc_sn)
      : base()
    {
      rhino_doc_serial = doc_sn;
    }

    /// <summary>
    /// Creates the view, back end and layout and attaches the load and unload handlers; none of
    /// this happens in the constructors.
    /// </summary>
    public void InitializeDialog()
    {
      InitializeComponents();
      InitializeLayout();

      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;
    }

    protected void InitializeComponents()
    {
      WindowState = WindowState.Normal;
      Title = Rhino.UI.Localization.LocalizeString("Ground Plane", 579);

      Resizable = true;

      // Result starts as false; OK closes with true and Cancel with false.
      Result = false;

      MinimumSize = new Size(200, 200);

      Size = new Size(300, 600);

      // Windows labels the default button "OK"; other platforms label it "Apply".
      var defaultButton = new Button()
      {
        Text = Rhino.Runtime.HostUtils.RunningOnWindows ? Rhino.UI.Localization.LocalizeString("OK", 222) : Rhino.UI.Localization.LocalizeString("Apply", 223)
      };

      DefaultButton = defaultButton;

      var abortButton = new Button()
      {
        Text = Rhino.UI.Localization.LocalizeString("Cancel", 224)
      };
      AbortButton = abortButton;

      m_ground_plane_view = new GroundPlaneView(RhRdkUiModalities.RhRdkUiModality_Modal);

      // Zero is passed to the back end when no render settings back end has been assigned.
      var renderSettingsPointer = IntPtr.Zero;

      if (RenderSettingsBackEnd != null)
      {
        renderSettingsPointer = RenderSettingsBackEnd.CppPointer;
      }

      m_groundplane_backend = new RdkBackEnd(UnsafeNativeMethods.RdkInitializeGroundPlaneBackEnd(this.rhino_doc_serial, renderSettingsPointer, m_ground_plane_view.ViewModel.CppPointer));

      m_ground_plane_view.ViewModelActivated();
    }

    protected void InitializeLayout()
    {
      TableLayout dialog_button_layout = new TableLayout()
      {
        Spacing = new Size(5, 5)
      };

      // Both rows start with an empty cell that scales, which pushes the buttons right. Windows
      // puts the default button before Cancel; other platforms reverse the order.
      if (Rhino.Runtime.HostUtils.RunningOnWindows)
      {
        dialog_button_layout.Rows.Add(new TableRow(new TableCell(null, true), DefaultButton, AbortButton));
      }
      else
      {
        dialog_button_layout.Rows.Add(new TableRow(new TableCell(null, true), AbortButton, DefaultButton));
      }
      // The row that holds the view has ScaleHeight, so it takes any extra height when the dialog
      // is resized.
      TableLayout dialog_layout = new TableLayout()
      {
        Padding = new Padding(10),
        Spacing = new Size(5, 5),
        Rows =
        {
          new TableRow(){ ScaleHeight = true,
            Cells = { m_ground_plane_view } },
            dialog_button_layout
        }
      };
      Content = dialog_layout;
    }

    private void OnLoadComplete(object sender, EventArgs e)
    {
      RegisterControlEvents();
    }

    private void OnUnLoad(object sender, EventArgs e)
    {
      // We need to unattach the event handler when not in use in order to avoid object 
      // lifetime problems.
      UnRegisterControlEvents();
    }

    private void RegisterControlEvents()
    {
      // Attached on LoadComplete and removed on UnLoad, so each click handler is registered once
      // while the dialog is loaded.
      AbortButton.Click += OnCancelClick;
      DefaultButton.Click += OnOkClick;
    }

    private void UnRegisterControlEvents()
    {
      AbortButton.Click -= OnCancelClick;
      DefaultButton.Click -= OnOkClick;
    }

    /// <summary>
    /// Link to external event OK clicked.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnOkClick(object sender, EventArgs e)
    {
      Close(true);
    }

    /// <summary>
    /// Link to external event cancel buttton clicked.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnCancelClick(object sender, EventArgs e)
    {
      Close(false);
    }

    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);

      if (m_ground_plane_view != null)
      {
        // Paired with the unhook in OnClosing.
        m_ground_plane_view.HookViewModel();
        m_ground_plane_view.EnableDisableControls();
      }
    }

    protected override void OnClosing(CancelEventArgs e)
    {
      base.OnClosing(e);

      // The position is saved before any teardown of the view or back end.
      EtoExtensions.SavePosition(this);

      if (m_ground_plane_view != null)
      {
        m_ground_plane_view.UnHookViewModel();
      }

      // The back end is disposed before the view model whose pointer it was built on; both are
      // created per InitializeDialog, so a dialog instance cannot be shown again after it closes.
      if (m_groundplane_backend != null)
      {
        m_groundplane_backend.Dispose();
      }

      // Only the view model is disposed here; the view itself is just cleaned in OnUnLoad.
      if (m_ground_plane_view != null && m_ground_plane_view.ViewModel != null)
      {
        m_ground_plane_view.ViewModel.Dispose();
      }
    }

    protected override void OnShown(EventArgs e)
    {
      base.OnShown(e);

    }

    protected override void OnUnLoad(EventArgs e)
    {
      base.OnUnLoad(e);

      if (m_ground_plane_view != null)
      {
        m_ground_plane_view.CleanNCC();
      }
    }

    public void RhinoDocClosed(RhinoDocObserverArgs e)
    {
    }

    public void ActiveRhinoDocChanged(RhinoDocObserverArgs e)
    {

    }
  }
}
