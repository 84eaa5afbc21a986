/*
 * Builds the Eto side panel for the draft angle analysis display mode and its shared view model.
 * Most controls bind to one singleton view model whose angle range, iso-curve flag and up
 * direction are stored in ApplicationSettings. The curve-option flags are kept on the singleton
 * and copied into a per-document view model when checkboxes change and again before draft curves
 * are created. The direction is picked in two steps: choose an option in the dropdown, then
 * "Set..." prompts in Rhino, writes the up direction and redraws.
 */
#pragma warning disable CA1416 // Validate platform compatibility

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Runtime;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.DocObjects;
using Rhino.Resources;

namespace Commands.UI.DraftAngleAnalysis
{
  /// <summary>
  /// PanelId returns typeof(DraftAngleAnalysisPanel).GUID, which comes from this attribute, so
  /// changing it changes the panel's identity.
  /// </summary>
  [Guid("FE0CBB9E-336B-4482-9ABE-B94B35B008FD")]
  public class DraftAngleAnalysisPanel : AnalysisDisplayPanel
  {
    /// <summary>
    /// Shows the colour legend bitmap chosen by DrawGradient, fixed at 60 by 100 beside the range
    /// inputs.
    /// </summary>
    private readonly ImageView m_gradient = new ImageView();

    public DraftAngleAnalysisPanel(RhinoDoc doc) : base(VisualAnalysisMode.RhinoDraftAngleAnalysisModeId)
    {
      var svm = DraftAngleAnalysisStaticViewModel.Instance;
      // The per-document view model comes from whichever document is active when the panel is
      // built, found through the singleton's DocumentSerialNumber.
      var vm = DraftAngleAnalysisViewModel.FromDoc(RhinoDoc.FromRuntimeSerialNumber(svm.DocumentSerialNumber));

      var size = RhinoLayout.Spacing(RhinoLayout.SpacingType.Default);
      m_gradient.Size = new Size(60, 100);

      // The inputs commit only on Enter or validation. Each range setter rebuilds the whole
      // Interval from the other end's current value.
      var max_range_input = new NumericUpDownWithUnitParsing(true) { DecimalPlaces = 1, ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.EnterKeyDownAndValidated };
      max_range_input.BindDataContext((NumericUpDownWithUnitParsing c) => c.Value, (DraftAngleAnalysisStaticViewModel m) => m.MaxRange, DualBindingMode.TwoWay);
      var divider = new Label { VerticalAlignment = VerticalAlignment.Center };
      // The label shows MidRange, which refreshes whenever either end changes because both setters
      // raise MidRange. For example, max 10 and min -10 show "0.00".
      divider.BindDataContext((Label c) => c.Text, (DraftAngleAnalysisStaticViewModel m) => m.MidRange, DualBindingMode.TwoWay);
      var min_range_input = new NumericUpDownWithUnitParsing(true) { DecimalPlaces = 1, ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.EnterKeyDownAndValidated };
      min_range_input.BindDataContext((NumericUpDownWithUnitParsing c) => c.Value, (DraftAngleAnalysisStaticViewModel m) => m.MinRange, DualBindingMode.TwoWay);
      // The divider row stretches (ScaleHeight) while the min row does not, so max sits at the top
      // and min at the bottom beside the gradient image.
      var input_table = new TableLayout { Spacing = new Size(6, 6), Padding = new Padding(0, 18, 0, 20) };
      input_table.Rows.Add(new TableRow(new TableCell(max_range_input)));
      input_table.Rows.Add(new TableRow(new TableCell(divider)) { ScaleHeight = true });
      input_table.Rows.Add(new TableRow(new TableCell(min_range_input)) { ScaleHeight = false });
      var range_table_layout = new TableLayout { Spacing = size, Padding = new Padding(0) };
      range_table_layout.Rows.Add(new TableRow(new TableCell(m_gradient), new TableCell(input_table, true)));

      var show_edges_checkbox = new CheckBox { Text = Localization.LocalizeString("Show edges and isocurves", 2022) };
      show_edges_checkbox.BindDataContext((CheckBox c) => c.Checked, (DraftAngleAnalysisStaticViewModel m) => m.ShowIsoCurve, DualBindingMode.TwoWay);
      var parting_curves_checkbox = new CheckBox { Text = Localization.LocalizeString("Add mid draft curve", 2023) };
      parting_curves_checkbox.BindDataContext((CheckBox c) => c.Checked, (DraftAngleAnalysisStaticViewModel m) => m.AddPartingCurves, DualBindingMode.TwoWay);
      // The checkbox binds to the singleton, and this handler mirrors the singleton's flag into
      // the document view model so both stay in step.
      parting_curves_checkbox.CheckedChanged += (sender, args) =>
      {
        vm.AddPartingCurves = svm.AddPartingCurves;
      };
      var add_max_draft_curve_checkbox = new CheckBox { Text = Localization.LocalizeString("Add max. draft curve", 2024) };
      add_max_draft_curve_checkbox.BindDataContext((CheckBox c) => c.Checked, (DraftAngleAnalysisStaticViewModel m) => m.AddMaxDraftCurves, DualBindingMode.TwoWay);
      add_max_draft_curve_checkbox.CheckedChanged += (sender, args) =>
      {
        vm.AddMaxDraftCurve = svm.AddMaxDraftCurves;
      };

      var add_min_draft_curve_checkbox = new CheckBox { Text = Localization.LocalizeString("Add min. draft curve", 2025) };
      add_min_draft_curve_checkbox.BindDataContext((CheckBox c) => c.Checked, (DraftAngleAnalysisStaticViewModel m) => m.AddMinDraftCurves, DualBindingMode.TwoWay);
      add_min_draft_curve_checkbox.CheckedChanged += (sender, args) =>
      {
        vm.AddMinDraftCurve = svm.AddMinDraftCurves;
      };

      // Giving the button the document view model as DataContext keeps it off the singleton that
      // the panel sets as DataContext below.
      var adjust_mesh_button = new Button { Text = Localization.LocalizeString("Adjust Mesh", 2026), DataContext = vm };
      adjust_mesh_button.Click += (sender, args) =>
      {
        vm?.AdjustMesh();
      };

      var add_objects_button = new Button { Text = Localization.LocalizeString("Add Objects", 2027) };
      add_objects_button.Click += (sender, args) =>
      {
        OnAddRemoveObjects(true);
      };
      var remove_objects_button = new Button { Text = Localization.LocalizeString("Remove Objects", 2028) };
      remove_objects_button.Click += (sender, args) =>
      {
        OnAddRemoveObjects(false);
      };

      // Enabled binds to the document view model through this button's own DataContext, not to the
      // singleton.
      var parting_line_button = new Button { Text = Localization.LocalizeString("Create Draft Curves", 2029), DataContext = vm };
      parting_line_button.BindDataContext((Button c) => c.Enabled, (DraftAngleAnalysisViewModel m) => m.EnablePartingLineButton, DualBindingMode.TwoWay, false, false);
      parting_line_button.Click += (sender, args) =>
      {
        // All three flags are re-copied so the document view model matches the checkboxes at the
        // moment of the call. The singleton's direction and current angle range are then passed
        // along.
        if (vm == null) return;
        vm.AddMaxDraftCurve = svm.AddMaxDraftCurves;
        vm.AddMinDraftCurve = svm.AddMinDraftCurves;
        vm.AddPartingCurves = svm.AddPartingCurves;
        vm.AddPartingLine(svm.DirectionVector, svm.MaxRange, svm.MinRange);
      };

      // The selected index is consumed by the switch in SetViewProjectionClick, so list order and
      // case numbers must stay aligned.
      var projections_dropdown = new DropDown { };
      projections_dropdown.BindDataContext((DropDown c) => c.DataStore, (DraftAngleAnalysisStaticViewModel m) => m.ViewProjectionsOptionList, DualBindingMode.TwoWay);
      projections_dropdown.BindDataContext((DropDown c) => c.SelectedIndex, (DraftAngleAnalysisStaticViewModel m) => m.SelectedProjectionOptionIndex, DualBindingMode.TwoWay);
      var set_projections_button = new Button { Text = Localization.LocalizeString("Set...", 2030) };
      set_projections_button.Click += (sender, args) =>
      {
        svm.SetViewProjectionClick();
      };
      var options_layout = new TableLayout { Spacing = new Size(0, 4) };
      options_layout.Rows.Add(new LabelSeparator { Text = Localization.LocalizeString("Set direction by", 2031) });
      options_layout.Rows.Add(new TableRow(new TableCell(projections_dropdown)));
      options_layout.Rows.Add(new TableRow(new TableCell(set_projections_button)));
      options_layout.Rows.Add(new LabelSeparator());
      options_layout.Rows.Add(new TableRow(new TableCell(show_edges_checkbox)));
      options_layout.Rows.Add(new TableRow(new TableCell(add_max_draft_curve_checkbox)));
      options_layout.Rows.Add(new TableRow(new TableCell(parting_curves_checkbox)));
      options_layout.Rows.Add(new TableRow(new TableCell(add_min_draft_curve_checkbox)));
      options_layout.Rows.Add(new LabelSeparator());
      options_layout.Rows.Add(new TableRow(new TableCell(parting_line_button)));
      options_layout.Rows.Add(new TableRow(new TableCell(adjust_mesh_button)));
      options_layout.Rows.Add(new TableRow(new TableCell(add_objects_button)));
      options_layout.Rows.Add(new TableRow(new TableCell(remove_objects_button)));

      var main_layout = new TableLayout { Spacing = size };
      main_layout.Rows.Add(new TableRow(new TableCell(range_table_layout, true)) { ScaleHeight = false });
      main_layout.Rows.Add(options_layout);
      // An empty label in a height-scaling last row absorbs extra space and keeps the controls
      // packed at the top.
      main_layout.Rows.Add(new TableRow(new TableCell(new Label())) { ScaleHeight = true });

      Content = main_layout;
      // Set after all bindings are created. Every control without its own DataContext resolves its
      // bindings against the singleton.
      DataContext = svm;

      DrawGradient();

      set_projections_button.DataContext = vm;
      // Turns iso-curves on whenever a panel is built. If the setting is already true, SetProperty
      // reports no change and no redraw happens.
      svm.ShowIsoCurve = true;
    }

