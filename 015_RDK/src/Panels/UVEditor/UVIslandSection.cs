/*
 * Builds a collapsible panel section that shows and edits the UV island display settings held by a
 * MappingMeshEditorUtility: mapping channel, hiding of unused islands, primary and unused mesh
 * colors, and wireframe display, plus three buttons that run texture mesh commands. DisplayData
 * pulls current values from the utility into the controls. Each pull detaches the change handlers
 * first, so setting a control does not echo back into the utility, then reattaches them. Control
 * events push edits into the utility and redraw the document views. The mapping channel row
 * switches between one-row and two-row arrangements as the section width changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Collections;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Runtime.InteropWrappers;
using Rhino.UI.Controls;

using Eto.Forms;
using Eto.Drawing;


namespace RDK.Panels.UVEditor
{
  class UVIslandSection : Rhino.UI.Controls.EtoCollapsibleSection
  {
    /// <summary>
    /// Pairs the English caption with the localized string looked up by id 2010.
    /// </summary>
    public override Rhino.UI.LocalizeStringPair Caption => new Rhino.UI.LocalizeStringPair("UV Islands", Rhino.UI.Localization.LocalizeString("UV Islands", 2010) );
    public override int SectionHeight => 1;

    /// <summary>
    /// The order matters: controls must exist before InitializeLayout places them and before
    /// RegisterControlEvents subscribes to them, or both would hit null fields.
    /// </summary>
    public UVIslandSection(MappingMeshEditorUtility util, RhinoDoc doc)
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
    /// Reflows only when both dimensions are positive, so zero-size notifications never trigger a
    /// layout swap.
    /// </summary>
    protected override void OnSizeChanged(EventArgs e)
    {
      base.OnSizeChanged(e);

      if (Width > 0 && Height > 0)
      {
        ChangeLayout();
      }
    }

    /// <summary>
    /// Starts true because InitializeLayout builds the side-by-side mapping row. It records which
    /// arrangement m_panel currently holds, so ChangeLayout rebuilds only when the width crosses
    /// 200.
    /// </summary>
    private bool big_layout = true;
    /// <summary>
    /// Example: at width 250 with big_layout true nothing happens. Shrinking to 180 builds a
    /// stacked table with the label above the combo and sets the flag false. Growing to 201
    /// restores label and combo on one row. Each switch builds a fresh table around the same label
    /// and combo and makes it m_panel's content.
    /// </summary>
    private void ChangeLayout()
    {
      if (Width > 200)
      {
        if (big_layout == false)
        {
          mapping_table = new TableLayout() { Spacing = new Size(5, 5) };
          mapping_table.Rows.Add(new TableRow(m_mapping_channel_lb, m_mapping_channel_combo));
          // The trailing null row is Eto's scaling row. It absorbs extra height so the real rows
          // stay packed at the top.
          mapping_table.Rows.Add(null);
          m_panel.Content = mapping_table;
          big_layout = true;
        }
      }
      else
      {
        if (big_layout == true)
        {
          mapping_table = new TableLayout() { Spacing = new Size(5, 5) };
          mapping_table.Rows.Add(new TableRow(m_mapping_channel_lb));
          mapping_table.Rows.Add(new TableRow(m_mapping_channel_combo));
          mapping_table.Rows.Add(null);
          m_panel.Content = mapping_table;
          big_layout = false;
        }
      }
    }

    /// <summary>
    /// Only creates the controls; no handlers are attached here. Icons are requested at 24x24 to
    /// sit inside 32-wide buttons.
    /// </summary>
    private void InitializeComponents()
    {
      m_panel = new Panel();
      m_pack_btn = new ImageButton()
      {
        Width = 32,
        ToolTip = Rhino.UI.Localization.LocalizeString("Pack texture meshes", 2018),
        Image = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_UVEditorPackTextureMeshesSvg, new Size(24, 24))
      };
      m_selection_from_model_btn = new ImageButton()
      {
        Width = 32,
        ToolTip = Rhino.UI.Localization.LocalizeString("Selection from model", 2166),
        Image = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_UVEditorSelectionFromModelSvg, new Size(24, 24))
      };
      m_selection_to_model_btn = new ImageButton()
      {
        Width = 32,
        ToolTip = Rhino.UI.Localization.LocalizeString("Selection to model", 2191),
        Image = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_UVEditorSelectionToModelSvg, new Size(24, 24))
      };
      m_hide_unsued_uv_islands_cb = new CheckBox() { Text = Rhino.UI.Localization.LocalizeString("Hide unused islands", 2019), ThreeState = false };
      m_mapping_channel_lb = new Label(){Text = Rhino.UI.Localization.LocalizeString("From mapping channel", 2020), TextAlignment = TextAlignment.Left, VerticalAlignment = VerticalAlignment.Center };
      // Read-only, so the user can pick only from the channel list that SetMappingChannel fills,
      // never type a value.
      m_mapping_channel_combo = new ComboBox() {ReadOnly = true };
      m_primary_mesh_color_lb = new Label() { Text = Rhino.UI.Localization.LocalizeString("Mesh color", 2021), TextAlignment = TextAlignment.Left, VerticalAlignment = VerticalAlignment.Center };
      m_primary_mesh_color_cp = new ColorPicker();
      m_secondary_mesh_color_lb = new Label() { Text = Rhino.UI.Localization.LocalizeString("Unused color", 2022), TextAlignment = TextAlignment.Left, VerticalAlignment = VerticalAlignment.Center };
      m_secondary_mesh_color_cp = new ColorPicker();
      m_show_wireframe_cb = new CheckBox() { ThreeState = false, Text = Rhino.UI.Localization.LocalizeString("Show on model", 880)};
    }
    /// <summary>
    /// The mapping table is hosted inside m_panel rather than placed directly, so ChangeLayout can
    /// replace it without rebuilding the rest of the section.
    /// </summary>
    private void InitializeLayout()
    {
      TableLayout uv_islands_table = new TableLayout() {Spacing = new Size(5, 5) };
      uv_islands_table.Rows.Add(new TableRow(m_hide_unsued_uv_islands_cb));
      uv_islands_table.Rows.Add(null);

      TableLayout mesh_color_table = new TableLayout() { Spacing = new Size(5, 5) };
      mesh_color_table.Rows.Add(new TableRow(m_primary_mesh_color_lb, m_primary_mesh_color_cp));
      mesh_color_table.Rows.Add(new TableRow(m_secondary_mesh_color_lb, m_secondary_mesh_color_cp));
      mesh_color_table.Rows.Add(null);

      mapping_table = new TableLayout() { Spacing = new Size(5, 5) };
      mapping_table.Rows.Add(new TableRow(m_mapping_channel_lb, m_mapping_channel_combo));
      mapping_table.Rows.Add(null);
      m_panel.Content = mapping_table;

      TableLayout final_table_button = new TableLayout() { Spacing = new Size(5, 5) };
      // The trailing null cell takes up the spare width, keeping the three buttons packed at the
      // left.
      final_table_button.Rows.Add(new TableRow(m_pack_btn, m_selection_from_model_btn,m_selection_to_model_btn, null));
      final_table_button.Rows.Add(null);

      TableLayout final_table= new TableLayout() { Spacing = new Size(5, 5) };
      final_table.Rows.Add(new TableRow(m_show_wireframe_cb));
      final_table.Rows.Add(new TableRow(final_table_button, null));
      final_table.Rows.Add(null);

      TableLayout final_table_main = new TableLayout { Padding = new Padding(0, 0, 0, 10), Spacing = new Size(5, 5) };
      final_table_main.Rows.Add(new TableRow(m_panel));
      final_table_main.Rows.Add(new TableRow(uv_islands_table));
      final_table_main.Rows.Add(new TableRow(mesh_color_table));
      final_table_main.Rows.Add(new TableRow(final_table));
      final_table_main.Rows.Add(null);

      this.Content = final_table_main;
    }

    private void OnLoadComplete(object sender, EventArgs e)
    {
    }
    private void OnUnLoad(object sender, EventArgs e)
    {
    }

    #region events ////////////////////////////////////////////////////////////

    /// <summary>
    /// Tracks whether the handlers are attached. It makes Register and UnRegister repeat-safe: a
    /// second Register adds no duplicate subscriptions, and a second UnRegister removes nothing.
    /// </summary>
    bool m_control_hook;
    public void RegisterControlEvents()
    {
      if (m_control_hook == false)
      {
        m_hide_unsued_uv_islands_cb.CheckedChanged += this.OnHideUvIslands;
        m_mapping_channel_combo.SelectedIndexChanged += this.OnMappingChannelChanged;
        m_primary_mesh_color_cp.ValueChanged += this.OnPrimaryColorChanged;
        m_secondary_mesh_color_cp.ValueChanged += this.OnSecondaryColorChanged;
        m_show_wireframe_cb.CheckedChanged += this.OnShowWireframeChanged;
        m_pack_btn.Click += this.OnPackClick;
        m_selection_from_model_btn.Click += this.OnSelectionFromModelClick;
        m_selection_to_model_btn.Click += this.OnSelectionToModelClick;
        m_control_hook = true;
      }
    }
    public void UnRegisterControlEvents()
    {
      if (m_control_hook)
      {
        m_hide_unsued_uv_islands_cb.CheckedChanged -= this.OnHideUvIslands;
        m_mapping_channel_combo.SelectedIndexChanged -= this.OnMappingChannelChanged;
        m_primary_mesh_color_cp.ValueChanged -= this.OnPrimaryColorChanged;
        m_secondary_mesh_color_cp.ValueChanged -= this.OnSecondaryColorChanged;
        m_show_wireframe_cb.CheckedChanged -= this.OnShowWireframeChanged;
        m_pack_btn.Click -= this.OnPackClick;
        m_selection_from_model_btn.Click -= this.OnSelectionFromModelClick;
        m_selection_to_model_btn.Click -= this.OnSelectionToModelClick;
        m_control_hook = false;
      }
    }

    /// <summary>
    /// The underscore prefix selects the English command name in Rhino's command line. The trailing
    /// space ends the name as Enter would, and false keeps the script from being echoed.
    /// </summary>
    void OnPackClick(object sender, EventArgs e)
    {
      var command_string = "_PackTextureMeshes ";
      Rhino.RhinoApp.RunScript(command_string, false);
    }
    void OnSelectionFromModelClick(object sender, EventArgs e)
    {
      var command_string = "_UVSelectionFromModel ";
      Rhino.RhinoApp.RunScript(command_string, false);
    }
    /// <summary>
    /// Despite its field name, this button runs the command that selects model objects from the
    /// chosen UV islands.
    /// </summary>
    void OnSelectionToModelClick(object sender, EventArgs e)
    {
      var command_string = "_SelectionFromUvIslands ";
      Rhino.RhinoApp.RunScript(command_string, false);
    }
    /// <summary>
    /// Pushes the checkbox state into the utility and then redraws the views so the model display
    /// reflects it.
    /// </summary>
    void OnShowWireframeChanged(object sender, EventArgs e)
    {
      if (m_util == null || m_doc == null)
        return;

      m_util.SetShowWireframe(m_show_wireframe_cb.Checked.Value);
      m_doc.Views.Redraw();
      if (m_doc != null && m_doc.Views != null)
        m_doc.Views.Redraw();
    }

    /// <summary>
    /// The item keys are channel numbers written with ToString in SetMappingChannel, so TryParse
    /// recovers the integer. The setter is called only on an actual change. Example: picking "2"
    /// while the utility reports 1 sets channel 2, and picking "1" does nothing.
    /// </summary>
    void OnMappingChannelChanged(object sender, EventArgs e)
    {
      if (m_util == null)
        return;

      if (m_mapping_channel_combo.SelectedIndex >= 0)
      {
        if (Int32.TryParse(m_mapping_channel_combo.SelectedKey, out int mapping_channel))
        {
          if (m_util.SelectedMappingChannel() != mapping_channel)
          {
            m_util.SetSelectedMappingChannel(mapping_channel);
          }
        }
      }
    }
    /// <summary>
    /// Stores the picked unused-island color in the utility and redraws so the change shows at
    /// once.
    /// </summary>
    void OnSecondaryColorChanged(object sender, EventArgs e)
    {
      if (m_util == null)
        return;

      m_util.SetSecondaryTextureMeshColor(m_secondary_mesh_color_cp.Value);

      if (m_doc != null && m_doc.Views != null)
        m_doc.Views.Redraw();
    }
    /// <summary>
    /// Stores the picked mesh color in the utility and redraws so the change shows at once.
    /// </summary>
    void OnPrimaryColorChanged(object sender, EventArgs e)
    {
      if (m_util == null)
        return;

      m_util.SetPrimaryTextureMeshColor(m_primary_mesh_color_cp.Value);

      if (m_doc != null && m_doc.Views != null)
        m_doc.Views.Redraw();
    }
    /// <summary>
    /// The checkbox means "hide", while the utility stores whether unused meshes are added, so the
    /// value is inverted. A null Checked leaves the utility untouched but still redraws and updates
    /// visibility. EnableDisableControls then hides the unused color controls, which do not apply
    /// while unused islands are hidden.
    /// </summary>
    void OnHideUvIslands(object sender, EventArgs e)
    {
      if (m_util == null || m_doc == null)
        return;

      var check = m_hide_unsued_uv_islands_cb.Checked;
      if (check != null)
      {
        bool hide = check.GetValueOrDefault();
        m_util.SetAddUnusedTextureMeshes(!hide);
      }

      if (m_doc != null && m_doc.Views != null)
        m_doc.Views.Redraw();
      EnableDisableControls();
    }

    #endregion events

    #region display data ////////////////////////////////////////////////////////////

    /// <summary>
    /// Refreshes every control from the utility. SetShowIslands runs first so that the final
    /// EnableDisableControls call sees the up-to-date hide checkbox.
    /// </summary>
    public void DisplayData()
    {
      SetShowIslands();
      SetMappingChannel();
      SetPrimaryTextureMeshColor();
      SetSecondaryTextureMeshColor();
      SetShowWireframe();
      EnableDisableControls();
    }

    /// <summary>
    /// Handlers are detached so that clearing the items and assigning SelectedKey do not fire
    /// OnMappingChannelChanged and write back into the utility.
    /// </summary>
    private void SetMappingChannel()
    {
      if (m_util == null)
        return;

      UnRegisterControlEvents();

      m_mapping_channel_combo.Items.Clear();

      // Serves as an output container that the utility fills with the available channel numbers.
      SimpleArrayInt mapping_channels = new SimpleArrayInt();
      m_util.MappingChannels(mapping_channels);
      int[] channel_array = mapping_channels.ToArray();
      foreach (int channel in channel_array)
      {
        m_mapping_channel_combo.Items.Add(channel.ToString(), channel.ToString());
      }

      var selected_mapping_channel = m_util.SelectedMappingChannel();
      // Selection is made by key, which is the channel's string form. This matches the item keys
      // added above.
      m_mapping_channel_combo.SelectedKey = selected_mapping_channel.ToString();

      RegisterControlEvents();
    }

    /// <summary>
    /// Inverts the utility flag, so "add unused meshes" true shows as an unchecked hide box.
    /// </summary>
    private void SetShowIslands()
    {
      if (m_util == null)
        return;

      UnRegisterControlEvents();

      m_hide_unsued_uv_islands_cb.Checked = !m_util.AddUnusedTextureMeshes();

      RegisterControlEvents();
      EnableDisableControls();
    }

    /// <summary>
    /// Falls back to black when the utility reports that it has no color.
    /// </summary>
    private void SetPrimaryTextureMeshColor()
    {
      if (m_util == null)
        return;

      UnRegisterControlEvents();

      Eto.Drawing.Color color = new Eto.Drawing.Color();
      if (m_util.PrimaryTextureMeshColor(ref color))
      {
        m_primary_mesh_color_cp.Value = color;
      }
      else
      {
        m_primary_mesh_color_cp.Value = Eto.Drawing.Colors.Black;
      }

      RegisterControlEvents();
    }

    /// <summary>
    /// Falls back to black when the utility reports that it has no color.
    /// </summary>
    private void SetSecondaryTextureMeshColor()
    {
      if (m_util == null)
        return;

      UnRegisterControlEvents();

      Eto.Drawing.Color color = new Eto.Drawing.Color();
      if (m_util.SecondaryTextureMeshColor(ref color))
      {
        m_secondary_mesh_color_cp.Value = color;
      }
      else
      {
        m_secondary_mesh_color_cp.Value = Eto.Drawing.Colors.Black;
      }

      RegisterControlEvents();
    }

    /// <summary>
    /// Handlers are detached so setting Checked does not call back into SetShowWireframe on the
    /// utility.
    /// </summary>
    private void SetShowWireframe()
    {
      if (m_util == null)
        return;

      UnRegisterControlEvents();

      m_show_wireframe_cb.Checked = m_util.ShowWireframe();

      RegisterControlEvents();
    }

    /// <summary>
    /// Ties the unused-color label and picker to the hide checkbox. Example: Checked true makes
    /// both invisible; false shows them.
    /// </summary>
    private void EnableDisableControls()
    {
      m_secondary_mesh_color_cp.Visible = !m_hide_unsued_uv_islands_cb.Checked.Value;
      m_secondary_mesh_color_lb.Visible = !m_hide_unsued_uv_islands_cb.Checked.Value;
    }

    #endregion display data

    /// <summary>
    /// Both are supplied by the constructor. Each handler checks them for null before use.
    /// </summary>
    private MappingMeshEditorUtility m_util;
    private RhinoDoc m_doc;

    private Label m_mapping_channel_lb;
    private ComboBox m_mapping_channel_combo;
    private Label m_primary_mesh_color_lb;
    private ColorPicker m_primary_mesh_color_cp;
    private Label m_secondary_mesh_color_lb;
    private ColorPicker m_secondary_mesh_color_cp;
    /// <summary>
    /// Replaced by ChangeLayout whenever the width crosses the 200 threshold. It always holds the
    /// mapping label and combo.
    /// </summary>
    private TableLayout mapping_table;
    private CheckBox m_show_wireframe_cb;
    private CheckBox m_hide_unsued_uv_islands_cb;
    private ImageButton m_pack_btn;
    private ImageButton m_selection_from_model_btn;
    private ImageButton m_selection_to_model_btn;

    /// <summary>
    /// Fixed host whose Content is swapped between the one-row and two-row mapping tables.
    /// </summary>
    private Panel m_panel;
  }
}
