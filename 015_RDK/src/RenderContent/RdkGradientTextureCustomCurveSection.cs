/*
 * Hosts an inline custom curve editor for the gradient texture, with channel toggles, point
 * editing, zoom and reset buttons beside it and a color legend underneath. Graph data moves as XML
 * in both directions. On activation and on DisplayData, the section reads the content's
 * "custom-curve-data" parameter into the curve control, and each PropertyChanged from the control
 * is written back through the view model. m_last_graph_xml and m_setting_graph_from_backend keep
 * those two paths from echoing into each other. The section is hidden unless the view model's
 * CustomCurve value is true, and EnableDisableControls re-syncs buttons and legend from the curve
 * control after each state-changing action.
 */
using System;
using Eto.Drawing;
using Eto.Forms;
using System.Runtime.InteropServices;
using Rhino.UI;
using System.ComponentModel;
using RDK.Utilities;
using RDK.Controls;
using RDK.Panels.CustomCurveDlg;

namespace RDK.RenderContent
{
  /// <summary>
  /// Custom curve section of the gradient texture
  /// </summary>
  [System.Runtime.InteropServices.Guid("72133922-01CA-4EAA-B1D9-BA74EB34F48B")]
  class RdkGradientTextureCustomCurveSection : RDK.RenderContent.GradientTextureSection
  {
    #region buttons
    //BUTTONS
    const int BUTTON_WIDTH = 18;
    /// <summary>
    /// Width of the zoom buttons; the single-letter channel buttons use BUTTON_WIDTH.
    /// </summary>
    const int MIDBUTTON_WIDTH = 40;

    // add
    private Button m_add_button = null;

    // delete
    private Button m_delete_button = null;

    // reset graph
    private Button m_reset_graph_button = null;

    // reset display
    private Button m_reset_display_button = null;

    // select all
    private Button m_select_all_button = null;

    // a
    private Button m_a_button = null;
    
    // r
    private Button m_r_button = null;

    // g
    private Button m_g_button = null;

    // b
    private Button m_b_button = null;

    // a
    private bool m_a_enable = false;

    // r
    private bool m_r_enable = false;

    // g
    private bool m_g_enable = false;

    // b
    private bool m_b_enable = false;

    // ok
    private Button m_ok_button = null;

    // cancel
    private Button m_cancel_button = null;

    // help
    private Button m_help_button = null;

    // enlarge
    private Button m_enlarge_button = null;
    #endregion

    #region controls
    // custom curve control
    private CustomCurveControl m_custom_curve = null;

    /// <summary>
    /// Mirrors ViewModel.CustomCurve, with a null value counting as off; Hidden is its negation.
    /// </summary>
    bool m_custom_curve_on = false;
    /// <summary>
    /// True between pressing Add and the next mouse-up; while set, the cursor is a crosshair, and a
    /// mouse-up on the curve places a point.
    /// </summary>
    bool m_add_click = false;
    /// <summary>
    /// Set only inside ApplyGraphXml, so CustomCurveChanged ignores the PropertyChanged raised
    /// while loading instead of writing the same XML straight back.
    /// </summary>
    private bool m_setting_graph_from_backend = false;

    Label m_zoom_lb;
    Button m_zoom_in_btn;
    Button m_zoom_out_btn;
    /// <summary>
    /// Legend beneath the curve showing each channel's color and bold state, refreshed by
    /// EnableDisableControls.
    /// </summary>
    private ColorsControl m_curve_colors;
    #endregion

    // tell consumers the info about this layout
    public override LocalizeStringPair Caption { get { return new LocalizeStringPair("Custom Curve", Rhino.UI.Localization.LocalizeString("Custom Curve", 91)); } }
    /// <summary>
    /// Fixed height the host reserves for this section.
    /// </summary>
    public override int SectionHeight { get { return 250; } }
    /// <summary>
    /// Binds the section to the view model whose type GUID matches RdkGradientTextureViewModel.
    /// </summary>
    public override Guid ViewModelId { get { return typeof(RdkGradientTextureViewModel).GUID; } }
    public override bool Hidden { get { return !m_custom_curve_on; } }

    /// <summary>
    /// Last graph XML either applied from the content or written from the control; RefreshGraph
    /// compares against it to skip redundant reloads.
    /// </summary>
    private string m_last_graph_xml = "";

    /// <summary>
    /// Controls must exist before layout and event registration touch them, hence this order.
    /// </summary>
    public RdkGradientTextureCustomCurveSection()
    {
      InitializeComponents();
      InitializeLayout();

      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;

      RegisterControlEvents();
    }

