/*
 * Drives the unwrapping and constraint controls of a UV editor panel section: four constraint
 * buttons, an unwrap-method combo box, an automatic-unwrapping checkbox and a re-unwrap button.
 * The buttons run Rhino commands through scripts, while the combo box and checkbox write their
 * values through to the shared MappingMeshEditorUtility. Fresh state comes in through
 * UVEditorSelectedCountCallback and DisplayData, which refill the combo box and recompute each
 * control's enabled state, icon and tooltip. The code that fills controls detaches the event
 * handlers first, so those updates are not taken for user edits and written back. The label and
 * combo box sit on one row at widths above 200 and stack on two rows at 200 or less.
 */
using Eto;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Render;
using Rhino.Resources;
using Rhino.Runtime.InteropWrappers;
using Rhino.UI;
using Rhino.UI.Controls;
using System;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
using Panel = Eto.Forms.Panel;
using Resources = Rhino.Resources.Assets.Rhino.Eto;

namespace RDK.Panels.UVEditor
{
  internal class ConstraintsSection : EtoCollapsibleSection
  {
    /// <summary>
    /// True while the control handlers are attached. Register and unregister check it, so a handler
    /// is never added twice or removed when it is absent.
    /// </summary>
    private bool m_control_hook;
    RhinoDoc m_doc;

    /// <summary>
    /// Supplies the unwrap methods, the selected method, the automatic flag and the availability of
    /// each constraint. OnUnwrapMethodChanged, OnAutomaticUnwrappingChanged, SetUnwrapMethod and
    /// SetAutomaticUnwrapping return early when it is null.
    /// </summary>
    readonly MappingMeshEditorUtility m_util;

    ImageButton m_pin_btn;
    ImageButton m_straighten_btn;
    Label m_unwrap_method_lb;
    ComboBox m_unwrap_method_combo;
    CheckBox m_automatic_unwrapping_cb;
    ImageButton m_re_unwrap_selected_btn;
    ImageButton m_remove_constraints_btn;
    ImageButton m_edges_to_curve_btn;

    /// <summary>
    /// Holds only the unwrap-method label and combo box, so ChangeLayout can replace this content
    /// without rebuilding the button rows around it.
    /// </summary>
    Panel m_panel;

    /// <summary>
    /// Static, so each icon is loaded once per type and shared by every section.
    /// EnableDisableControls swaps between the normal and the disabled icon of each pair.
    /// </summary>
    private static Icon m_re_unwrap_image = Resources.Icons.TryGet(ResourceIds.Svg_UVEditorReUnwrapSelected2Svg, new Size(24, 24));
    private static Icon m_re_unwrap_disabled_image = Resources.Icons.TryGet(ResourceIds.Svg_UVEditorReUnwrapSelectedDisable2Svg, new Size(24, 24));
    private static Icon m_pin_image = Resources.Icons.TryGet(ResourceIds.Svg_UVEditorAddVertexPinningConstraintSvg, new Size(24, 24));
    private static Icon m_pin_disabled_image = Resources.Icons.TryGet(ResourceIds.Svg_UVEditorAddVertexPinningConstraintGraySvg, new Size(24, 24));
    private static Icon m_straighten_image = Resources.Icons.TryGet(ResourceIds.Svg_UVEditorAddEdgeStraighteningConstraintSvg, new Size(24, 24));
    private static Icon m_straighten_disabled_image = Resources.Icons.TryGet(ResourceIds.Svg_UVEditorAddEdgeStraighteningConstraintGraySvg, new Size(24, 24));
    private static Icon m_edges_to_curve_image = Resources.Icons.TryGet(ResourceIds.UVEditorPinEdgesToCurveSvg, new Size(24, 24));
    private static Icon m_edges_to_curve_disabled_image = Resources.Icons.TryGet(ResourceIds.Svg_UVEditorPinEdgesToCurveGraySvg, new Size(24, 24));
    private static Icon m_remove_constraints_image = Resources.Icons.TryGet(ResourceIds.Svg_UVEditorRemoveConstraintsSvg, new Size(24, 24));
    private static Icon m_remove_constraints_disabled_image = Resources.Icons.TryGet(ResourceIds.Svg_UVEditorRemoveConstraintsGraySvg, new Size(24, 24));

    public override LocalizeStringPair Caption => new LocalizeStringPair("Unwrapping", Localization.LocalizeString("Unwrapping", 2006));
    public override int SectionHeight => 1;