    public static Guid PanelId
    {
      get
      {
        var type = typeof(DraftAngleAnalysisPanel);
        return type.GUID;
      }
    }

    /// <summary>
    /// Uses the dark-variant bitmap only when running on macOS in dark mode; every other case uses
    /// the default bitmap.
    /// </summary>
    private void DrawGradient()
    {
      var img = Rhino.Resources.Assets.Rhino.Eto.Bitmaps.TryGet(ResourceIds.DraftAnglePng);

      // use a different image if we are running on OSX in dark mode
      if (HostUtils.RunningOnOSX && HostUtils.RunningInDarkMode)
      {
        img = Rhino.Resources.Assets.Rhino.Eto.Bitmaps.TryGet(ResourceIds.DraftAngleDarkPng);
      }

      m_gradient.Image = img;
    }
  }

  /// <summary>
  /// A process-wide singleton (private constructor) shared by every panel. Range, iso-curve and
  /// direction read and write ApplicationSettings directly. The curve flags and dropdown index live
  /// only in this object's fields.
  /// </summary>
  public class DraftAngleAnalysisStaticViewModel : ViewModel
  {
    private static DraftAngleAnalysisStaticViewModel g_instance;

    /// <summary>
    /// Created lazily on first access and then reused.
    /// </summary>
    public static DraftAngleAnalysisStaticViewModel Instance
    {
      get
      {
        return g_instance ?? (g_instance = new DraftAngleAnalysisStaticViewModel());
      }
    }

