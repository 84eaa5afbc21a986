/*
 * Builds a side panel for the edge continuity analysis mode and keeps the panel and the native
 * analysis settings in step. The panel's constructor creates Eto controls and binds each one
 * two-way to a single static view model, so every panel instance edits the same state. Each view
 * model setter changes its backing field, pushes the new value to the native side through
 * UnsafeNativeMethods, and redraws all documents. The view model reads its starting values from
 * the native side when it is created. The Scale and ScaleName properties switch to one of three
 * scales according to the current continuity mode.
 */
using System;

using Rhino.UI;
using Rhino.Display;
using Rhino.UI.Controls;

using Eto.Forms;
using Eto.Drawing;

namespace Commands
{
  namespace UI
  {
    namespace EdgeContinuity
    {
/// <summary>
/// The Guid gives the panel a fixed identity, and the base constructor ties the panel to the edge
/// continuity visual analysis mode.
/// </summary>
[System.Runtime.InteropServices.Guid("F7CDA9C5-A66C-4AE6-87B5-89C24254E3B3")]
public class EdgeContinuityPanel : AnalysisDisplayPanel
{
  public EdgeContinuityPanel()
    : base(Rhino.Display.VisualAnalysisMode.RhinoEdgeContinuityAlalysisModeId)
  {
    // The DataContext must be set before the BindDataContext calls below so that they resolve
    // against the shared view model; the other bindings name vm directly.
    base.DataContext = vm;
    var line_padding = new Size(5, 5);
    // This gives a Size of 10 by 5, used as the spacing between the continuity radio buttons.
    var parent_line_padding = new Size(10, line_padding.Width);

    var scale_edit_padding = new Padding(line_padding.Width);

    var localize_assembly = typeof(EdgeContinuityPanel).Assembly;
    // This must run before the scale label is bound, because that binding replaces the label's
    // text with ScaleName, which returns these localized names.
    vm.SetScaleNames(
      Rhino.UI.Localization.LocalizeString("Distance scale", localize_assembly, 2039),
      Rhino.UI.Localization.LocalizeString("Tangency scale", localize_assembly, 2040),
      Rhino.UI.Localization.LocalizeString("Curvature scale", localize_assembly, 2041));

    //
    // continuity mode
    //
    Label cont_param_label = new Label { Text = Rhino.UI.Localization.LocalizeString("Continuity", localize_assembly, 2042) };
    // The radio items are added in the order Distance, Tangency, Curvature. The selected index is
    // cast straight to the mode enum, so this order must follow the enum's numbering, and only
    // indexes 0 to 2 are accepted.
    RadioButtonList cont_buttons = new RadioButtonList { Spacing = parent_line_padding, Orientation = Orientation.Vertical };
    cont_buttons.Items.Add(Rhino.UI.Localization.LocalizeString("Distance", localize_assembly, 2043));
    cont_buttons.Items.Add(Rhino.UI.Localization.LocalizeString("Tangency", localize_assembly, 2044));
    cont_buttons.Items.Add(Rhino.UI.Localization.LocalizeString("Curvature", localize_assembly, 2045));
    cont_buttons.SelectedIndexBinding.BindDataContext<EdgeContinuityViewmodel>(m => m.Continuity, DualBindingMode.TwoWay);

    //
    // scales
    //
    Label density_label = new Label { Text = Rhino.UI.Localization.LocalizeString("Density", localize_assembly, 2046) };
    // A density below 2 cannot be entered, and the value is kept to whole numbers to match the int
    // Density property.
    NumericStepper density_ctrl = new NumericStepper { MinValue = 2, MaximumDecimalPlaces = 0 };
    density_ctrl.Bind(c => c.Value, vm, m => m.Density, DualBindingMode.TwoWay);

    Label scale_param_label = new Label { Text = Rhino.UI.Localization.LocalizeString("Scale", localize_assembly, 2047) };
    // This label shows the name of whichever scale is active. Its text changes when Continuity
    // raises a change for ScaleName.
    scale_param_label.Bind(c => c.Text, vm, m => m.ScaleName, DualBindingMode.TwoWay);

    // The scale control always edits the active mode's scale through the Scale property. For
    // example, in Tangency mode, entering 3 sets TangencyScale to 3.
    NumericUpDownWithUnitParsing scale_ctrl = new NumericUpDownWithUnitParsing(isModelLength: true) { MinValue = 0, MaximumDecimalPlaces = 1, Increment = 1 };
    scale_ctrl.Bind(c => c.Value, vm, m => m.Scale, DualBindingMode.TwoWay);

    Label crv_tol_label = new Label { Text = Rhino.UI.Localization.LocalizeString("Curvature tolerance", localize_assembly, 2051) };
    // The three tolerance fields hide the stepper, accept values of 0 or more, and show up to 3
    // decimals.
    var crv_ctrl = new NumericUpDownWithUnitParsing(isModelLength: true) { ShowStepper = false, MinValue = 0, MaximumDecimalPlaces = 3 };
    crv_ctrl.Bind(c => c.Value, vm, m => m.CurvatureTolerance, DualBindingMode.TwoWay);

    Label tan_tol_label = new Label { Text = Rhino.UI.Localization.LocalizeString("Tangent tolerance", localize_assembly, 2052) };
    var tan_ctrl = new NumericUpDownWithUnitParsing(isModelLength: true) { ShowStepper = false, MinValue = 0, MaximumDecimalPlaces = 3 };
    tan_ctrl.Bind(c => c.Value, vm, m => m.TangentTolerance, DualBindingMode.TwoWay);

    Label dist_tol_label = new Label { Text = Rhino.UI.Localization.LocalizeString("Distance tolerance", localize_assembly, 2053) };
    var dist_ctrl = new NumericUpDownWithUnitParsing(isModelLength: true) { ShowStepper = false, MinValue = 0, MaximumDecimalPlaces = 3 };
    dist_ctrl.Bind(c => c.Value, vm, m => m.DistanceTolerance, DualBindingMode.TwoWay);

    //
    // colors
    //

    Label good_color_label = new Label { Text = Rhino.UI.Localization.LocalizeString("Good color", localize_assembly, 2054) };
    ColorPicker good_color = new ColorPicker { };
    // Eto colors are stored as they are in the view model, and each setter turns them into ARGB
    // integers for the native side.
    good_color.BindDataContext(c => c.Value, (EdgeContinuityViewmodel m) => m.GoodColor, DualBindingMode.TwoWay);

    Label bad_color_label = new Label { Text = Rhino.UI.Localization.LocalizeString("Bad color", localize_assembly, 2055) };
    ColorPicker bad_color = new ColorPicker { };
    bad_color.BindDataContext(c => c.Value, (EdgeContinuityViewmodel m) => m.BadColor, DualBindingMode.TwoWay);

    Label max_color_label = new Label { Text = Rhino.UI.Localization.LocalizeString("Max color", localize_assembly, 2056) };
    ColorPicker max_color = new ColorPicker { };
    max_color.BindDataContext(c => c.Value, (EdgeContinuityViewmodel m) => m.MaxColor, DualBindingMode.TwoWay);

    //
    // separator for labels
    //
    LabelSeparator labels = new LabelSeparator { Text = Rhino.UI.Localization.LocalizeString("Labels", localize_assembly, 2057) };

    // Empty labels fill the first column so that the checkboxes and buttons line up under the
    // value controls.
    Label distance_label = new Label { Text = "" };
    CheckBox distance_cb = new CheckBox { Text = Rhino.UI.Localization.LocalizeString("Show distance", localize_assembly, 2058) };
    distance_cb.CheckedBinding.BindDataContext((EdgeContinuityViewmodel m) => m.ShowDistance, DualBindingMode.TwoWay);

    Label tangency_label = new Label { Text = "" };
    CheckBox tangency_cb = new CheckBox { Text = Rhino.UI.Localization.LocalizeString("Show tangency", localize_assembly, 2059) };
    tangency_cb.CheckedBinding.BindDataContext((EdgeContinuityViewmodel m) => m.ShowTangency, DualBindingMode.TwoWay);

    Label curvature_label = new Label { Text = "" };
    CheckBox curvature_cb = new CheckBox { Text = Rhino.UI.Localization.LocalizeString("Show curvature", localize_assembly, 2060) };
    curvature_cb.CheckedBinding.BindDataContext((EdgeContinuityViewmodel m) => m.ShowCurvature, DualBindingMode.TwoWay);

    //
    // buttons for op
    //
    Button add_pair_button = new Button { Text = Rhino.UI.Localization.LocalizeString("Add edge pair", localize_assembly, 2061) };
    // The shared base handler is called with true to add edge pairs and with false to remove them.
    add_pair_button.Click += (s, e) => { OnAddRemoveObjects(true); };

    Button rem_pair_button = new Button { Text = Rhino.UI.Localization.LocalizeString("Remove edge pair", localize_assembly, 2062) };
    rem_pair_button.Click += (s, e) => { OnAddRemoveObjects(false); };

    Button rem_all_pairs_button = new Button { Text = Rhino.UI.Localization.LocalizeString("Remove all edge pairs", localize_assembly, 2063) };
    rem_all_pairs_button.Click += (sender, e) => { Rem_all_pairs_button_Click(sender, e); };

    // layout panel and components
    var layout = new TableLayout();
    layout.Padding = 16;
    layout.Spacing = new Size(5, 5);
    // In Eto, the trailing null cell takes up the spare width, so the radio list keeps its natural
    // size.
    layout.Rows.Add(new TableRow(cont_param_label, cont_buttons, null));
    layout.Rows.Add(new TableRow(density_label, density_ctrl));
    layout.Rows.Add(new TableRow(scale_param_label, scale_ctrl));
    layout.Rows.Add(new TableRow(crv_tol_label, crv_ctrl));
    layout.Rows.Add(new TableRow(tan_tol_label, tan_ctrl));
    layout.Rows.Add(new TableRow(dist_tol_label, dist_ctrl));
    layout.Rows.Add(new TableRow(good_color_label, good_color));
    layout.Rows.Add(new TableRow(bad_color_label, bad_color));
    layout.Rows.Add(new TableRow(max_color_label, max_color));
    layout.Rows.Add(new TableRow(labels));
    layout.Rows.Add(new TableRow(distance_label, distance_cb));
    layout.Rows.Add(new TableRow(tangency_label, tangency_cb));
    layout.Rows.Add(new TableRow(curvature_label, curvature_cb));
    layout.Rows.Add(new TableRow(new Label { Text = "" }));
    layout.Rows.Add(new TableRow(new Label { Text = "" }, add_pair_button));
    layout.Rows.Add(new TableRow(new Label { Text = "" }, rem_pair_button));
    layout.Rows.Add(new TableRow(new Label { Text = "" }, rem_all_pairs_button));

    //
    // separator
    //
    layout.Rows.Add(null);

    this.Content = layout;
  }