    private void InitializeComponents()
    {
      m_add_button = new Button { Text = Rhino.UI.Localization.LocalizeString("Add", 1248) };
      m_select_all_button = new Button { Text = Rhino.UI.Localization.LocalizeString("Select All", 1249) };

      m_delete_button = new Button { Text = Rhino.UI.Localization.LocalizeString("Delete", 1250) };
      m_reset_graph_button = new Button { Text = Rhino.UI.Localization.LocalizeString("Reset Graph...", 1251) };
      m_reset_display_button = new Button { Text = Rhino.UI.Localization.LocalizeString("Reset Display...", 1252) };

      m_a_button = new Button { Text = Rhino.UI.Localization.LocalizeString("A", 1253), Width = BUTTON_WIDTH };
      m_r_button = new Button { Text = Rhino.UI.Localization.LocalizeString("R", 1254), Width = BUTTON_WIDTH };
      m_g_button = new Button { Text = Rhino.UI.Localization.LocalizeString("G", 1255), Width = BUTTON_WIDTH };
      m_b_button = new Button { Text = Rhino.UI.Localization.LocalizeString("B", 1256), Width = BUTTON_WIDTH };

      m_ok_button = new Button() { Text = Rhino.UI.Localization.LocalizeString("OK", 1257) };
      m_cancel_button = new Button() { Text = Rhino.UI.Localization.LocalizeString("Cancel", 1258) };
      m_help_button = new Button() { Text = Rhino.UI.Localization.LocalizeString("Help", 1259) };

      m_zoom_lb = new Label { Text = Rhino.UI.Localization.LocalizeString("Zoom", 1260) };
      m_zoom_in_btn = new Button { Text = "+", Width = MIDBUTTON_WIDTH };
      m_zoom_out_btn = new Button { Text = "-", Width = MIDBUTTON_WIDTH };
      m_enlarge_button = new Button { Text = Rhino.UI.Localization.LocalizeString("Enlarge", 1261) };

      m_curve_colors = new ColorsControl();

      m_custom_curve = new CustomCurveControl
        {
          Size = new Size(200, 200),
        };
    }

    private void InitializeLayout()
    {
      // Channel toggle row; the leading expanding empty cell pushes the four buttons to the right.
      var button_layout = new TableLayout
      {
        Spacing = new Size(2, 2),
        Rows =
        {
          new TableRow(new TableCell(null, true), m_r_button, m_g_button, m_b_button, m_a_button, null),
          null, // Expandable space
        }
      };

      var zoom_layout = new TableLayout
      {
        Spacing = new Size(2, 2),
        Rows =
        {
          new TableRow(new TableCell(m_zoom_lb, true), new TableCell(m_zoom_in_btn), new TableCell(m_zoom_out_btn)),
        }
      };


      // Right-hand button column; the trailing null row absorbs extra height so the buttons stay
      // packed at the top.
      var all_button_layout = new TableLayout
      {
        Spacing = new Size(2, 2),
        Rows =
        {
          m_add_button,
          m_delete_button,
          m_select_all_button,
          button_layout,
          m_reset_display_button,
          m_reset_graph_button,
          m_enlarge_button,
          zoom_layout,
          null // Expandable space
        }
      };


      var custom_control_layout = new TableLayout
      {
        Padding = m_table_padding,
        Spacing = new Size(5, 5),
        Rows =
        {
          // Note: Since we want the first row to be the only set of responsive row for vertical measurement
          //       But the expansible room dynamically changes due to button_layout, so we
          //       set CustomCurveControl ascend ("ScaleHeight = true") and use this rule to reassure it is always the one resizebale and responsible for vertical measurement.

          new TableRow{ Cells = { new TableCell(m_custom_curve, true)}, ScaleHeight = true},
          m_curve_colors
        }
      };

      // The curve area takes the expanding cell, while the button column keeps its natural width.
      var whole = new TableLayout
      {
        Padding = new Padding(5),
        Spacing = new Size(5, 5),
        Rows =
          {
          new TableRow(new TableCell(custom_control_layout, true), all_button_layout),
          }
      };

      Content = whole;
    }

    #region event

    private void OnLoadComplete(object sender, EventArgs e)
    {
    }

    private void OnUnLoad(object sender, EventArgs e)
    {
    }

    public override void HookViewModel()
    {
      base.HookViewModel();
      m_custom_curve?.HookListeners();
    }