    /// <summary>
    /// True when the label and combo box share one row. It starts true to match the single-row
    /// layout that InitializeLayout builds.
    /// </summary>
    bool big_layout = true;
    /// <summary>
    /// Stays at -1 until the first selection callback arrives. Any value that is not above zero
    /// disables both the re-unwrap button and the combo box.
    /// </summary>
    int m_ui_islands_selection_count = -1;
    /// <summary>
    /// The controls must exist before InitializeLayout places them, and the handlers are attached
    /// last, after every control they use has been created.
    /// </summary>
    public ConstraintsSection(MappingMeshEditorUtility util, RhinoDoc doc)
    {
      m_util = util;
      m_doc = doc;

      InitializeComponents();
      InitializeLayout();

      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;

      RegisterControlEvents();
    }
    /// <summary>
    /// Zero-sized notifications are skipped, so the layout is only chosen once the section has a
    /// real size.
    /// </summary>
    protected override void OnSizeChanged(EventArgs e)
    {
      base.OnSizeChanged(e);
      if(Width > 0 && Height > 0)
        ChangeLayout();
    }

    /// <summary>
    /// A layout is rebuilt only when the width crosses 200 in the direction that big_layout does
    /// not yet reflect. For example, width 180 with big_layout true stacks the controls; a later
    /// 190 does nothing; a later 250 restores the single row.
    /// </summary>
    private void ChangeLayout()
    {
      if(Width > 200 && !big_layout)
      {
        TableLayout panel_tlb = new TableLayout()
        {
          Spacing = new Size(5, 5),
          Padding = new Padding(0, 0, 0, 5)
        };

        panel_tlb.Rows.Add(new TableRow(
          m_unwrap_method_lb,
          m_unwrap_method_combo));

        m_panel.Content = panel_tlb;
        big_layout = true;

        return;

      }

      if(Width <= 200 && big_layout)
      {
        TableLayout panel_tlb = new TableLayout()
        {
          Spacing = new Size(5, 5),
          Padding = new Padding(0, 0, 0, 5)
        };

        panel_tlb.Rows.Add(new TableRow(m_unwrap_method_lb));
        panel_tlb.Rows.Add(new TableRow(m_unwrap_method_combo));

        m_panel.Content = panel_tlb;
        big_layout = false;
      }
    }
    private void InitializeComponents()
    {
      m_panel = new Panel();
      m_pin_btn = new ImageButton()
      {
        Width = 32,
        ToolTip = Localization.LocalizeString("Add Vertex pinning constraint", 1997),
        Image = Resources.Icons.TryGet(ResourceIds.Svg_UVEditorAddVertexPinningConstraintSvg, new Size(24, 24))
      };

      m_straighten_btn = new ImageButton()
      {
        Width = 32,
        ToolTip = Localization.LocalizeString("Add Edge straightening constraint", 1998),
        Image = Resources.Icons.TryGet(ResourceIds.Svg_UVEditorAddEdgeStraighteningConstraintSvg, new Size(24, 24))
      };

      m_unwrap_method_lb = new Label()
      {
        Text = Localization.LocalizeString("Unwrap method", 1999),
        TextAlignment = TextAlignment.Left,
        VerticalAlignment = VerticalAlignment.Center
      };

      // Read-only, so the user can only pick one of the listed methods, each keyed by its Guid
      // string.
      m_unwrap_method_combo = new ComboBox()
      {
        ReadOnly = true,
      };

      m_automatic_unwrapping_cb = new CheckBox()
      {
        ThreeState = false,
        Text = Localization.LocalizeString("Automatic", 2007),
        ToolTip = Localization.LocalizeString("Automatic re-unwrapping", 2011),
      };

      m_re_unwrap_selected_btn = new ImageButton()
      {
        Width = 32,
        ToolTip = Localization.LocalizeString("Re-unwrap selected", 2012),
        Image = Resources.Icons.TryGet(ResourceIds.Svg_UVEditorReUnwrapSelected2Svg, new Size(24, 24))
      };

      m_remove_constraints_btn = new ImageButton()
      {
        Width = 32,
        ToolTip = Localization.LocalizeString("Remove constraints", 2013),
        Image = Resources.Icons.TryGet(ResourceIds.Svg_UVEditorRemoveConstraintsSvg, new Size(24, 24))
      };

      m_edges_to_curve_btn = new ImageButton()
      {
        Width = 32,
        ToolTip = Localization.LocalizeString("Constrain edges to curve", 2036),
        Image = Resources.Icons.TryGet(ResourceIds.UVEditorPinEdgesToCurveSvg, new Size(24, 24))
      };
    }