  void Rem_all_pairs_button_Click(object sender, EventArgs e)
  {
    // The native side clears every pair, and then the views are redrawn.
    vm.RemoveAllEdgeContinuityPairs();
  }

  void ScaleStep(object sender, StepperEventArgs e)
  {
    var sc = sender as NumericUpDownWithUnitParsing;
    var dblValue = e.Direction == StepperDirection.Up ? sc.Value * 10 : sc.Value / 10;
    sc.Value = dblValue;
  }

  /// <summary>
  /// This static field is set up with the type, before the constructor runs, so the constructor can
  /// use it. It is shared by every panel, so all of them show and change the same settings.
  /// </summary>
  static EdgeContinuityViewmodel vm = new EdgeContinuityViewmodel();
}

/// <summary>
/// Wraps the native edge continuity settings as bindable properties. When SetProperty reports a
/// change, the setter forwards the value to the native side and redraws all documents.
/// </summary>
class EdgeContinuityViewmodel : ViewModel
{
  public int Density
  {
    get { return m_density; }
    set
    {
      // If the value has not changed, neither the native call nor the redraw happens.
      if (SetProperty(value, ref m_density, "Density"))
      {
        UnsafeNativeMethods.CRhEdgeContinuity_SetDensity(m_density);
        RedrawViews();
      }
    }
  }