    /// <summary>
    /// The index of each entry is the case number handled in SetViewProjectionClick: 0 world Z, 1
    /// CPlane, 2 view, 3 two points, 4 curve or edge.
    /// </summary>
    public List<string> ViewProjectionsOptionList { get; set; } = new List<string>
    {
      Localization.LocalizeString("World Z", 2032),
      Localization.LocalizeString("CPlane Z", 2033),
      Localization.LocalizeString("View based", 2034),
      Localization.LocalizeString("Two points", 2035),
      Localization.LocalizeString("Curve or edge", 2036)
    };

    private int m_selected_projection_option_index;

    private DraftAngleAnalysisStaticViewModel() : base() { }

    /// <summary>
    /// Re-read on every call, so it follows the currently active document and yields 0 when there
    /// is none.
    /// </summary>
    public uint DocumentSerialNumber => RhinoDoc.ActiveDoc?.RuntimeSerialNumber ?? 0;

    /// <summary>
    /// Upper end of the stored angle interval (T1).
    /// </summary>
    public double MaxRange
    {
      get => ApplicationSettings.DraftAngleAnalysisSettings.AngleRange.T1;
      // SetProperty compares against a local copy of the stored value. Only when the value differs
      // is a new Interval written, with the current MinRange as T0. For example, range [-5, 5]
      // with max set to 8 stores [-5, 8], and MidRange becomes "1.50". No ordering between min and
      // max is enforced here.
      set
        {
          var range = MaxRange;
          if (SetProperty(value, ref range))
          {
            ApplicationSettings.DraftAngleAnalysisSettings.AngleRange = new Interval(MinRange, value);
            RaisePropertyChanged(nameof(MaxRange));
            RaisePropertyChanged(nameof(MidRange));
          }
        }
      }

