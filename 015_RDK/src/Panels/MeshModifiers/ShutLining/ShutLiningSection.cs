/*
 * Shows and edits the shut-lining settings of the selected Rhino objects in a properties-page
 * panel built with Eto. DisplayData fetches a ShutLiningParameters object for the document and
 * fills the on switch, the curve grid, and the faceted and auto-update boxes. Selecting grid rows
 * loads each curve's radius, profile, pull and raised values into the curve group and highlights
 * those curves. Control handlers write changes back inside m_page.ModifyPage, mostly through
 * ApplyToSelectedCurves and WriteCurveData, then redraw. DisplayData and the selection and profile
 * handlers detach the handlers with UnRegisterControls before setting control values, so filling
 * the controls does not trigger the write-back handlers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Rhino;
using Rhino.DocObjects;
using Rhino.PlugIns;
using Rhino.UI;
using Rhino.UI.Controls;
using Eto.Forms;
using Eto.Drawing;
using RDK.Controls;
using Rhino.Render;

namespace RDK.Panels.MeshModifiers.ShutLining
{
  /// <summary>
  /// An EtoUI panel that contains all the contents for shut lining properties
  /// </summary>
  class ShutLiningSection : MeshModifierSection
  {
    // A hook to prevent binding events
    bool m_hooks = false;

    /// <summary>
    /// Tracks whether the control event handlers are attached. RegisterControls and
    /// UnRegisterControls check it, so handlers are added at most once and removed only when
    /// present.
    /// </summary>
    bool m_control_hook;

    /// <summary>
    /// Shut-lining settings for the current document. They are fetched again in DisplayData and
    /// Add, and most handlers return early while this is null.
    /// </summary>
    ShutLiningParameters m_parameters;

    ToggleSwitch m_is_on_cb;
    Label m_is_on_lb;
    Label m_curves_lb;
    /// <summary>
    /// Owning page. Its ModifyPage wraps the changes that handlers write back to the settings or
    /// the document.
    /// </summary>
    ShutLiningPropertiesPage m_page;
    TreeGridView m_curves_grid;
    /// <summary>
    /// Items bound to the grid, one per shut-lining curve found in the document. The collection is
    /// replaced on each DisplayData, so row indices are valid only until the next reload.
    /// </summary>
    TreeGridItemCollection m_collection;

    ///<summary>
    /// Buttons that appear under the list
    ///</summary>
    Button m_add_btn;
    Button m_remove_btn;
    Button m_update_now_btn;

    GroupBox m_curve_group;
    Label m_radius_lb;
    Label m_profile_lb;
    NumericUpDownWithUnitParsing m_radius_stepper;
    CheckBox m_pull_curve_to_object_cb;
    CheckBox m_raised_cb;
    CheckBox m_faceted_cb;
    CheckBox m_auto_update_cb;

    /// <summary>
    /// Objects passed to the last DisplayData call. Reloads pass them back in, and Add reselects
    /// them after picking.
    /// </summary>
    RhinoObject[] m_objects;

    /// <summary>
    /// The handlers OnPointyChanged, OnRoundhanged and OnCombinedChanged keep these three buttons
    /// exclusive of each other. Each button sits beside a CurveCtrl of the matching type.
    /// </summary>
    RadioButton m_pointy_curve_rb;
    RadioButton m_round_curve_rb;
    RadioButton m_combined_curve_rb;
    CurveCtrl m_pointy_curve;
    CurveCtrl m_round_curve;
    CurveCtrl m_combined_curve;

    GridColumn m_check_column;
    GridColumn m_name_column;

    /// <summary>
    /// For laying out most of the panel_section
    /// </summary>
    TableLayout m_main_table;
    /// <summary>
    /// Holds the grid so that CreateGrid can swap in a new TreeGridView without rebuilding the
    /// layout.
    /// </summary>
    Panel m_grid_panel;

    /// <summary>
    /// Order matters: the controls must exist before the layout places them and before
    /// RegisterControls attaches handlers. EnableDisableControls then reads the grid selection,
    /// which starts empty, so the per-curve controls begin disabled.
    /// </summary>
    public ShutLiningSection(ShutLiningPropertiesPage page)
    {
      m_page = page;

      //// Basic initializer functions that setup the controls and their layout.
      InitializeControls();
      InitializeLayout();

      //// Turn on bindings between cotnrols and data
      this.RegisterControls();

      //// Ensure controls reflect state
      EnableDisableControls();
    }

    /// <summary>
    /// Removes curve highlighting when the panel unloads, so selected curves are not left
    /// highlighted in the viewports.
    /// </summary>
    protected override void OnUnLoad(EventArgs e)
    {
      base.OnUnLoad(e);
      DeHighLightAll();
    }

    void InitializeControls()
    {
      m_is_on_cb = new ToggleSwitch();
      m_is_on_lb = new Label { Text = Localization.LocalizeString("On", 581), VerticalAlignment = VerticalAlignment.Center };

      m_curves_lb = RhinoLayout.NewLabelSeparator(Localization.LocalizeString("Curves", 582));

      this.CreateGrid();

      m_collection = new TreeGridItemCollection();
      m_curves_grid.DataStore = m_collection;

      m_add_btn = new Button { Text = Localization.LocalizeString("Add", 584) };
      m_remove_btn = new Button { Text = Localization.LocalizeString("Remove", 585) };
      m_update_now_btn = new Button { Text = Localization.LocalizeString("Update now", 586) };

      m_curve_group = new GroupBox { Text = Localization.LocalizeString("Curve properties", 587) };
      m_radius_lb = new Label { Text = Localization.LocalizeString("Radius:", 588), TextAlignment = TextAlignment.Left, VerticalAlignment = VerticalAlignment.Center };
      m_profile_lb = new Label { Text = Localization.LocalizeString("Profile:", 589), TextAlignment = TextAlignment.Left, VerticalAlignment = VerticalAlignment.Center };
      m_pull_curve_to_object_cb = new CheckBox { Text = Localization.LocalizeString("Pull curve to object", 590) };
      m_raised_cb = new CheckBox { Text = Localization.LocalizeString("Raised", 591) };
      m_faceted_cb = new CheckBox { Text = Localization.LocalizeString("Faceted", 592) };
      m_auto_update_cb = new CheckBox { Text = Localization.LocalizeString("Auto-update", 593) };

      // Radius entry: it never goes below zero, shows three decimals and steps by 0.1. It commits
      // on value change and on losing focus. When a multi-curve selection has differing radii, it
      // shows the localized "Varies" text instead of a number.
      m_radius_stepper = new NumericUpDownWithUnitParsing(true)
      {
        HideAlternateTextWhenValueChanges = true,
        DecimalPlaces = 3,
        Increment = .1f,
        MinValue = 0,
        AlternateText = Localization.LocalizeString("Varies", 256),
        ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.Value | NumericUpDownWithUnitParsingUpdateMode.FocusOut,
        TextAlignment = TextAlignment.Left,
        EscKeyDeletesValue = false,
      };

      m_pointy_curve_rb = new RadioButton();
      m_round_curve_rb = new RadioButton();
      m_combined_curve_rb = new RadioButton();

      m_pointy_curve = new CurveCtrl(CurveCtrl.CurveType.Pointy);
      m_round_curve = new CurveCtrl(CurveCtrl.CurveType.Round);
      m_combined_curve = new CurveCtrl(CurveCtrl.CurveType.Combined);
      m_pointy_curve.Size = new Size(50, 20);
      m_round_curve.Size = new Size(50, 20);
      m_combined_curve.Size = new Size(50, 20);

    }

    void InitializeLayout()
    {
      // The main rows run top to bottom: the on switch, the curves header, the grid, the
      // add/remove buttons, the curve group, faceted, auto-update and the update-now row. A
      // trailing null row takes the leftover height.
      m_main_table = new RhinoPropertiesPageTableLayout();

      var spacing = m_main_table.Spacing;
      var padding = new Padding(5);

      // Add and remove buttons
      var rb_layout = new TableLayout { Padding = padding, Spacing = spacing, Rows = { new TableRow(m_add_btn, m_remove_btn, null), null, } };

      // Sub section
      var checkbox_layout = new TableLayout
      {
        Padding = padding,
        Spacing = spacing,
        Rows =
        {
          new TableRow(m_round_curve_rb, m_round_curve),
          new TableRow(m_pointy_curve_rb, m_pointy_curve),
          new TableRow(m_combined_curve_rb, m_combined_curve),
          null,
        }
      };

      // The radius and profile labels keep their natural width, while their editors take the
      // remaining width through the true scale flag on the second cell.
      var curve_layout = new TableLayout { Spacing = spacing, Rows = { new TableRow(new TableCell(m_radius_lb, false), new TableCell(m_radius_stepper, true)), new TableRow(new TableCell(m_profile_lb, false), new TableCell(checkbox_layout, true)), null, } };
      var checkbox2_layout = new TableLayout { Spacing = spacing, Rows = { new TableRow(new TableCell(m_pull_curve_to_object_cb, false), null), new TableRow(new TableCell(m_raised_cb, false), null), null } };

      var clayout = new TableLayout { Padding = padding, Spacing = spacing, Rows = { new TableRow(curve_layout), new TableRow(checkbox2_layout), null } };
      m_curve_group.Content = clayout;
      // The null first cell pushes the update-now button to the right edge.
      var clayout2 = new TableLayout { Padding = padding, Spacing = spacing, Rows = { new TableRow(null, new TableCell(m_update_now_btn, false))} };

      var toggle_layout = new TableLayout
      {
        Padding = padding,
        Spacing = spacing,
        Rows =
        {
          new TableRow(new TableCell(m_is_on_cb, false), new TableCell(m_is_on_lb, false), null)
        }
      };

      m_grid_panel = new Panel();
      m_grid_panel.Content = m_curves_grid;

      m_main_table.Rows.Add(toggle_layout);
      m_main_table.Rows.Add(m_curves_lb);
      m_main_table.Rows.Add(m_grid_panel);
      m_main_table.Rows.Add(rb_layout);
      m_main_table.Rows.Add(m_curve_group);
      m_main_table.Rows.Add(m_faceted_cb);
      m_main_table.Rows.Add(m_auto_update_cb);
      m_main_table.Rows.Add(clayout2);

      m_main_table.Rows.Add(null);

      this.Content = m_main_table;
    }

    /// <summary>
    /// Builds a fresh grid with a checkbox column bound to Checked and an editable name column
    /// bound to Name. It runs once from InitializeControls and again on every DisplayData. On a
    /// rebuild, it first detaches CellEdited from the old grid so the discarded grid stops writing
    /// edits. It places the new grid into m_grid_panel when that panel exists; on the first call
    /// the panel is not built yet, and InitializeLayout places the grid instead.
    /// </summary>
    void CreateGrid()
    {
      if (m_curves_grid != null)
      {
        m_curves_grid.CellEdited -= CellEdited;
      }
      m_curves_grid = new TreeGridView { AllowMultipleSelection = true, Height = 150 };

      // CellEdited compares against the column IDs "Enabled" and "Name", so renaming either ID
      // cuts off its write-back.
      m_check_column = new GridColumn
      {
        DataCell = new CheckBoxCell { Binding = Binding.Property((CurveTreeGridItem r) => r.Checked) },
        Editable = true,
        Sortable = true,
        Width = 40,
        AutoSize = true,
        ID = "Enabled",
      };
      m_name_column = new GridColumn
      {
        DataCell = new TextBoxCell { Binding = Binding.Property((CurveTreeGridItem r) => r.Name) },
        HeaderText = Localization.LocalizeString("Name", 583),
        Editable = true,
        Sortable = true,
        AutoSize = true,
        ID = "Name"
      };

      m_curves_grid.Columns.Add(m_check_column);
      m_curves_grid.Columns.Add(m_name_column);

      m_curves_grid.CellEdited += CellEdited;

      if (m_grid_panel != null)
      {
        m_grid_panel.Content = m_curves_grid;
      }
    }

    protected override void OnSizeChanged(EventArgs e)
    {
      base.OnSizeChanged(e);
    }

    /// <summary>
    /// Hooks or subscribes data bindings.
    /// </summary>
    void EnableBindings(bool enable)
    {
      if (enable)
      {
        if (!m_hooks)
        {
          m_hooks = true;
        }
      }
      else
      {
        if (m_hooks)
        {
          m_hooks = false;
        }
      }
    }

    /// <summary>
    /// Updates the stored data based on control states
    /// </summary>
    void CellEdited(object sender, GridViewCellEventArgs e)
    {
      // Toggling the checkbox column pushes the item's full curve settings through WriteCurveData,
      // with no undo record. Editing the name column renames the Rhino curve object itself inside
      // an undo record, commits the change, then redraws using the stored on state. Items without
      // Args or a curve are ignored.
      var column = e.GridColumn;

      if (column.ID.Equals("Enabled"))
      {
        var item = e.Item as CurveTreeGridItem;
        if (item != null)
          this.WriteCurveData(item);
      }
      if (column.ID.Equals("Name"))
      {
        CurveTreeGridItem item = e.Item as CurveTreeGridItem;
        if (item != null && item.Args != null)
        {
          var curve = item.Args.Curve;
          if (curve != null)
          {
            m_page.ModifyPage(args =>
            {
              using (new RhinoDocUndoRecord(m_doc, Localization.LocalizeString("Curve name changed", 2080)))
              {
                curve.Name = item.Name;
                curve.CommitChanges();
              }
              this.ReDraw(m_parameters.GetOn());
            }
            );
          }
        }
      }
    }

    /// <summary>
    /// Reloads the whole panel from the document. If the object selection goes from some objects to
    /// none, highlighting is cleared first. Without parameters, it stops after updating the plug-in
    /// warning and leaves the controls as they were. Otherwise it detaches the handlers and saves
    /// the selected curve ids. It then fills the controls and a new collection, rebuilds and binds
    /// the grid, reattaches the handlers and restores the selection by id.
    /// </summary>
    public override void DisplayData(RhinoDoc doc, RhinoObject[] objects)
    {
      if (objects != null && m_objects != null && objects.Length == 0 && m_objects.Length != 0)
        DeHighLightAll();

      m_objects = objects;

      m_doc = doc;
      var dam = new DisplacementDynamicAccess();
      m_parameters = dam.ShutLiningParameters(m_doc.RuntimeSerialNumber);
      UpdatePluginNotLoadedWarning();
      if (m_parameters == null)
        return;
      // Detaching here also removes SelectedRowsChanged from the grid that CreateGrid is about to
      // discard. RegisterControls below attaches the handler to the new grid.
      UnRegisterControls();

      List<Guid> curve_ids = new List<Guid>();
      if (m_curves_grid != null)
      {
        // Curve ids are saved rather than row indices, because the collection is rebuilt below.
        foreach (CurveTreeGridItem ctgi in GetSelectedCurves())
          curve_ids.Add(ctgi.Args.Curve.Id);
      }

      //// Adjust states of controls
      if (m_parameters.VariesOn())
        m_is_on_cb.Indeterminate = true;
      else
      {
        m_is_on_cb.Indeterminate = false;
        m_is_on_cb.IsOn = m_parameters.GetOn();
      }

      m_collection = new TreeGridItemCollection();
      // When the objects carry differing curve lists, the grid is left empty.
      if (!m_parameters.VariesCurves())
      {
        Rhino.Runtime.InteropWrappers.SimpleArrayGuid cutter_ids = new Rhino.Runtime.InteropWrappers.SimpleArrayGuid();
        m_parameters.GetCurves(cutter_ids, false);
        for (int i = 0; i < cutter_ids.Count; i++)
        {
          Guid cutter_id = cutter_ids[i];
          // These defaults are passed to GetCurve by reference, and any value GetCurve leaves
          // untouched keeps them.
          bool enabled = false;
          bool pull = false;
          bool is_bump = false;
          int profile = 1;
          double radius = .1;
          bool got = m_parameters.GetCurve(ref cutter_id, ref enabled, ref radius, ref profile, ref pull, ref is_bump);
          // Ids that no longer resolve to an undeleted curve object are skipped, so the grid can
          // show fewer rows than GetCurves returned.
          var cutter = doc.Objects.FindId(cutter_id) as CurveObject;
          if (cutter != null && !cutter.IsDeleted)
          {
            ShutLiningCurveArgs data = new ShutLiningCurveArgs
            {
              Curve = cutter,
              Enabled = enabled,
              Radius = radius,
              Profile = profile,
              Pull = pull,
              IsBump = is_bump,
            };
            CurveTreeGridItem item = new CurveTreeGridItem();
            item.Args = data;
            m_collection.Add(item);
          }
        }
      }

      // A null value puts the checkbox into its indeterminate state when the objects disagree.
      if (m_parameters.VariesFaceted())
        m_faceted_cb.Checked = null;
      else
        m_faceted_cb.Checked = m_parameters.Faceted();

      if (m_parameters.VariesAutoUpdate())
        m_auto_update_cb.Checked = null;
      else
        m_auto_update_cb.Checked = m_parameters.AutoUpdate();

      CreateGrid();

      m_curves_grid.DataStore = m_collection;

      RegisterControls();

      RestoreCurveSelection(curve_ids);

      EnableDisableControls();
    }

    /// <summary>
    /// Selects the rows whose curve ids were saved before the reload. For example, if curves A and
    /// C were selected and the new rows are [A, B, C], rows 0 and 2 are selected. Ids with no row
    /// are dropped, and when nothing matches the selection is left untouched.
    /// </summary>
    void RestoreCurveSelection(List<Guid> curve_ids)
    {
      List<int> rows_to_select = new List<int>();
      int i = 0;
      foreach (CurveTreeGridItem item in m_collection)
      {
        if (curve_ids.Contains(item.Args.Curve.Id))
          rows_to_select.Add(i);
        i++;
      }
      if (rows_to_select.Count > 0)
        m_curves_grid.SelectedRows = rows_to_select.ToArray();
    }

    /// <summary>
    /// Attaches the write-back handler of each control. It is paired with UnRegisterControls around
    /// code that sets control values.
    /// </summary>
    void RegisterControls()
    {
      if (!m_control_hook)
      {
        m_is_on_cb.PropertyChanged += this.OnShutLiningOnChanged;
        m_curves_grid.SelectedRowsChanged += this.OnCurvesSelectionChanged;
        m_pull_curve_to_object_cb.CheckedChanged += this.OnPullCurveToObjectChanged;
        m_raised_cb.CheckedChanged += this.OnRaisedChanged;
        m_faceted_cb.CheckedChanged += this.OnFacetedChanged;
        m_auto_update_cb.CheckedChanged += this.OnAutoUpdateChanged;
        m_add_btn.Click += this.OnAddClicked;
        m_remove_btn.Click += this.OnRemoveClicked;
        m_update_now_btn.Click += this.OnUpdateNowClicked;
        m_radius_stepper.ValueChanged += this.OnDistanceChanged;
        m_pointy_curve_rb.CheckedChanged += OnPointyChanged;
        m_round_curve_rb.CheckedChanged += OnRoundhanged;
        m_combined_curve_rb.CheckedChanged += OnCombinedChanged;
        m_control_hook = true;
      }
    }
    void UnRegisterControls()
    {
      if (m_control_hook)
      {
        m_is_on_cb.PropertyChanged -= this.OnShutLiningOnChanged;
        m_curves_grid.SelectedRowsChanged -= this.OnCurvesSelectionChanged;
        m_pull_curve_to_object_cb.CheckedChanged -= this.OnPullCurveToObjectChanged;
        m_raised_cb.CheckedChanged -= this.OnRaisedChanged;
        m_faceted_cb.CheckedChanged -= this.OnFacetedChanged;
        m_auto_update_cb.CheckedChanged -= this.OnAutoUpdateChanged;
        m_add_btn.Click -= this.OnAddClicked;
        m_remove_btn.Click -= this.OnRemoveClicked;
        m_update_now_btn.Click -= this.OnUpdateNowClicked;
        m_radius_stepper.ValueChanged -= this.OnDistanceChanged;
        m_pointy_curve_rb.CheckedChanged -= OnPointyChanged;
        m_round_curve_rb.CheckedChanged -= OnRoundhanged;
        m_combined_curve_rb.CheckedChanged -= OnCombinedChanged;
        m_control_hook = false;
      }
    }

    /// <summary>
    /// If this button has just become checked, the other two are cleared with handlers detached,
    /// and the profile is then written to the selected curves. If it reports unchecked, it is
    /// checked again and nothing is written. A button therefore goes off only when another one is
    /// chosen.
    /// </summary>
    void OnPointyChanged(object sender, EventArgs e)
    {
      UnRegisterControls();
      if (m_pointy_curve_rb.Checked)
      {
        m_round_curve_rb.Checked = false;
        m_combined_curve_rb.Checked = false;
      }
      else
      {
        m_pointy_curve_rb.Checked = true;
        RegisterControls();
        return;
      }
      RegisterControls();
      OnProfileChanged();
    }
    /// <summary>
    /// Same pattern as OnPointyChanged, for the round profile.
    /// </summary>
    void OnRoundhanged(object sender, EventArgs e)
    {
      UnRegisterControls();
      if (m_round_curve_rb.Checked)
      {
        m_pointy_curve_rb.Checked = false;
        m_combined_curve_rb.Checked = false;
      }
      else
      {
        m_round_curve_rb.Checked = true;
        RegisterControls();
        return;
      }
      RegisterControls();
      OnProfileChanged();
    }
    /// <summary>
    /// Same pattern as OnPointyChanged, for the combined profile.
    /// </summary>
    void OnCombinedChanged(object sender, EventArgs e)
    {
      UnRegisterControls();
      if (m_combined_curve_rb.Checked)
      {
        m_pointy_curve_rb.Checked = false;
        m_round_curve_rb.Checked = false;
      }
      else
      {
        m_combined_curve_rb.Checked = true;
        RegisterControls();
        return;
      }
      RegisterControls();
      OnProfileChanged();
    }
    /// <summary>
    /// Starts from Round, and each later checked button overrides it. For example, with Combined
    /// checked, Combined is written to every selected curve.
    /// </summary>
    void OnProfileChanged()
    {
      if (m_parameters == null)
        return;
      int profile = (int)ShutLiningCurveProfile.Round;
      if (m_round_curve_rb.Checked)
        profile = (int)ShutLiningCurveProfile.Round;
      if (m_pointy_curve_rb.Checked)
        profile = (int)ShutLiningCurveProfile.Pointy;
      if (m_combined_curve_rb.Checked)
        profile = (int)ShutLiningCurveProfile.Combined;
      ApplyToSelectedCurves(Localization.LocalizeString("ShutLining - change profile", 1427), item => item.Args.Profile = profile);
    }

    /// <summary>
    /// Loads the curve group from the selected rows and highlights those curves. A single selection
    /// copies its values directly. Any other count, zero included, compares values across the
    /// selection: radius to four-digit precision, the rest exactly. A difference shows "Varies", an
    /// indeterminate checkbox, or no profile button checked. With zero rows the loops do nothing:
    /// the radius shows 0, both checkboxes read false, and the profile stays -1, which matches no
    /// button and leaves the radios as they were.
    /// </summary>
    void OnCurvesSelectionChanged(object sender, EventArgs e)
    {
      List<CurveTreeGridItem> sel_curves = GetSelectedCurves();
      // Handlers are detached so that filling the controls below does not write back to the
      // curves.
      UnRegisterControls();
      if (sel_curves.Count == 1)
      {
        CurveTreeGridItem cutter = sel_curves[0];
        m_radius_stepper.Value = cutter.Args.Radius;
        m_pull_curve_to_object_cb.Checked = cutter.Args.Pull;
        m_raised_cb.Checked = cutter.Args.IsBump;
        if (cutter.Args.Profile == (int)ShutLiningCurveProfile.Round)
        {
          m_round_curve_rb.Checked = true;
          m_pointy_curve_rb.Checked = false;
          m_combined_curve_rb.Checked = false;
        }
        if (cutter.Args.Profile == (int)ShutLiningCurveProfile.Pointy)
        {
          m_round_curve_rb.Checked = false;
          m_pointy_curve_rb.Checked = true;
          m_combined_curve_rb.Checked = false;
        }
        if (cutter.Args.Profile == (int)ShutLiningCurveProfile.Combined)
        {
          m_round_curve_rb.Checked = false;
          m_pointy_curve_rb.Checked = false;
          m_combined_curve_rb.Checked = true;
        }
      }
      else
      {
        int i = 0;
        double radius = 0;
        bool varies_radius = false;
        foreach (CurveTreeGridItem cutter in sel_curves)
        {
          double rad = cutter.Args.Radius;
          // For example, with radii 0.5, 0.5 and 0.7, the first sets radius and the second
          // matches. The third differs, so the loop stops with varies_radius set to true.
          if (i == 0)
            radius = rad;
          else if (!RDK.Utilities.RdkUtilities.Equals4DigitPrecision(radius, rad))
          {
            varies_radius = true;
            break;
          }
          i++;
        }
        if (varies_radius)
          m_radius_stepper.IsAlternateTextVisible = true;
        else
        {
          m_radius_stepper.IsAlternateTextVisible = false;
          m_radius_stepper.Value = radius;
        }

        // Pull
        i = 0;
        bool pull = false;
        bool varies_pull = false;
        foreach (CurveTreeGridItem cutter in sel_curves)
        {
          bool p = cutter.Args.Pull;
          if (i == 0)
            pull = p;
          else if (pull != p)
          {
            varies_pull = true;
            break;
          }
          i++;
        }
        if (varies_pull)
          m_pull_curve_to_object_cb.Checked = null;
        else
          m_pull_curve_to_object_cb.Checked = pull;

        // Raised
        i = 0;
        bool raised = false;
        bool varies_raised = false;
        foreach (CurveTreeGridItem cutter in sel_curves)
        {
          bool p = cutter.Args.IsBump;
          if (i == 0)
            raised = p;
          else if (raised != p)
          {
            varies_raised = true;
            break;
          }
          i++;
        }
        if (varies_raised)
          m_raised_cb.Checked = null;
        else
          m_raised_cb.Checked = raised;

        i = 0;
        int profile = -1;
        bool varies_profile = false;
        foreach (CurveTreeGridItem cutter in sel_curves)
        {
          int pp = cutter.Args.Profile;
          if (i == 0)
            profile = pp;
          else if (profile != pp)
          {
            varies_profile = true;
            break;
          }
          i++;
        }
        if (varies_profile)
        {
          m_round_curve_rb.Checked = false;
          m_pointy_curve_rb.Checked = false;
          m_combined_curve_rb.Checked = false;
        }
        else
        {
          if (profile == (int)ShutLiningCurveProfile.Round)
          {
            m_round_curve_rb.Checked = true;
            m_pointy_curve_rb.Checked = false;
            m_combined_curve_rb.Checked = false;
          }
          if (profile == (int)ShutLiningCurveProfile.Pointy)
          {
            m_round_curve_rb.Checked = false;
            m_pointy_curve_rb.Checked = true;
            m_combined_curve_rb.Checked = false;
          }
          if (profile == (int)ShutLiningCurveProfile.Combined)
          {
            m_round_curve_rb.Checked = false;
            m_pointy_curve_rb.Checked = false;
            m_combined_curve_rb.Checked = true;
          }
        }
      }

      // Every listed curve is unhighlighted first, so rows that were just deselected lose their
      // highlight before the current selection is highlighted.
      foreach (CurveTreeGridItem item in m_collection)
      {
        RhinoObject rh = item.Args.Curve;
        rh.Highlight(false);
      }
      foreach (CurveTreeGridItem item in sel_curves)
      {
        RhinoObject rh = item.Args.Curve; 
        rh.Highlight(true);
      }
      if (m_doc != null)
        m_doc.Views.Redraw();

      RegisterControls();

      EnableDisableControls();
    }

    void OnRaisedChanged(object sender, EventArgs e)
    {
      // This section seems useless but if you never touch the checkbox and you
      // input your max distance, then the checkbox will be left on the
      // indeterminate state and when you check, the determinate - an error is
      // thrown
      if (m_raised_cb.Checked == null)
      {
        // The indeterminate state is only cleared to false here, and nothing is written in this
        // call.
        m_raised_cb.Checked = false;
        return;
      }

      if (m_parameters == null)
        return;
      bool on = (bool)m_raised_cb.Checked;
        ApplyToSelectedCurves(Localization.LocalizeString("ShutLining - change raised", 2271),
        item => item.Args.IsBump = on);
    }

    /// <summary>
    /// User changed the Curve to object checkbox
    /// </summary>
    void OnPullCurveToObjectChanged(object sender, EventArgs e)
    {
      // Same handling as OnRaisedChanged: an indeterminate state is cleared to false without
      // writing. Otherwise the value goes to each selected curve under one undo record.
      if (m_pull_curve_to_object_cb.Checked == null)
      {
        m_pull_curve_to_object_cb.Checked = false;
        return;
      }

      if (m_parameters == null)
        return;
      bool on = (bool)m_pull_curve_to_object_cb.Checked;
      ApplyToSelectedCurves(Localization.LocalizeString("ShutLining - change pull curve to object", 2272),
        item => item.Args.Pull = on);
    }

    /// <summary>
    /// User changed the faceted checkbox
    /// </summary>
    void OnFacetedChanged(object sender, EventArgs e)
    {
      // Faceted is a setting for the whole object set, not for each curve. It is written directly
      // rather than through ApplyToSelectedCurves, and without an undo record.
      if(m_faceted_cb.Checked == null)
      {
        m_faceted_cb.Checked = false;
        return;
      }

      if (m_parameters == null)
        return;
      bool on = (bool)m_faceted_cb.Checked;
      m_page.ModifyPage(args =>
      {
        m_parameters.SetFaceted(on);
        ReDraw(m_parameters.GetOn());
      });
    }

    /// <summary>
    /// User changed the auto-update checkbox
    /// </summary>
    void OnAutoUpdateChanged(object sender, EventArgs e)
    {
      if(m_auto_update_cb.Checked == null)
      {
        m_auto_update_cb.Checked = false;
        return;
      }

      if (m_parameters == null)
        return;
      bool on = (bool)m_auto_update_cb.Checked;
      // Turning auto-update on also sets force-update, and turning it off clears force-update.
      m_page.ModifyPage(args =>
      {
        m_parameters.SetAutoUpdate(on);
        m_parameters.SetForceUpdate(on);
        ReDraw(m_parameters.GetOn());
      });
    }

    /// <summary>
    /// Writes the stepper value as the radius of each selected curve. Through
    /// ApplyToSelectedCurves, this does nothing when there is no selection or no parameters.
    /// </summary>
    void OnDistanceChanged(object sender, EventArgs e)
    {
      double radius = m_radius_stepper.Value;
      ApplyToSelectedCurves(Localization.LocalizeString("ShutLining - change radius", 2273), 
        item => item.Args.Radius = radius);
    }

    /// <summary>
    /// User asks to update the curve
    /// </summary>
    void OnUpdateNowClicked(object sender, EventArgs e)
    {
      // Force-update is set once per selected curve, so with no selection nothing is forced. The
      // reload runs either way.
      if (m_parameters == null)
        return;
      List<CurveTreeGridItem> selected_items = GetSelectedCurves();
      foreach (CurveTreeGridItem item in selected_items)
        m_parameters.SetForceUpdate(true);
      DisplayData(m_doc, m_objects);
    }

    void OnAddClicked(object sender, EventArgs e) 
    {
      Add();
    }

    void OnRemoveClicked(object sender, EventArgs e)
    {
      Remove();
    }

    /// <summary>
    /// Lets the user pick open curves and adds each one to the settings with the
    /// ShutLiningCurveArgs defaults. It does nothing without a document or with no objects shown.
    /// Picking changes the object selection, so the shown objects are reselected. After the redraw
    /// and reload, the new curves are selected in the grid. A properties-page macro, different on
    /// macOS and on Windows, is then queued asynchronously to show the shut-lining page again.
    /// </summary>
    void Add()
    {
      m_page.ModifyPage(args =>
      {
        if (m_doc == null)
          return;
        int num_selected = m_objects == null ? 0 : m_objects.Length;
        if (num_selected == 0)
          return;
        var dam = new DisplacementDynamicAccess();
        m_parameters = dam.ShutLiningParameters(m_doc.RuntimeSerialNumber);
        if (m_parameters == null)
          return;
        // A minimum of 1 and a maximum of 0 asks for at least one curve with no upper limit. A
        // cancelled pick returns an empty list, so nothing is added.
        List<Rhino.DocObjects.ObjRef> list = PickCurves(Localization.LocalizeString("Select curves", 594), 1, 0);

        m_doc.Objects.UnselectAll();
        foreach(RhinoObject rho in m_objects)
          if(rho != null)
            rho.Select(true);

        for (int i=0; i<list.Count; i++)
        {
          ShutLiningCurveArgs data = new ShutLiningCurveArgs();
          bool b = m_parameters.SetCurve(
            list[i].ObjectId, data.Enabled, data.Radius, data.Profile, data.Pull, data.IsBump);
        }

        ReDraw(m_parameters.GetOn());
        DisplayData(m_doc, m_objects); // Reload page_display
        SelectCurves(list);
        if (Rhino.Runtime.HostUtils.RunningOnOSX)
        {
          Application.Instance.AsyncInvoke(() =>
          {
            RhinoApp.RunScript("_PropertiesPage _Shutlining", false);
          });
        }
        if (Rhino.Runtime.HostUtils.RunningOnWindows)
        {
          Application.Instance.AsyncInvoke(() =>
          {
            RhinoApp.RunScript("_PropertiesPage _ShutLining _Enter", false);
          });
        }
      });
    }

    /// <summary>
    /// Unhighlights each selected curve and removes it from the settings, then reloads, which
    /// rebuilds the grid without those curves. No undo record is opened here.
    /// </summary>
    void Remove()
    {
      if (m_parameters == null)
        return;
      List<CurveTreeGridItem> selected_items = GetSelectedCurves();
      foreach (CurveTreeGridItem item in selected_items)
      {
        var rho = item.Args.Curve;
        rho.Highlight(false);
        m_parameters.RemoveCurve(item.Args.Curve.Id);
      }
      DisplayData(m_doc, m_objects);
    }

    /// <summary>
    /// Event handler for when user moves the switch
    /// </summary>
    void OnShutLiningOnChanged(object sender, PropertyChangedEventArgs e)
    {
      // PropertyChanged is raised for every property of the switch, so everything except IsOn is
      // ignored.
      if (e.PropertyName != "IsOn")
        return;
      // This runs before the null check, so the controls still refresh when there are no
      // parameters.
      EnableDisableControls();
      if (m_parameters == null)
        return;
      bool on = m_is_on_cb.IsOn;
      m_page.ModifyPage(args =>
      {
        m_parameters.SetOn(on);
        ReDraw(true);
      });
    }

    /// <summary>
    /// Enables or disables control sets depending on what's needed
    /// </summary>
    void EnableDisableControls()
    {
      // Enable disable options
      if (m_curves_grid.SelectedRow == -1)
      {
        // No curves selected
        m_radius_lb.Enabled = false;
        // SelectedRow is -1 when no row is selected. Only the per-curve controls follow the
        // selection; the switch, the buttons, faceted and auto-update are left as they are.
        m_radius_stepper.Enabled = false;
        m_profile_lb.Enabled = false;
        m_pointy_curve_rb.Enabled = false;
        m_round_curve_rb.Enabled = false;
        m_combined_curve_rb.Enabled = false;
        m_pull_curve_to_object_cb.Enabled = false;
        m_raised_cb.Enabled = false;
      }
      else
      {
        // Curves selected
        m_radius_lb.Enabled = true;
        m_radius_stepper.Enabled = true;
        m_profile_lb.Enabled = true;
        m_pointy_curve_rb.Enabled = true;
        m_round_curve_rb.Enabled = true;
        m_combined_curve_rb.Enabled = true;
        m_pull_curve_to_object_cb.Enabled = true;
        m_raised_cb.Enabled = true;
      }
    }

    /// <summary>
    /// Pushes all six values of one item to the settings, keyed by curve id. The caller must make
    /// sure m_parameters and item.Args.Curve are set.
    /// </summary>
    void WriteCurveData(CurveTreeGridItem item)
    {
      m_parameters.SetCurve(item.Args.Curve.Id, item.Args.Enabled, item.Args.Radius, item.Args.Profile, item.Args.Pull, item.Args.IsBump);
    }

    /// <summary>
    /// Shared write path for per-curve edits. It takes a snapshot of the selection and returns if
    /// the selection is empty. Inside ModifyPage, it applies edit to each item's Args and writes
    /// it, all under one undo record with the given description, then redraws once. For example,
    /// three selected curves and a radius of 0.5 give three Args updates, three SetCurve calls and
    /// one undo entry.
    /// </summary>
    void ApplyToSelectedCurves(string undo_description, Action<CurveTreeGridItem> edit)
    {
      if (m_parameters == null)
        return;
      List<CurveTreeGridItem> selected_items = GetSelectedCurves();
      if (selected_items.Count == 0)
        return;
      m_page.ModifyPage(args =>
      {
        using (new RhinoDocUndoRecord(m_doc, undo_description))
        {
          foreach (CurveTreeGridItem item in selected_items)
          {
            edit.Invoke(item);
            WriteCurveData(item);
          }
        }
        ReDraw(m_parameters.GetOn());
      });
    }

    /// <summary>
    /// Copies the grid selection into a list, so the result stays usable after the grid or the
    /// collection is replaced.
    /// </summary>
    List<CurveTreeGridItem> GetSelectedCurves()
    {
      List<CurveTreeGridItem> sel_curves = new List<CurveTreeGridItem>();
      foreach (CurveTreeGridItem item in m_curves_grid.SelectedItems)
        sel_curves.Add(item);
      return sel_curves;
    }

    /// <summary>
    /// Maps picked object ids to row indices in the current collection, taking the first match for
    /// each id and skipping ids with no row. For example, curves at rows 2 and 4 give [2, 4]. The
    /// grid selection is replaced even when the result is empty.
    /// </summary>
    void SelectCurves(List<ObjRef> list)
    {
      List<int> rows = new List<int>();
      for (int i = 0; i < list.Count; i++)
      {
        Guid id = list[i].ObjectId;
        int j = 0;
        foreach (CurveTreeGridItem item in m_collection)
        {
          if (item.Args.Curve.Id == id)
          {
            rows.Add(j);
            break;
          }
          j++;
        }
      }
      m_curves_grid.SelectedRows = rows.ToArray();
    }

    /// <summary>
    /// Unhighlights every curve in the grid and redraws. It is used on unload and when the object
    /// selection becomes empty.
    /// </summary>
    void DeHighLightAll()
    {
      foreach (CurveTreeGridItem item in m_collection)
      {
        RhinoObject rh = item.Args.Curve;
        rh.Highlight(false);
      }
      if (m_doc != null)
        m_doc.Views.Redraw();
    }

    /// <summary>
    /// Prompts for open curves only, with preselection disabled. It returns the picked references,
    /// or an empty list when the result is anything other than objects, such as a cancel.
    /// </summary>
    List<ObjRef> PickCurves(string prompt, int min_count, int max_count)
    {
      var go = new Rhino.Input.Custom.GetObject();
      go.SetCommandPrompt(prompt);
      go.EnablePreSelect(false, true);
      go.GeometryFilter = ObjectType.Curve;
      go.GeometryAttributeFilter = Rhino.Input.Custom.GeometryAttributeFilter.OpenCurve;
      go.AcceptNothing(false); // Because GetMultiple bug
      go.GetMultiple(min_count, max_count);
      var res = go.Result();
      List<ObjRef> list = new List<ObjRef>();
      if (res != Rhino.Input.GetResult.Object)
        return list;
      for (int i = 0; i < go.ObjectCount; i++)
      {
        ShutLiningCurveArgs data = new ShutLiningCurveArgs();
        list.Add(go.Object(i));
      }
      return list;
    }

  }
}