  public int Continuity
  {
    get { return (int)m_continuity; }
    set
    {
      // Any index outside 0 to 2 is dropped with no change, no notification and no redraw.
      if (value < 0 || value > 2)
        return;
      if (SetProperty((Rhino.Display.VisualAnalysisMode.EdgeContinuityMode)value, ref m_continuity, "Continuity"))
      {
        // Scale and ScaleName depend on the mode, so change events are raised for them. This makes
        // the bound scale control and its label show the new mode's scale.
        RaisePropertyChanged("Scale");
        RaisePropertyChanged("ScaleName");
        UnsafeNativeMethods.CRhEdgeContinuity_SetContinuity(m_continuity);
        RedrawViews();
      }
    }
  }

  public double Scale
  {
    get
    {
      // Distance and Tangency have their own branches, and every other mode value reads the
      // curvature scale.
      if (m_continuity == Rhino.Display.VisualAnalysisMode.EdgeContinuityMode.Distance)
        return DistanceScale;
      else if (m_continuity == Rhino.Display.VisualAnalysisMode.EdgeContinuityMode.Tangency)
        return TangencyScale;
      else
        return CurvatureScale;
    }
    set
    {
      // The value is sent to the matching per-mode property, which does its own native update and
      // notification. A mode that is not one of the three returns here without redrawing.
      if (m_continuity == Rhino.Display.VisualAnalysisMode.EdgeContinuityMode.Distance)
        DistanceScale = value;
      else if (m_continuity == Rhino.Display.VisualAnalysisMode.EdgeContinuityMode.Tangency)
        TangencyScale = value;
      else if (m_continuity == Rhino.Display.VisualAnalysisMode.EdgeContinuityMode.Curvature)
        CurvatureScale = value;
      else
        return;

      RedrawViews();
    }
  }