    private void InitializeLayout()
    {
      TableLayout button_row1_tlb = new TableLayout()
      {
        Spacing = new Size(5, 5),
        Padding = new Padding(0, 0, 0, 5)
      };

      // The trailing null cell acts as a stretching spacer, so the buttons stay packed to the
      // left.
      button_row1_tlb.Rows.Add(new TableRow(
        m_pin_btn, m_straighten_btn, m_edges_to_curve_btn, m_remove_constraints_btn, null));


      TableLayout button_row2_tlb = new TableLayout()
      {
        Spacing = new Size(5, 5),
        Padding = new Padding(0, 0, 0, 5)
      };

      button_row2_tlb.Rows.Add(new TableRow(
        m_re_unwrap_selected_btn, m_automatic_unwrapping_cb, null));

      TableLayout panel_tlb = new TableLayout()
      {
        Spacing = new Size(5, 5),
        Padding = new Padding(0, 0, 0, 5)
      };

      panel_tlb.Rows.Add(new TableRow(
        m_unwrap_method_lb,
        m_unwrap_method_combo));

      m_panel.Content = panel_tlb;


      TableLayout tableLayout = new TableLayout()
      {
        Padding = new Padding(0, 0, 0, 10),
        Spacing = new Size(5, 5)
      };

      tableLayout.Rows.Add(new TableRow(button_row1_tlb));
      tableLayout.Rows.Add(new TableRow(m_panel));
      tableLayout.Rows.Add(new TableRow(button_row2_tlb));
      // The final null row takes up any extra height, so the rows above keep their natural size at
      // the top.
      tableLayout.Rows.Add(null);

      Content = tableLayout;
    }
    void OnLoadComplete(object sender, EventArgs e)
    {
    }
    void OnUnLoad(object sender, EventArgs e)
    {
    }
    /// <summary>
    /// Public and idempotent: repeated calls are harmless because of m_control_hook.
    /// SetUnwrapMethod and SetAutomaticUnwrapping call it again after their updates.
    /// </summary>
    public void RegisterControlEvents()
    {
      if(!m_control_hook)
      {
        m_pin_btn.Click += OnPinClick;
        m_straighten_btn.Click += OnStraightenClick;
        m_unwrap_method_combo.SelectedIndexChanged += OnUnwrapMethodChanged;
        m_automatic_unwrapping_cb.CheckedChanged += OnAutomaticUnwrappingChanged;
        m_re_unwrap_selected_btn.Click += OnReUnwrapSelectedClick;
        m_remove_constraints_btn.Click += OnRemoveConstraintsClick;
        m_edges_to_curve_btn.Click += this.OnEdgesToCurveClick;

        m_control_hook = true;
      }
    }
    public void UnRegisterControlEvents()
    {
      if(m_control_hook)
      {
        m_pin_btn.Click -= OnPinClick;
        m_straighten_btn.Click -= OnStraightenClick;
        m_unwrap_method_combo.SelectedIndexChanged -= OnUnwrapMethodChanged;
        m_automatic_unwrapping_cb.CheckedChanged -= OnAutomaticUnwrappingChanged;
        m_re_unwrap_selected_btn.Click -= OnReUnwrapSelectedClick;
        m_remove_constraints_btn.Click -= OnRemoveConstraintsClick;
        m_edges_to_curve_btn.Click -= OnEdgesToCurveClick;

        m_control_hook = false;
      }
    }

    /// <summary>
    /// EnableDisableControls runs before SetUnwrapMethod because SetUnwrapMethod reads the combo
    /// box's Enabled state, which depends on the new count, to decide whether to refill the list or
    /// blank it.
    /// </summary>
    public void UVEditorSelectedCountCallback(int count)
    {
      m_ui_islands_selection_count = count;
      EnableDisableControls();
      SetUnwrapMethod();
    }

    /// <summary>
    /// Each command button sends a command string to Rhino. The command then does the work and any
    /// prompting, and passing false keeps the script from being echoed.
    /// </summary>
    void OnEdgesToCurveClick(object sender, EventArgs e)
    {
      string script = string.Format("_PinEdgesToCurve ");
      RhinoApp.RunScript(script, false);
    }