    public override void UnHookViewModel()
    {
      base.UnHookViewModel();
      m_custom_curve?.UnHookListeners();
    }

    public override void RegisterControlEvents()
    {
      // m_control_hook makes registration idempotent, so a repeated call does not attach every
      // handler a second time; UnRegisterControlEvents clears the flag.
      if (!m_control_hook)
      {
        // reset display
        m_reset_display_button.Click += OnResetDisplay;

        // reset graph
        m_reset_graph_button.Click += OnResetClick;

        // custom curve
        m_custom_curve.PropertyChanged += CustomCurveChanged;
        // A mouse-up on the curve control itself is where a pending Add places its point.
        m_custom_curve.MouseUp += OnMouseUp;

        // add button
        m_add_button.Click += OnAddClick;

        // delete button
        m_delete_button.Click += OnDeleteClick;

        // select all button
        m_select_all_button.Click += OnSelectAllClick;

        // r
        m_r_button.Click += OnRClick;

        // g
        m_g_button.Click += OnGClick;

        // b
        m_b_button.Click += OnBClick;

        // a
        m_a_button.Click += OnAClick;

        // zoom
        m_zoom_in_btn.Click += OnZoomIn;
        m_zoom_out_btn.Click += OnZoomOut;

        // enlarge
        m_enlarge_button.Click += OnEnlargeClick;

        m_control_hook = true;
      }
    }

    public override void UnRegisterControlEvents()
    {
      // Detaches only if registered, mirroring RegisterControlEvents, so a second call does
      // nothing.
      if (m_control_hook)
      {
        // reset display
        m_reset_display_button.Click -= OnResetDisplay;

        // reset graph
        m_reset_graph_button.Click -= OnResetClick;

        // custom curve
        m_custom_curve.PropertyChanged -= CustomCurveChanged;
        m_custom_curve.MouseUp -= OnMouseUp;

        // add button
        m_add_button.Click -= OnAddClick;

        // delete button
        m_delete_button.Click -= OnDeleteClick;

        // select all button
        m_select_all_button.Click -= OnSelectAllClick;

        // r
        m_r_button.Click -= OnRClick;

        // g
        m_g_button.Click -= OnGClick;

        // b
        m_b_button.Click -= OnBClick;

        // a
        m_a_button.Click -= OnAClick;

        // zoom
        m_zoom_in_btn.Click -= OnZoomIn;
        m_zoom_out_btn.Click -= OnZoomOut;

        // enlarge
        m_enlarge_button.Click -= OnEnlargeClick;

        m_control_hook = false;
      }
    }
    
    protected override void OnKeyDown(KeyEventArgs e)
    {
      base.OnKeyDown(e);
      // Pressing H calls OnAddButton(false) on the curve control, the same call made after a point
      // is placed.
      if (e.Key.Equals((Keys)'H'))
        m_custom_curve.OnAddButton(false);
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
      // A mouse-up reaching the section itself clears a pending Add and restores the arrow cursor
      // without placing a point.
      base.OnMouseUp(e);
      if (m_add_click)
      {
        m_add_click = false;
        this.Cursor = new Cursor(CursorType.Arrow);
      }
    }

    /// <summary>
    /// Handler for the curve control's MouseUp: when Add is pending, it places a point at the event
    /// location on the active curves, leaves add mode, and refreshes button states because the
    /// point set changed.
    /// </summary>
    private void OnMouseUp(object sender, MouseEventArgs e)
    {
      if (m_add_click)
      {
        m_add_click = false;
        this.Cursor = new Cursor(CursorType.Arrow);
        m_custom_curve.AddPointToActiveCurves(new Point(e.Location));
        m_custom_curve.OnAddButton(false);
        EnableDisableControls();
      }
      base.OnMouseUp(e);
    }

    public void OnEnlargeClick(object sender, EventArgs e)
    {
      // The enlarged dialog starts from the current graph; while it is open, its change events
      // push XML into the inline control through OnCustomCurveChanged.
      string xml = "";
      m_custom_curve.GetGraphXML(ref xml);

      var dialog = new CustomCurveDlg(xml);
      dialog.OnCustomCurveChanged += OnCustomCurveChanged;
      var closed_ok = dialog.ShowModal();
      if (!closed_ok)
      {
        m_custom_curve.SetGraphXML(dialog.XML);
      }

    }