  public string ScaleName
  {
    get
    {
      // The names start as the English defaults given in the fields and are replaced by
      // SetScaleNames.
      if (m_continuity == Rhino.Display.VisualAnalysisMode.EdgeContinuityMode.Distance)
        return m_distance_scale_name;
      else if (m_continuity == Rhino.Display.VisualAnalysisMode.EdgeContinuityMode.Tangency)
        return m_tangency_scale_name;
      else
        return m_curvature_scale_name;
    }
  }
  public void SetScaleNames(string dist_scale_name, string tan_scale_name, string crv_scale_name)
  {
    // No change event is raised here, so the names must be set before anything binds to ScaleName.
    m_distance_scale_name = dist_scale_name;
    m_tangency_scale_name = tan_scale_name;
    m_curvature_scale_name = crv_scale_name;
  }

  public double DistanceScale
  {
    get { return m_distance_scale; }
    set
    {
      if (SetProperty(value, ref m_distance_scale, "DistanceScale"))
      {
        UnsafeNativeMethods.CRhEdgeContinuity_SetDistanceScale(m_distance_scale);
        RedrawViews();
      }
    }
  }

  public double TangencyScale
  {
    get { return m_tangency_scale; }
    set
    {
      if (SetProperty(value, ref m_tangency_scale, "TangencyScale"))
      {
        UnsafeNativeMethods.CRhEdgeContinuity_SetTangencyScale(m_tangency_scale);
        RedrawViews();
      }
    }
  }

  public double CurvatureScale
  {
    get { return m_curvature_scale; }
    set
    {
      if (SetProperty(value, ref m_curvature_scale, "CurvatureScale"))
      {
        UnsafeNativeMethods.CRhEdgeContinuity_SetCurvatureScale(m_curvature_scale);
        RedrawViews();
      }
    }
  }

  public double CurvatureTolerance
  {
    get { return m_crv_tolerance; }
    set
    {
      if (SetProperty(value, ref m_crv_tolerance, "CurvatureTolerance"))
      {
        UnsafeNativeMethods.CRhEdgeContinuity_SetCurvatureTolerance(m_crv_tolerance);
        RedrawViews();
      }
    }
  }

  public double TangentTolerance
  {
    get { return m_tan_tolerance; }
    set
    {
      if (SetProperty(value, ref m_tan_tolerance, "TangentTolerance"))
      {
        UnsafeNativeMethods.CRhEdgeContinuity_SetTangentTolerance(m_tan_tolerance);
        RedrawViews();
      }
    }
  }

  public double DistanceTolerance
  {
    get { return m_dist_tolerance; }
    set
    {
      if (SetProperty(value, ref m_dist_tolerance, "DistanceTolerance"))
      {
        UnsafeNativeMethods.CRhEdgeContinuity_SetDistanceTolerance(m_dist_tolerance);
        RedrawViews();
      }
    }
  }

  public Color GoodColor
  {
    get { return m_good_color; }
    set
    {
      if (SetProperty(value, ref m_good_color, "GoodColor"))
      {
        // The native side takes the color as a packed ARGB integer. Color.FromArgb in the field
        // initializers turns it back into a Color.
        UnsafeNativeMethods.CRhEdgeContinuity_SetGoodHairColor(m_good_color.ToArgb());
        RedrawViews();
      }
    }
  }