    void OnRemoveConstraintsClick(object sender, EventArgs e)
    {
      string script = string.Format("_RemoveUVConstraints ");
      RhinoApp.RunScript(script, false);
    }

    void OnPinClick(object sender, EventArgs e)
    {
      string script = string.Format("_PinVertices ");
      RhinoApp.RunScript(script, false);
    }

    void OnStraightenClick(object sender, EventArgs e)
    {
      string script = string.Format("_StraightenEdges ");
      RhinoApp.RunScript(script, false);
    }

    /// <summary>
    /// The method is written back only when an item is selected, its key parses as a Guid and the
    /// value differs from the current one. For example, re-picking the method that is already
    /// selected makes no call.
    /// </summary>
    void OnUnwrapMethodChanged(object sender, EventArgs e)
    {
      if(m_util == null)
        return;

      Guid newMethodUuid;

      if(0 <= m_unwrap_method_combo.SelectedIndex &&
         Guid.TryParse(m_unwrap_method_combo.SelectedKey, out newMethodUuid) &&
         newMethodUuid != m_util.SelectedUnwrapMethod())
        m_util.SetSelectedUnwrapMethod(newMethodUuid);
    }

    /// <summary>
    /// After the flag changes, the views are redrawn, and controls are re-evaluated because the
    /// re-unwrap button is enabled only while automatic unwrapping is off.
    /// </summary>
    void OnAutomaticUnwrappingChanged(object sender, EventArgs e)
    {
      if(m_util == null || m_doc == null)
        return;

      m_util.SetAutomaticUnwrapping(m_automatic_unwrapping_cb.Checked.Value);

      if(m_doc != null && m_doc.Views != null)
        m_doc.Views.Redraw();

      EnableDisableControls();
    }

    void OnReUnwrapSelectedClick(object sender, EventArgs e)
    {
      string script = string.Format("_ReUnwrap ");
      RhinoApp.RunScript(script, false);
    }

    /// <summary>
    /// Here the combo box is filled before EnableDisableControls runs, so it uses the combo box's
    /// enabled state from the previous refresh.
    /// </summary>
    public void DisplayData()
    {
      SetUnwrapMethod();
      SetAutomaticUnwrapping();
      EnableDisableControls();
    }