    private void OnCustomCurveChanged(object sender, CustomCurveEventArgs e)
    {
      // Unlike ApplyGraphXml, this sets no suppression flag, so any PropertyChanged raised by
      // SetGraphXML reaches CustomCurveChanged and is written back.
      m_custom_curve.SetGraphXML(e.XML);
    }

    public void OnZoomIn(object sender, EventArgs e)
    {
      m_custom_curve.ZoomIn();
    }

    public void OnZoomOut(object sender, EventArgs e)
    {
      m_custom_curve.ZoomOut();
    }

    public void OnAddClick(object sender, EventArgs e)
    {
      // Arms add mode; the point itself is placed by the next mouse-up on the curve control.
      m_add_click = true;
      this.Cursor = new Cursor(CursorType.Crosshair);
      // start or end adding
      m_custom_curve.OnAddButton(true);
    }

    public void OnDeleteClick(object sender, EventArgs e)
    {
      // Deleting or selecting changes what the control can do next, so the Add, Delete and Select
      // All states and the legend are recomputed.
      m_custom_curve.DeleteSelectedPoints();
      EnableDisableControls();
    }
    
    public void OnSelectAllClick(object sender, EventArgs e)
    {
      m_custom_curve.SelectAllPoints(true);
      EnableDisableControls();
    }

    public void CustomCurveChanged(object sender, PropertyChangedEventArgs e)
    {
      // Skips changes caused by ApplyGraphXml, so only edits made in the control are persisted.
      if (m_setting_graph_from_backend)
        return;
      string graphxml = "";
      // save graph !!
      m_custom_curve.GetGraphXML(ref graphxml);
      // Recording the written XML lets a later RefreshGraph recognize the same XML coming back
      // from the content and skip reapplying it.
      m_last_graph_xml = graphxml;
      // call to parameters here
      WriteGraph(graphxml);
    }

    private void OnRClick(object sender, EventArgs e)
    {
      // Channel indices 0 to 3 are R, G, B and A throughout. The toggle inverts the flag cached by
      // the last EnableDisableControls, then re-reads the real state.
      m_custom_curve.SetCurveEnabled(0, !m_r_enable);
      EnableDisableControls();
    }

    private void OnGClick(object sender, EventArgs e)
    {
      m_custom_curve.SetCurveEnabled(1, !m_g_enable);
      EnableDisableControls();
    }

    private void OnBClick(object sender, EventArgs e)
    {
      m_custom_curve.SetCurveEnabled(2, !m_b_enable);
      EnableDisableControls();
    }

    private void OnAClick(object sender, EventArgs e)
    {
      m_custom_curve.SetCurveEnabled(3, !m_a_enable);
      EnableDisableControls();
    }

    private void OnResetDisplay(object sender, EventArgs e)
    {
      m_custom_curve.ResetDisplay();
    }

    private void OnResetClick(object sender, EventArgs e)
    {
      m_custom_curve.ResetGraph();
    }

    public override void OnViewModelActivated(object sender, EventArgs e)
    {
      base.OnViewModelActivated(sender, e);
      // The curve control is initialized from the view model before the stored graph is applied;
      // visibility and button states are then derived from the loaded graph.
      m_custom_curve.InitializeViewModel();
      SetGraph();
      DisplayData();
      EnableDisableControls();
    }
      
    private void SetCustomCurve()
    {
      // A missing CustomCurve value hides the section just as false does.
      if (!ViewModel.CustomCurve.HasValue)
      {
        m_custom_curve_on = false;
        return;
      }

      m_custom_curve_on = ViewModel.CustomCurve.Value;
    }

    private void WriteGraph(string xml)
    {
      ViewModel.WriteGraphXML(xml);
    }

    private string GetContentGraphXml()
    {
      // Returning null means there is no content, which tells callers to leave the graph
      // untouched. Otherwise a missing parameter becomes an empty string, because Convert.ToString
      // turns a null object into String.Empty.
      var content = ViewModel.RenderContent;
      if (content == null)
      {
        return null;
      }

      object value = content.GetParameter("custom-curve-data");
      string xml = Convert.ToString(value);
      return xml ?? "";
    }

    private void SetGraph()
    {
      // Unlike RefreshGraph, this applies unconditionally, so activation reloads the graph even
      // when the XML matches m_last_graph_xml.
      string xml = GetContentGraphXml();
      if (xml != null)
        ApplyGraphXml(xml);
    }