      /// <summary>
      /// Average of the two ends formatted with two decimals. For example, max 5 and min 2 give
      /// "3.50".
      /// </summary>
      public string MidRange => ((MaxRange + MinRange) / 2.0).ToString("N2");

      public double MinRange
      {
        get => ApplicationSettings.DraftAngleAnalysisSettings.AngleRange.T0;
        // Mirrors the MaxRange setter, keeping the current MaxRange as T1 and notifying both
        // MinRange and MidRange.
        set
        {
          var range = MinRange;
          if (SetProperty(value, ref range))
          {
            ApplicationSettings.DraftAngleAnalysisSettings.AngleRange = new Interval(value, MaxRange);
            RaisePropertyChanged(nameof(MinRange));
            RaisePropertyChanged(nameof(MidRange));
          }
        }
      }

      public bool ShowIsoCurve
      {
        get => ApplicationSettings.DraftAngleAnalysisSettings.ShowIsoCurves;
        // A change is written to settings and all documents are redrawn, since the analysis
        // display draws edges and isocurves from this setting.
        set
        {
          var show_iso = ShowIsoCurve;
          if (SetProperty(value, ref show_iso))
          {
            ApplicationSettings.DraftAngleAnalysisSettings.ShowIsoCurves = value;
            RaisePropertyChanged(nameof(ShowIsoCurve));
            AnalysisDisplayPanel.RedrawAllDocuments();
          }
        }
      }

      private bool m_add_max_draft_curves;
      private bool m_add_min_draft_curves;

      public bool AddMinDraftCurves
      {
        get => m_add_min_draft_curves;
        set => SetProperty(value, ref m_add_min_draft_curves);
      }

      public bool AddMaxDraftCurves
      {
        get => m_add_max_draft_curves;
        set => SetProperty(value, ref m_add_max_draft_curves);
      }

      private bool m_add_parting_curves;

      public bool AddPartingCurves
      {
        get => m_add_parting_curves;
        set => SetProperty(value, ref m_add_parting_curves);
      }

      public int SelectedProjectionOptionIndex
      {
        get => m_selected_projection_option_index;
        set => SetProperty(value, ref m_selected_projection_option_index);
      }
      /// <summary>
      /// Returns without doing anything if there is no active document. Focus moves to the main
      /// window so the pick prompts below run in the viewports. A cancelled pick returns
      /// Vector3d.Unset, leaving DirectionVector unchanged. An index outside 0–4 also changes
      /// nothing. UpDirection is then written again and the active document is redrawn.
      /// </summary>
      public void SetViewProjectionClick()
      {
        var doc = RhinoDoc.FromRuntimeSerialNumber(DocumentSerialNumber);
        if (doc == null)
          return;
        RhinoApp.SetFocusToMainWindow();

        switch (SelectedProjectionOptionIndex)
        {
          case 0: DirectionVector = Vector3d.ZAxis; break;
          case 1: { var dir = GetDirectionFromCPlane(); if (dir != Vector3d.Unset) { DirectionVector = dir; } } break;
          case 2: { var dir = GetDirectionFromCameraView(); if (dir != Vector3d.Unset) { DirectionVector = dir; } } break;
          case 3: { var dir = GetDirectionFromLine(); if (dir != Vector3d.Unset) { DirectionVector = dir; } } break;
          case 4: { var dir = GetDirectionFromCurve(); if (dir != Vector3d.Unset) { DirectionVector = dir; } } break;
        }
        ApplicationSettings.DraftAngleAnalysisSettings.UpDirection = DirectionVector;
        doc.Views.Redraw();
      }

      /// <summary>
      /// Uses the Z axis of the construction plane of the picked view's active viewport.
      /// </summary>
      private Vector3d GetDirectionFromCPlane()
      {
        Rhino.Display.RhinoView view;
        RhinoGet.GetView(Localization.LocalizeString("Select a view", 2037), out view);
        if (view == null)
          return Vector3d.Unset;
        return view.ActiveViewport.ConstructionPlane().ZAxis;
      }