  public Color BadColor
  {
    get { return m_bad_color; }
    set
    {
      if (SetProperty(value, ref m_bad_color, "BadColor"))
      {
        UnsafeNativeMethods.CRhEdgeContinuity_SetBadHairColor(m_bad_color.ToArgb());
        RedrawViews();
      }
    }
  }

  public Color MaxColor
  {
    get { return m_max_color; }
    set
    {
      if (SetProperty(value, ref m_max_color, "MaxColor"))
      {
        UnsafeNativeMethods.CRhEdgeContinuity_SetMaxHairColor(m_max_color.ToArgb());
        RedrawViews();
      }
    }
  }

  public bool ShowDistance
  {
    get { return m_show_distance; }
    set
    {
      if (SetProperty(value, ref m_show_distance, "ShowDistance"))
      {
        UnsafeNativeMethods.CRhEdgeContinuity_SetShowDistance(m_show_distance);
        RedrawViews();
      }
    }
  }

  public bool ShowTangency
  {
    get { return m_show_tangency; }
    set
    {
      if (SetProperty(value, ref m_show_tangency, "ShowTangency"))
      {
        UnsafeNativeMethods.CRhEdgeContinuity_SetShowTangency(m_show_tangency);
        RedrawViews();
      }
    }
  }

  public bool ShowCurvature
  {
    get { return m_show_curvature; }
    set
    {
      if (SetProperty(value, ref m_show_curvature, "ShowCurvature"))
      {
        UnsafeNativeMethods.CRhEdgeContinuity_SetShowCurvature(m_show_curvature);
        RedrawViews();
      }
    }
  }

  public void RemoveAllEdgeContinuityPairs()
  {
    UnsafeNativeMethods.CRhEdgeContinuity_RemoveAllEdgeContinuityPairs();
    RedrawViews();
  }

  public void ModeOff()
  {
    UnsafeNativeMethods.CRhEdgeContinuity_Off();
    RedrawViews();
  }

  /// <summary>
  /// Every change redraws all open documents, not only the active view.
  /// </summary>
  void RedrawViews()
  {
    AnalysisDisplayPanel.RedrawAllDocuments();
  }

  /// <summary>
  /// Each field is loaded from the native side when the view model is created. With the single
  /// static instance, this happens once, and later native changes made outside these setters are
  /// not read back.
  /// </summary>
  VisualAnalysisMode.EdgeContinuityMode m_continuity = UnsafeNativeMethods.CRhEdgeContinuity_Continuity();
  int m_density = UnsafeNativeMethods.CRhEdgeContinuity_Density();
  string m_distance_scale_name = "Distance scale", m_tangency_scale_name = "Tangency scale", m_curvature_scale_name = "Curvature scale";
  double m_distance_scale = UnsafeNativeMethods.CRhEdgeContinuity_DistanceScale();
  double m_tangency_scale = UnsafeNativeMethods.CRhEdgeContinuity_TangencyScale();
  double m_curvature_scale = UnsafeNativeMethods.CRhEdgeContinuity_CurvatureScale();
  double m_crv_tolerance = UnsafeNativeMethods.CRhEdgeContinuity_CurvatureTolerance();
  double m_tan_tolerance = UnsafeNativeMethods.CRhEdgeContinuity_TangentTolerance();
  double m_dist_tolerance = UnsafeNativeMethods.CRhEdgeContinuity_DistanceTolerance();
  
  Color m_good_color = Color.FromArgb(UnsafeNativeMethods.CRhEdgeContinuity_GoodHairColor());
  Color m_bad_color = Color.FromArgb(UnsafeNativeMethods.CRhEdgeContinuity_BadHairColor());
  Color m_max_color = Color.FromArgb(UnsafeNativeMethods.CRhEdgeContinuity_MaxHairColor());
  
  bool m_show_distance = UnsafeNativeMethods.CRhEdgeContinuity_ShowDistance();
  bool m_show_tangency = UnsafeNativeMethods.CRhEdgeContinuity_ShowTangency();
  bool m_show_curvature = UnsafeNativeMethods.CRhEdgeContinuity_ShowCurvature();
}

    }
  }
}
