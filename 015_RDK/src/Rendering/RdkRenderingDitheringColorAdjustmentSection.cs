/*
 * Edits dithering, post-process gamma and linear workflow settings on an RdkRenderingViewModel,
 * with data flowing both ways. Control events write values into the view model. View model
 * PropertyChanged notifications are routed through ViewModelChanged to the Set methods, which
 * refresh the controls with their handlers detached so the refresh does not echo back. Visibility
 * drives the wiring: reading Hidden starts or stops listening to the view model when the hidden
 * state flips, and HookListeners wires anything only while the section is visible. In the modeless
 * modality, a drag on the gamma slider is bracketed by a single undo record.
 */
#pragma warning disable 1591
using System;
using System.ComponentModel;
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino;

namespace RDK.Rendering
{
  [System.Runtime.InteropServices.Guid("5CC91669-FD25-4898-8245-89EF0DE98FCE")]
  class RdkRenderingDitheringColorAdjustmentSection : RenderSection
  {
    private CheckBox m_linear_workflow_check;
    private DropDown m_dithering_dd;
    private Rhino.UI.Controls.Slider m_post_process_gamma_slider;
    private CheckBox m_post_process_gamma_check;
    private CheckBox m_dithering_check;
    /// <summary>
    /// True after HookListeners has wired the view model, the control events and the view model's
    /// own listeners; UnHookListeners acts only while it is set.
    /// </summary>
    private bool m_viewmodel_hook;
    /// <summary>
    /// True while the five control change handlers are attached.
    /// </summary>
    private bool m_control_hook;
    /// <summary>
    /// True while ViewModelChanged is subscribed to ViewModel.PropertyChanged.
    /// </summary>
    private bool m_stop_listening_to_viewmodel_hook;
    /// <summary>
    /// Undo records for gamma drags are created only when this is Modeless.
    /// </summary>
    public Rhino.Render.Controls.Definitions.RhRdkUiModalities Modality;

    /// <summary>
    /// Last hidden state seen by the Hidden getter, used to spot transitions.
    /// </summary>
    private bool m_internal_hidden;

    /// <summary>
    /// Undo record opened by the slider's OnBeginChange and disposed by its OnEndChanged.
    /// </summary>
    private InternalRdkViewModel.NewUndoRecord m_gamma_undo;

    public override LocalizeStringPair Caption
    {
      get { return new LocalizeStringPair("Dithering and Color Adjustment", Localization.LocalizeString("Dithering and Color Adjustment", 1993)); }
    }

    public override LocalizeStringPair CommandOptionName
    {
      get { return new LocalizeStringPair("ColorAdjustment", Localization.LocalizeString("ColorAdjustment", 1730)); }
    }

    /// <summary>
    /// The section is hidden if the base rule hides it, or otherwise if the view model's m_hidden
    /// flag is set. The getter has side effects: on a change to hidden it stops listening to the
    /// view model, and on a change to visible it starts listening and refreshes every control with
    /// DisplayData.
    /// </summary>
    public override bool Hidden
    {
      get
      {
        var hidden = base.Hidden;
        if(!hidden)
          hidden = m_hidden;
        if(m_internal_hidden != hidden)
        {
          m_internal_hidden = hidden;
          if(hidden)
          {
            StopListeningToViewModel();
          }
          else
          {
            StartListeningToViewModel();
            DisplayData();
          }
        }
        return hidden;
      }
    }

    public override bool InitiallyExpanded
    {
      get { return false; }
    }

    public override int SectionHeight
    {
      // Fixed height in pixels, independent of the laid-out content.
      get { return 85; }
    }

    public override Guid ViewModelId
    {
      get { return typeof(RdkRenderingViewModel).GUID; }
    }

    public RdkRenderingDitheringColorAdjustmentSection()
    {
      InitializeComponents();
      InitializeLayout();

      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;
    }

    private void InitializeComponents()
    {
      this.m_linear_workflow_check = new CheckBox() { Text = Rhino.UI.Localization.LocalizeString("Use linear workflow", 657) };

      m_dithering_dd = new DropDown();
      // The keys "1" and "2" are the DitheringMethod values as strings. OnDitheringSelectionChange
      // parses them with int.Parse, and SetSelectedDithering matches them against
      // DitheringMethod.ToString(); for example, method 2 matches "2" and selects Simple noise.
      m_dithering_dd.Items.Add(Localization.LocalizeString("Floyd-Steinberg", 1452), "1");
      m_dithering_dd.Items.Add(Localization.LocalizeString("Simple noise", 1453), "2");

      this.m_dithering_check = new CheckBox() { Text = Rhino.UI.Localization.LocalizeString("Dithering", 658) + ":", };
      this.m_post_process_gamma_check = new CheckBox() { Text = Rhino.UI.Localization.LocalizeString("Gamma:", 1731), };
      m_post_process_gamma_slider = new Rhino.UI.Controls.Slider("RenderingDitheringColorAdjustementSectionGammaSlider", null, false);
      // Gamma is limited to the range 0.2 to 5 and shown with two decimals.
      m_post_process_gamma_slider.SetMinMax(0.2, 5);
      m_post_process_gamma_slider.Decimals = 2;
    }