      /// <summary>
      /// Prompts for two points and returns the vector from the first to the second, not unitized.
      /// For example, (0,0,0) to (0,0,5) gives (0,0,5).
      /// </summary>
      private Vector3d GetDirectionFromLine()
      {
        GetPoint getPoint1 = new GetPoint();
        getPoint1.SetCommandPrompt(Localization.LocalizeString("Select first point for direction line", 2217));
        getPoint1.Get();
        if (getPoint1.Result() != GetResult.Point)
          return Vector3d.Unset;
        GetPoint getPoint2 = new GetPoint();
        getPoint2.SetCommandPrompt(Localization.LocalizeString("Select second point for direction line", 2218));
        // Tracks from the first point and draws a rubber-band line, so the user sees the direction
        // while picking.
        getPoint2.SetBasePoint(getPoint1.Point(), true);
        getPoint2.DrawLineFromPoint(getPoint1.Point(), true);
        getPoint2.Get();
        if (getPoint2.Result() == GetResult.Point)
          return new Line(getPoint1.Point(), getPoint2.Point()).Direction;
        return Vector3d.Unset;
      }

      /// <summary>
      /// The filter accepts curves, Brep edges and mesh edges. The picked object's type decides how
      /// the direction is read. Curves and Brep edges give the tangent at their start, so reversing
      /// the curve flips the result.
      /// </summary>
      private Vector3d GetDirectionFromCurve()
      {
        GetObject getObject = new GetObject();
        getObject.SetCommandPrompt(Localization.LocalizeString("Select curve or edge for direction", 2219));
        getObject.GeometryFilter = ObjectType.Curve | ObjectType.EdgeFilter | ObjectType.MeshEdge;
        getObject.Get();
        if (getObject.Result() != GetResult.Object)
          return Vector3d.Unset;

        var rhobj = getObject.Object(0).Object();
        switch (rhobj.ObjectType)
        {
          case ObjectType.Curve:
            var curve = rhobj.Geometry as Curve;
            if (curve == null)
              return Vector3d.Unset;
            return curve.TangentAtStart;

          case ObjectType.Mesh:

            // A mesh pick is accepted only as a topology edge. Its direction runs from the edge
            // line's start to its end.
            if (1 > getObject.Objects().Length || getObject.Objects()[0].GeometryComponentIndex.ComponentIndexType != ComponentIndexType.MeshTopologyEdge)
              return Vector3d.Unset;
            var mesh = getObject.Objects()[0].Mesh();
            if (mesh == null)
              return Vector3d.Unset;
            var dir = mesh.TopologyEdges.EdgeLine(getObject.Objects()[0].GeometryComponentIndex.Index).Direction;

            if (dir.IsValid)
              return dir;
            else return Vector3d.Unset;
          case ObjectType.Brep:
            // A Brep pick is accepted only as a Brep edge component, and the edge must be valid.
            if (1 > getObject.Objects().Length || getObject.Objects()[0].GeometryComponentIndex.ComponentIndexType != ComponentIndexType.BrepEdge)
              return Vector3d.Unset;
            var edge = getObject.Objects()[0].Edge();
            if (!edge.IsValid)
              return Vector3d.Unset;

            return edge.TangentAtStart;
          default: return Vector3d.Unset;
        }
      }

      /// <summary>
      /// The camera direction points into the scene, so negating it makes "up" point back toward
      /// the viewer.
      /// </summary>
      private Vector3d GetDirectionFromCameraView()
      {
        RhinoView view;
        RhinoGet.GetView(Localization.LocalizeString("Select view", 2038), out view);
        if (view == null)
          return Vector3d.Unset;
        return view.ActiveViewport.CameraDirection * -1;
      }

      public Vector3d DirectionVector
      {
        get => ApplicationSettings.DraftAngleAnalysisSettings.UpDirection;
        // The value is compared with the stored up direction. Only on a change is it written to
        // settings and all documents redrawn, so every analysis display picks up the new
        // direction.
        set
        {
          var vector = ApplicationSettings.DraftAngleAnalysisSettings.UpDirection;
          if (SetProperty(value, ref vector))
          {
            ApplicationSettings.DraftAngleAnalysisSettings.UpDirection = value;
            RaisePropertyChanged(nameof(DirectionVector));
            AnalysisDisplayPanel.RedrawAllDocuments();
          }
        }
      }
    }
}