    private void RefreshGraph()
    {
      string xml = GetContentGraphXml();
      if (xml == null)
      {
        return;
      }

      // Ordinal comparison: identical XML, such as what CustomCurveChanged just wrote, is not
      // pushed back into the control.
      if (string.Equals(xml, m_last_graph_xml, StringComparison.Ordinal))
      {
        return;
      }

      ApplyGraphXml(xml);
    }

    private void ApplyGraphXml(string xml)
    {
      // Recorded before applying, so RefreshGraph's comparison sees this XML even if SetGraphXML
      // throws.
      m_last_graph_xml = xml;
      m_setting_graph_from_backend = true;
      // The finally block guarantees the suppression flag is cleared; otherwise CustomCurveChanged
      // would drop every later edit.
      try
      {
        m_custom_curve.SetGraphXML(xml);
      }
      finally
      {
        m_setting_graph_from_backend = false;
      }
    }

    public override void ViewModelChanged(object sender, PropertyChangedEventArgs e)
    {
      base.ViewModelChanged(sender, e);
      // Only the CustomCurve property changes this section's visibility and controls; other
      // properties are left to the base class.
      if (e.PropertyName.CompareTo("CustomCurve") == 0)
      {
        SetCustomCurve();
        EnableDisableControls();
      }
    }

    #endregion

    /// <summary>
    /// Rebuilds all UI state from the curve control. It caches each channel's enabled flag for the
    /// toggle handlers and highlights enabled channel buttons. Add, Delete and Select All are
    /// enabled by what the control reports as possible. Bold flags and segment colors are copied
    /// into the legend.
    /// </summary>
    public override void EnableDisableControls()
    {
      // RGBA flags
      m_r_enable = m_custom_curve.IsCurveEnabled(0);
      m_g_enable = m_custom_curve.IsCurveEnabled(1);
      m_b_enable = m_custom_curve.IsCurveEnabled(2);
      m_a_enable = m_custom_curve.IsCurveEnabled(3);

      // RGBA make color
      if (m_r_enable)
        m_r_button.BackgroundColor = SystemColors.Highlight;
      else
        m_r_button.BackgroundColor = SystemColors.Control;
      if (m_g_enable)
        m_g_button.BackgroundColor = SystemColors.Highlight;
      else
        m_g_button.BackgroundColor = SystemColors.Control;
      if (m_b_enable)
        m_b_button.BackgroundColor = SystemColors.Highlight;
      else
        m_b_button.BackgroundColor = SystemColors.Control;
      if (m_a_enable)
        m_a_button.BackgroundColor = SystemColors.Highlight;
      else
        m_a_button.BackgroundColor = SystemColors.Control;

      // Add button enable - add
      m_add_button.Enabled = m_custom_curve.CanAddPointToActiveCurves();

      // Delete button enable
      m_delete_button.Enabled = m_custom_curve.CanDeleteSelectedPoints();

      // Select all button enable
      m_select_all_button.Enabled = m_custom_curve.CanSelectAllPoints();

      // Gray / ungray labels and change colors

      // RGBA labels
      m_curve_colors.REnabled = m_r_enable;
      m_curve_colors.GEnabled = m_g_enable;
      m_curve_colors.BEnabled = m_b_enable;
      m_curve_colors.AEnabled = m_a_enable;

      m_curve_colors.RDrawBoldName = m_custom_curve.DrawBoldName(0);
      m_curve_colors.GDrawBoldName = m_custom_curve.DrawBoldName(1);
      m_curve_colors.BDrawBoldName = m_custom_curve.DrawBoldName(2);
      m_curve_colors.ADrawBoldName = m_custom_curve.DrawBoldName(3);

      // label color change based on r, g, b, a
      m_curve_colors.RColor = m_custom_curve.SegmentColor(0);
      m_curve_colors.GColor = m_custom_curve.SegmentColor(1);
      m_curve_colors.BColor = m_custom_curve.SegmentColor(2);
      m_curve_colors.AColor = m_custom_curve.SegmentColor(3);
      // The legend's values are plain fields, so it has to be invalidated explicitly to repaint.
      m_curve_colors.Invalidate();
    }

    /// <summary>
    /// Has no effect for this section.
    /// </summary>
    public override void CanVaries(bool can)
    {
    }

    public override void DisplayData()
    {
      // Visibility and graph are read after the view model's own DisplayData; RefreshGraph skips
      // the reload when the content's XML equals the last applied or written graph.
      ViewModel.DisplayData();
      SetCustomCurve();
      RefreshGraph();
    }
  }
}