    private void InitializeLayout()
    {
      var gamma_table = new TableLayout { Spacing = new Size(3, 6) };
      gamma_table.Rows.Add(new TableRow(new TableCell[] {m_linear_workflow_check, null }));
      gamma_table.Rows.Add(null);

      var layout_table = new TableLayout { Spacing = new Size(3, 6) };
      layout_table.Rows.Add(new TableRow(new TableCell[2] { new TableCell(m_dithering_check), new TableCell(m_dithering_dd, true) }));
      layout_table.Rows.Add(new TableRow(new TableCell[2] { new TableCell(m_post_process_gamma_check), new TableCell(m_post_process_gamma_slider, true) }));
      // The empty first cell places the linear workflow check box under the column holding the
      // drop-down and slider.
      layout_table.Rows.Add(new TableRow(new TableCell[2] { new TableCell(""), gamma_table }));
      layout_table.Rows.Add(null);// Push to top
      Content = layout_table;
    }

    #region Event handling

    private void OnLoadComplete(object sender, EventArgs e)
    {
    }

    private void OnUnLoad(object sender, EventArgs e)
    {
    }

    private void RegisterControlEvents()
    {
      if(m_control_hook) return;
      m_dithering_dd.SelectedIndexChanged += OnDitheringSelectionChange;
      m_dithering_check.CheckedChanged += OnDitheringCheckChanged;
      m_post_process_gamma_slider.PropertyChanged += OnGammaValueChanged;
      m_post_process_gamma_check.CheckedChanged += OnGammaCheckChanged;
      m_linear_workflow_check.CheckedChanged += OnLinearWorkflowCheckChanged;
      m_control_hook = true;
    }

    private void UnRegisterControlEvents()
    {
      if(!m_control_hook) return;
      m_dithering_dd.SelectedIndexChanged -= OnDitheringSelectionChange;
      m_dithering_check.CheckedChanged -= OnDitheringCheckChanged;
      m_post_process_gamma_slider.PropertyChanged -= OnGammaValueChanged;
      m_post_process_gamma_check.CheckedChanged -= OnGammaCheckChanged;
      m_linear_workflow_check.CheckedChanged -= OnLinearWorkflowCheckChanged;
      m_control_hook = false;
    }

    private void OnGammaValueChanged(object sender, PropertyChangedEventArgs e)
    {
      // The slider reports through PropertyChanged with names of its own. "Value1" carries the new
      // value, and a null Value1 is ignored; the begin and end names bracket a drag.
      if(e.PropertyName.CompareTo("Value1") == 0)
      {
        if(m_post_process_gamma_slider.Value1.HasValue)
          ViewModel.PostProcessGamma = m_post_process_gamma_slider.Value1.Value;
      }
      if(e.PropertyName.Equals("OnBeginChange"))
      {
        if(Modality == Rhino.Render.Controls.Definitions.RhRdkUiModalities.Modeless)
        {
          // The record is opened when a drag begins and disposed when it ends, so the gamma values
          // set during the drag are made while it is open.
          m_gamma_undo = new InternalRdkViewModel.NewUndoRecord(Rhino.UI.Localization.LocalizeString("Render settings gamma change", 1990), ViewModel);
        }
      }
      if(e.PropertyName.Equals("OnEndChanged"))
      {
        if(Modality == Rhino.Render.Controls.Definitions.RhRdkUiModalities.Modeless)
        {
          // The null check covers an end notice that arrives with no record ever opened.
          if(m_gamma_undo != null)
          {
            m_gamma_undo.Dispose();
          }
        }
      }
    }

    private void OnLinearWorkflowCheckChanged(object sender, EventArgs e)
    {
      ViewModel.LinearWorkflow = m_linear_workflow_check.Checked.Value;
    }

    private void OnGammaCheckChanged(object sender, EventArgs e)
    {
      ViewModel.PostProcessGammaOn = m_post_process_gamma_check.Checked.Value;
    }

    private void OnDitheringCheckChanged(object sender, EventArgs e)
    {
      ViewModel.DitheringOn = m_dithering_check.Checked.Value;
    }

