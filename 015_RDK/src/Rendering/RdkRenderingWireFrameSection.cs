/*
 * Shows four checkboxes that decide whether curves, surface edges and isocurves, points and point
 * clouds, and dimensions and text are rendered. Each checkbox change writes its bool to the
 * matching RdkRenderingViewModel property. ViewModelChanged pushes a changed property back into
 * its one checkbox. Each setter removes the control handlers around its assignment, so a
 * programmatic update does not write back. Visibility comes from WireFrameSectionHidden, and the
 * Hidden getter starts or stops view model listening when visibility flips.
 */
using Rhino.UI;
using Eto.Drawing;
using Eto.Forms;
using System;
using System.Runtime.InteropServices;

namespace RDK.Rendering
{
  [System.Runtime.InteropServices.Guid("11E23F27-6D72-43E0-900C-1DDAF5F072DF")]
  class RdkRenderingWireFrameSection : RenderSection
  {
    // Related to the view model
    CheckBox m_render_curves_check;
    CheckBox m_render_surface_edges_isocurves_check;
    CheckBox m_render_point_points_cloud_check;
    CheckBox m_render_dimensions_text_check;
    /// <summary>
    /// Set between HookListeners and UnHookListeners.
    /// </summary>
    bool m_viewmodel_hook;
    /// <summary>
    /// True while the four CheckedChanged handlers are subscribed.
    /// </summary>
    bool m_control_hook;
    /// <summary>
    /// True while ViewModelChanged is subscribed to ViewModel.PropertyChanged.
    /// </summary>
    bool m_stop_listening_to_viewmodel_hook;
    /// <summary>
    /// The last value the Hidden getter computed, used to detect transitions.
    /// </summary>
    bool m_internal_hidden;
    public override Rhino.UI.LocalizeStringPair Caption { get { return new LocalizeStringPair("Wireframe", Rhino.UI.Localization.LocalizeString("Wireframe", 214)); } }

    public override Rhino.UI.LocalizeStringPair CommandOptionName
    {
      get
      {
        return new LocalizeStringPair("Wireframe", Rhino.UI.Localization.LocalizeString("Wireframe", 1735));
      }
    }

    public RdkRenderingWireFrameSection()
    {
      InitializeComponents();
      InitializeLayout();
      this.LoadComplete += OnLoadComplete;
      this.UnLoad += OnUnLoad;
    }

    /// <summary>
    /// Hidden when the base says so, otherwise when m_hidden is set. Going from shown to hidden
    /// unsubscribes from PropertyChanged; going from hidden to shown resubscribes and refreshes
    /// through DisplayData.
    /// </summary>
    public override bool Hidden
    {
      get
      {
        bool hidden = base.Hidden;
        if (!hidden)
        {
          hidden = m_hidden;
        }
        if (m_internal_hidden != hidden)
        {
          m_internal_hidden = hidden;
          if (hidden)
            StopListeningToViewModel();
          else
          {
            StartListeningToViewModel();
            DisplayData();
          }
        }
        return hidden;
      }

    }

    public override Guid ViewModelId
    {
      get
      {
        return typeof(RdkRenderingViewModel).GUID;
      }
    }

    public override bool InitiallyExpanded
    {
      get { return false; }
    }

    void InitializeComponents()
    {
      // ThreeState is false, which matches the handlers reading Checked.Value as a plain bool.
      m_render_curves_check = new CheckBox() { Text = Rhino.UI.Localization.LocalizeString("Render curves", 770), ThreeState = false };
      m_render_surface_edges_isocurves_check = new CheckBox() { Text = Rhino.UI.Localization.LocalizeString("Render surface edges and isocurves", 771), ThreeState = false };
      m_render_point_points_cloud_check = new CheckBox() { Text = Rhino.UI.Localization.LocalizeString("Render points and point cloud", 772), ThreeState = false };
      m_render_dimensions_text_check = new CheckBox() { Text = Rhino.UI.Localization.LocalizeString("Render dimensions and text", 773), ThreeState = false };
    }

    void InitializeLayout()
    {
      // Each row's null second cell takes the spare width, and the final null row takes the spare
      // height.
      TableLayout layout = new TableLayout()
      {
        Spacing = new Eto.Drawing.Size(5, 5),
        Rows = { new TableRow(new TableCell(){Control = m_render_curves_check}, null),
        new TableRow(new TableCell(){Control = m_render_surface_edges_isocurves_check}, null),
        new TableRow(new TableCell(){Control = m_render_point_points_cloud_check}, null),
        new TableRow(new TableCell(){Control = m_render_dimensions_text_check}, null),
          null
        }
      };
      this.Content = layout;
    }

    void OnLoadComplete(object sender, EventArgs e)
    {
      RegisterControlEvents();
    }

    void OnUnLoad(object sender, EventArgs e)
    {
      UnRegisterControlEvents();
    }

    /// <summary>
    /// The flag keeps each handler from being added twice, and the setters below rely on it to
    /// suspend and restore all four.
    /// </summary>
    void RegisterControlEvents()
    {
      if (!m_control_hook)
      {
        m_render_curves_check.CheckedChanged += OnRenderCurvesChanged;
        m_render_dimensions_text_check.CheckedChanged += OnRenderAnnotensionsChanged;
        m_render_point_points_cloud_check.CheckedChanged += OnRenderPointsChanged;
        m_render_surface_edges_isocurves_check.CheckedChanged += OnRenderIsoparamsChanged;
        m_control_hook = true;
      }
    }

