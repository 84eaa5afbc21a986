/*
 * Shows a GroundPlaneView in modeless mode and ties its view model to a native ground plane back
 * end built for a Rhino document. Each constructor creates the view and back end, then puts the
 * view in a single-row table. PanelShow rebuilds both if the back end was released, then refreshes
 * the data and hooks the view model. HideEditor only unhooks the view model. DisposeEditor
 * unhooks, disposes the back end, then disposes the view model and the view.
 */
using System;

using Eto.Forms;
using Eto.Drawing;

using Rhino;
using Rhino.UI;
using Rhino.Render;
using Rhino.Render.Controls.Definitions;
using Rhino.Render.DataSources;

using System.Runtime.InteropServices;
using Rhino.UI.Controls;

namespace RDK.Panels.GroundPlane
{
  /// <summary>
  /// An Eto panel.  Is hosted by GroundPlaneEditor in chtabsel.cpp, which in turn is
  /// hosted by RhinoterialEditor in the properties panel.
  /// </summary>
  [Guid("987b1930-ecde-4e62-8282-97ab4ad325fe")]
  public class GroundPlaneDlg : RdkPanel, IHelp
  {
    TableLayout m_parent_layout;
    GroundPlaneView m_ground_plane_view;
    /// <summary>
    /// Set to null by DisposeEditor; PanelShow treats null as the signal to rebuild the view, back
    /// end and layout.
    /// </summary>
    RdkBackEnd m_back_end;
    RenderContentKind m_kind;
    RhinoDoc m_doc;

    public string HelpUrl { get { return "commands/groundplane.htm"; } }

    /// <summary>
    /// The back end takes the document serial only inside InitializeComponents, so a document set
    /// here after construction reaches it only when PanelShow rebuilds after DisposeEditor.
    /// </summary>
    public RhinoDoc Doc { set { this.m_doc = value; } }
    public RenderContentKind Kind { set { this.m_kind = value; } }

    public GroundPlaneDlg()
      : base()
    {
      m_kind = RenderContentKind.Material;
      InitializeComponents();
      InitializeLayout();

      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;
    }

    public GroundPlaneDlg(uint runtimserialnumber)
      : base(runtimserialnumber)
    {
      m_kind = RenderContentKind.Material;
      // The document is resolved before InitializeComponents so that its serial number reaches the
      // back end.
      this.m_doc = RhinoDoc.FromRuntimeSerialNumber(runtimserialnumber);

      InitializeComponents();
      InitializeLayout();

      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;
    }

    public GroundPlaneDlg(RenderContentKind kind)
      : base()
    {
      this.m_kind = kind;

      InitializeComponents();
      InitializeLayout();

      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;
    }


    protected void InitializeComponents()
    {
      m_ground_plane_view = new GroundPlaneView(RhRdkUiModalities.RhRdkUiModality_ModeLess);

      // Zero is passed when no document is known, as with the parameterless and kind constructors.
      uint nRhinoDocSerialNumber = 0;
      if (m_doc != null)
      {
        nRhinoDocSerialNumber = m_doc.RuntimeSerialNumber;
      }

      // m_back_end sits in the middle between the ground plane Eto dialog and the ground plane UI.
      // It points to it's parent effect (settings) rather than what it displays (m_ground_plane_view.ViewModel.CppPointer).
      m_back_end = new RdkBackEnd(UnsafeNativeMethods.RdkInitializeGroundPlaneBackEnd(nRhinoDocSerialNumber, IntPtr.Zero, m_ground_plane_view.ViewModel.CppPointer));

      // Runs only after the back end has been built on the view model's pointer.
      m_ground_plane_view.ViewModelActivated();
    }

    protected void InitializeLayout()
    {
      m_parent_layout = new TableLayout()
      {
        Padding = 0,
        Spacing = new Size(0, 0),
        Rows =
        {
          m_ground_plane_view
        }
      };

      Content = m_parent_layout;
    }

    private void OnLoadComplete(object sender, EventArgs e)
    {
      RegisterControlEvents();
    }

    private void OnUnLoad(object sender, EventArgs e)
    {
      UnRegisterControlEvents();
    }

    private void RegisterControlEvents()
    {
    }

    private void UnRegisterControlEvents()
    {
    }

    public static Guid PanelId
    {
      // Returns the value of this class's Guid attribute.
      get { return typeof(GroundPlaneDlg).GUID; }
    }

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
    }

    public override void DisposeEditor()
    {
      if (m_ground_plane_view != null)
      {
        // The view model is unhooked before the back end that was built on its pointer is
        // disposed.
        m_ground_plane_view.UnHookViewModel();
      }

      if (m_back_end != null)
      {
        m_back_end.Dispose();
        // Cleared so that a later PanelShow builds a fresh back end.
        m_back_end = null;
      }

      // The view is disposed only when it still has a view model.
      if (m_ground_plane_view != null && m_ground_plane_view.ViewModel != null)
      {
        m_ground_plane_view.ViewModel.Dispose();
        m_ground_plane_view.Dispose();
      }
    }

    public override void HideEditor(uint documentSerialNumber)
    {
      // The back end and view stay alive, so the next PanelShow can hook them again without
      // rebuilding.
      if (m_ground_plane_view != null)
      {
        m_ground_plane_view.UnHookViewModel();
      }
    }

    public override void PanelShow(uint documentSerialNumber)
    {
      var doc = RhinoDoc.FromRuntimeSerialNumber(documentSerialNumber);
      // An unknown or closing document leaves the panel unchanged.
      if (doc == null)
      {
        return;
      }
      if (doc.IsClosing)
      {
        return;
      }

      if (m_back_end == null)
      {
        // Replaces m_ground_plane_view with a new view, and InitializeLayout replaces Content to
        // hold it.
        this.InitializeComponents();
        this.InitializeLayout();
      }

      if (m_ground_plane_view != null)
      {
        // Loads the values into the view first, then hooks the view model and updates which
        // controls are enabled.
        m_ground_plane_view.DisplayData();
        m_ground_plane_view.HookViewModel();
        m_ground_plane_view.EnableDisableControls();
      }
    }
  }
}