    private void OnDitheringSelectionChange(object sender, EventArgs e)
    {
      // The key is "1" or "2", set in InitializeComponents.
      ViewModel.DitheringMethod = int.Parse(m_dithering_dd.SelectedKey);
    }

    #endregion

    #region Listeners

    private void StartListeningToViewModel()
    {
      // Guarded so the handler is attached at most once.
      if(!m_stop_listening_to_viewmodel_hook)
      {
        ViewModel.PropertyChanged += ViewModelChanged;
        m_stop_listening_to_viewmodel_hook = true;
      }
    }

    private void StopListeningToViewModel()
    {
      if(m_stop_listening_to_viewmodel_hook)
      {
        ViewModel.PropertyChanged -= ViewModelChanged;
        m_stop_listening_to_viewmodel_hook = false;
      }
    }

    #endregion

    #region Public

    public void HookListeners()
    {
      // Does nothing while the section is hidden or already hooked. Otherwise it wires view model
      // notifications, control events and the view model's own listeners together.
      if(!m_internal_hidden && !m_viewmodel_hook)
      {
        StartListeningToViewModel();
        RegisterControlEvents();
        ViewModel.HookListeners();
        m_viewmodel_hook = true;
      }
    }

    public void UnHookListeners()
    {
      if(m_viewmodel_hook)
      {
        StopListeningToViewModel();
        UnRegisterControlEvents();
        ViewModel.UnHookListeners();
        m_viewmodel_hook = false;
      }
    }

    public override void OnViewModelActivated(object sender, EventArgs e)
    {
      base.OnViewModelActivated(sender, e);
      // The view model's hidden flag is copied into m_hidden now, and again whenever HiddenChanged
      // fires.
      ViewModel.HiddenChanged += HiddenChanged;
      m_hidden = ViewModel.DitheringColorAdjustementSectionHidden;
    }

    /// <summary>
    /// Refreshes the view model, then every control group from it. After that it re-reads the
    /// hidden flag and updates control enabling.
    /// </summary>
    public void DisplayData()
    {
      ViewModel.DisplayData();
      SetSelectedDithering();
      SetPostProcessGamma();
      SetLinearWorkflow();
      m_hidden = ViewModel.DitheringColorAdjustementSectionHidden;
      EnableDisableControls();
    }

    private void SetSelectedDithering()
    {
      // Handlers are detached while the controls are set from code. The closing
      // RegisterControlEvents leaves them attached whatever their state was before the call; the
      // same holds for the other two Set methods.
      UnRegisterControlEvents();
      // Linear search for the item whose key equals the current method. If no key matches, the
      // previous selection stays.
      for(var i = 0; i < m_dithering_dd.Items.Count; i++)
      {
        if(m_dithering_dd.Items[i].Key.CompareTo(ViewModel.DitheringMethod.ToString()) == 0)
        {
          m_dithering_dd.SelectedIndex = i;
          break;
        }
      }
      m_dithering_check.Checked = ViewModel.DitheringOn;
      RegisterControlEvents();
    }

    private void SetPostProcessGamma()
    {
      UnRegisterControlEvents();
      m_post_process_gamma_slider.Value1 = ViewModel.PostProcessGamma;
      m_post_process_gamma_check.Checked = ViewModel.PostProcessGammaOn;
      RegisterControlEvents();
    }

    private void SetLinearWorkflow()
    {
      UnRegisterControlEvents();
      this.m_linear_workflow_check.Checked = ViewModel.LinearWorkflow;
      RegisterControlEvents();
    }

    #endregion

    private void HiddenChanged(object sender, PropertyChangedEventArgs e)
    {
      // Only records the flag. It takes effect the next time Hidden is read, which starts or stops
      // listening.
      m_hidden = ViewModel.DitheringColorAdjustementSectionHidden;
    }

    private void ViewModelChanged(object sender, PropertyChangedEventArgs e)
    {
      // Each branch refreshes only the control group bound to the changed property; names not
      // listed here are ignored.
      if(e.PropertyName.CompareTo("DitheringMethod") == 0 || e.PropertyName.CompareTo("DitheringOn") == 0)
      {
        SetSelectedDithering();
        return;
      }
      if(e.PropertyName.CompareTo("PostProcessGamma") == 0 || e.PropertyName.CompareTo("PostProcessGammaOn") == 0)
      {
        SetPostProcessGamma();
        return;
      }
      if(e.PropertyName.CompareTo("LinearWorkflow") == 0)
      {
        SetLinearWorkflow();
      }
    }
  }
}
#pragma warning restore 1591