    /// <summary>
    /// Returns true when no method is selected (Guid.Empty) or when the selected method appears in
    /// the list the utility reports. For example, with methods {A, B} available, selected B gives
    /// true and selected C gives false.
    /// </summary>
    bool IsUVMeshWithValidUnwrapMethodSelected()
    {
      Guid selectedUnwrapMethodUuid = m_util.SelectedUnwrapMethod();
      if(Guid.Empty == selectedUnwrapMethodUuid)
      {
        return true;
      }
      else
      {
        SimpleArrayGuid availableUnwrapMethods = new SimpleArrayGuid();
        m_util.GetUnwrapMethods(availableUnwrapMethods);

        for(int i = 0; i < availableUnwrapMethods.Count; i++)
        {
          if(availableUnwrapMethods[i] == selectedUnwrapMethodUuid)
            return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Re-unwrap needs all three of the following: a selection count above zero, a valid method,
    /// and automatic unwrapping unchecked. For example, with a count of 3, a valid method and
    /// Automatic checked, the button is disabled.
    /// </summary>
    private void EnableDisableControls()
    {
      /*
       * Re-Unwrap button and unwrap method changed logic
       */
      if(m_ui_islands_selection_count > 0)
      {
        bool valid_unwrap_method = IsUVMeshWithValidUnwrapMethodSelected();
        bool auto_unwrap_state = !m_automatic_unwrapping_cb.Checked.Value;

        m_re_unwrap_selected_btn.Enabled = valid_unwrap_method & auto_unwrap_state;
        m_unwrap_method_combo.Enabled = true;
      }
      else
      {
        m_re_unwrap_selected_btn.Enabled = false;
        m_unwrap_method_combo.Enabled = false;
      }

      // The image is switched to match the enabled state just computed, so the disabled look comes
      // from the separate gray icon.
      if(m_re_unwrap_selected_btn.Enabled)
        m_re_unwrap_selected_btn.Image = m_re_unwrap_image;
      else
        m_re_unwrap_selected_btn.Image = m_re_unwrap_disabled_image;

      /*
      * Constraint buttons
      */

      string reason_disabled_string;

      // Pin vertices
      if(m_util.VertexConstraintsAvailable(out reason_disabled_string))
      {
        m_pin_btn.Enabled = true;
        m_pin_btn.Image = m_pin_image;
        m_pin_btn.ToolTip = Localization.LocalizeString("Add Vertex pinning constraint", 1997);
      }
      else
      {
        // When a constraint is unavailable, the reason from the utility becomes the tooltip. The
        // enabled branch restores the localized tooltip, so an old reason does not linger after
        // the constraint becomes available again.
        m_pin_btn.Enabled = false;
        m_pin_btn.Image = m_pin_disabled_image;
        m_pin_btn.ToolTip = reason_disabled_string;

      }

      // Straighten edges
      if(m_util.EdgeConstraintsAvailable(out reason_disabled_string))
      {
        m_straighten_btn.Enabled = true;
        m_straighten_btn.Image = m_straighten_image;
        m_straighten_btn.ToolTip = Localization.LocalizeString("Add Edge straightening constraint", 1998);
      }
      else
      {
        m_straighten_btn.Enabled = false;
        m_straighten_btn.Image = m_straighten_disabled_image;
        m_straighten_btn.ToolTip = reason_disabled_string;
      }

      // Pin edges to curve
      if(m_util.CurveConstraintsAvailable(out reason_disabled_string))
      {
        m_edges_to_curve_btn.Enabled = true;
        m_edges_to_curve_btn.Image = m_edges_to_curve_image;
        m_edges_to_curve_btn.ToolTip = Localization.LocalizeString("Constrain edges to curve", 2036);
      }

      else
      {
        m_edges_to_curve_btn.Enabled = false;
        m_edges_to_curve_btn.Image = m_edges_to_curve_disabled_image;
        m_edges_to_curve_btn.ToolTip = reason_disabled_string;
      }

      // RemoveConstraints
      if(m_util.ConstraintsRemovalAvailable(out reason_disabled_string))
      {
        m_remove_constraints_btn.Enabled = true;
        m_remove_constraints_btn.Image = m_remove_constraints_image;
        m_remove_constraints_btn.ToolTip = Localization.LocalizeString("Remove constraints", 2013);
      }
      else
      {
        m_remove_constraints_btn.Enabled = false;
        m_remove_constraints_btn.Image = m_remove_constraints_disabled_image;
        m_remove_constraints_btn.ToolTip = reason_disabled_string;
      }
    }

    /// <summary>
    /// Handlers are detached so that clearing the items and setting SelectedKey do not fire
    /// OnUnwrapMethodChanged and write the value straight back to the utility.
    /// </summary>
    void SetUnwrapMethod()
    {
      if(m_util == null)
        return;

      UnRegisterControlEvents();

      if(m_unwrap_method_combo.Enabled)
      {
        SimpleArrayGuid unwrap_methods = new SimpleArrayGuid();
        m_util.GetUnwrapMethods(unwrap_methods);

        // The list is rebuilt on every call from the utility's current methods, each keyed by its
        // Guid string, so OnUnwrapMethodChanged can parse the key back.
        m_unwrap_method_combo.Items.Clear();
        foreach(Guid uuid in unwrap_methods.ToArray())
        {
          string name = m_util.GetUnwrapMethodName(uuid);
          m_unwrap_method_combo.Items.Add(name, uuid.ToString());
        }

        Guid selectedUnwrapMethodUuid = m_util.SelectedUnwrapMethod();
        m_unwrap_method_combo.SelectedKey = selectedUnwrapMethodUuid.ToString();
        // If the selected method is not in the list, such as Guid.Empty, no item matches. Its name
        // is then shown as plain text instead of leaving the box blank.
        if(!m_unwrap_method_combo.Items.Any(i => i.Key == m_unwrap_method_combo.SelectedKey))
          m_unwrap_method_combo.Text = m_util.GetUnwrapMethodName(selectedUnwrapMethodUuid);
      }
      else
      {
        // A disabled combo box keeps its old items but shows no text.
        m_unwrap_method_combo.Text = "";
      }

      RegisterControlEvents();
    }
    void SetAutomaticUnwrapping()
    {
      if(m_util == null)
        return;


      // Detaching the handlers keeps OnAutomaticUnwrappingChanged from firing, which would
      // otherwise write the same value back, redraw the views and re-run EnableDisableControls.
      UnRegisterControlEvents();

      m_automatic_unwrapping_cb.Checked = m_util.AutomaticUnwrapping();

      RegisterControlEvents();
    }
  }
}