    void UnRegisterControlEvents()
    {
      if (m_control_hook)
      {
        m_render_curves_check.CheckedChanged -= OnRenderCurvesChanged;
        m_render_dimensions_text_check.CheckedChanged -= OnRenderAnnotensionsChanged;
        m_render_point_points_cloud_check.CheckedChanged -= OnRenderPointsChanged;
        m_render_surface_edges_isocurves_check.CheckedChanged -= OnRenderIsoparamsChanged;
        m_control_hook = false;
      }
    }

    /// <summary>
    /// The checkbox state goes straight into the view model, and ViewModelChanged later pushes it
    /// back.
    /// </summary>
    void OnRenderIsoparamsChanged(object sender, System.EventArgs e)
    {
      ViewModel.RenderIsoparams = m_render_surface_edges_isocurves_check.Checked.Value;
    }

    void OnRenderPointsChanged(object sender, System.EventArgs e)
    {
      ViewModel.RenderPoints = m_render_point_points_cloud_check.Checked.Value;
    }

    void OnRenderAnnotensionsChanged(object sender, System.EventArgs e)
    {
      ViewModel.RenderAnnotations = m_render_dimensions_text_check.Checked.Value;
    }

    void OnRenderCurvesChanged(object sender, System.EventArgs e)
    {
      ViewModel.RenderCurves = m_render_curves_check.Checked.Value;
    }

    void StartListeningToViewModel()
    {
      if (!m_stop_listening_to_viewmodel_hook)
      {
        ViewModel.PropertyChanged += ViewModelChanged;
        m_stop_listening_to_viewmodel_hook = true;
      }
    }

    void StopListeningToViewModel()
    {
      if (m_stop_listening_to_viewmodel_hook)
      {
        ViewModel.PropertyChanged -= ViewModelChanged;
        m_stop_listening_to_viewmodel_hook = false;
      }
    }

    /// <summary>
    /// Does nothing while the section is hidden or already hooked. Otherwise it subscribes to view
    /// model changes and control events and lets the view model hook its own listeners once.
    /// </summary>
    public void HookListeners()
    {
      if (!m_internal_hidden && !m_viewmodel_hook)
      {
        StartListeningToViewModel();
        RegisterControlEvents();
        ViewModel.HookListeners();
        m_viewmodel_hook = true;
      }
    }

    /// <summary>
    /// Reverses HookListeners whether or not the section is hidden.
    /// </summary>
    public void UnHookListeners()
    {
      if (m_viewmodel_hook)
      {
        StopListeningToViewModel();
        UnRegisterControlEvents();
        ViewModel.UnHookListeners();
        m_viewmodel_hook = false;
      }
    }

    /// <summary>
    /// The view model refreshes first so the four setters read current values. Then m_hidden is
    /// updated before controls are enabled or disabled.
    /// </summary>
    public void DisplayData()
    {
      ViewModel.DisplayData();
      SetRenderCurves();
      SetRenderAnnotations();
      SetRenderPoints();
      SetRenderIsoparams();
      m_hidden = ViewModel.WireFrameSectionHidden;
      EnableDisableControls();
    }

    /// <summary>
    /// Binds the section's DataContext to the view model and seeds m_hidden, so the next Hidden
    /// read reflects WireFrameSectionHidden. HiddenChanged keeps m_hidden current afterwards.
    /// </summary>
    public override void OnViewModelActivated(object sender, System.EventArgs e)
    {
      base.OnViewModelActivated(sender, e);
      ViewModel.HiddenChanged += HiddenChanged;
      this.DataContext = ViewModel;
      m_hidden = ViewModel.WireFrameSectionHidden;
    }

    /// <summary>
    /// All four handlers are suspended during the assignment, so setting Checked does not raise
    /// OnRenderCurvesChanged and write the value back.
    /// </summary>
    void SetRenderCurves()
    {
      UnRegisterControlEvents();
      m_render_curves_check.Checked = ViewModel.RenderCurves;
      RegisterControlEvents();
    }

    void SetRenderAnnotations()
    {
      UnRegisterControlEvents();
      m_render_dimensions_text_check.Checked = ViewModel.RenderAnnotations;
      RegisterControlEvents();
    }

    void SetRenderPoints()
    {
      UnRegisterControlEvents();
      m_render_point_points_cloud_check.Checked = ViewModel.RenderPoints;
      RegisterControlEvents();
    }

    void SetRenderIsoparams()
    {
      UnRegisterControlEvents();
      m_render_surface_edges_isocurves_check.Checked = ViewModel.RenderIsoparams;
      RegisterControlEvents();
    }

    /// <summary>
    /// Only records the flag. The effect comes on the next Hidden read.
    /// </summary>
    void HiddenChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      m_hidden = ViewModel.WireFrameSectionHidden;
    }

    /// <summary>
    /// Each notification updates at most one checkbox. Unknown property names are ignored.
    /// </summary>
    void ViewModelChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      if (e.PropertyName.Equals("RenderCurves"))
      {
        SetRenderCurves();
        return;
      }
      if (e.PropertyName.Equals("RenderAnnotations"))
      {
        SetRenderAnnotations();
        return;
      }
      if (e.PropertyName.Equals("RenderPoints"))
      {
        SetRenderPoints();
        return;
      }
      if (e.PropertyName.Equals("RenderIsoparams"))
      {
        SetRenderIsoparams();
        return;
      }
      return;
    }

    /// <summary>
    /// Measured from the current layout rather than fixed.
    /// </summary>
    public override int SectionHeight
    {
      get
      {
        return this.Content.Height;
      }
    }

    
  }
}
