/*
 * Builds and runs an Eto properties-page section that shows and edits the texture mapping of the
 * selected Rhino objects, with a TextureMappingViewModel holding the values. The public
 * DisplayData(doc, objects) is the entry point. On first use, or when the document changes, it
 * creates a native back end bound to the view model's pointer and builds the controls and layout.
 * RefreshUI then pushes the object selection into the view model and copies its values into the
 * controls. Control event handlers write each edit back to the view model, and the view model's
 * DataChanged event leads back to a redisplay. Both sets of handlers are detached while the code
 * itself writes control values, so those writes are not handled as user edits.
 */
using static Rhino.UI.Controls.DataSource;
namespace RDK.Panels.TextureMappingPropertiesPage
{
  using EventArgs = System.EventArgs;
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using Eto.Drawing;
  using Eto.Forms;
  using Rhino;
  using Rhino.DocObjects;
  using Rhino.Geometry;
  using Rhino.Input;
  using Rhino.Input.Custom;
  using Rhino.Render;
  using Rhino.Render.DataSources;
  using Rhino.UI;
  using Rhino.UI.Controls;
  using static Rhino.UI.Controls.DataSource;
  using static Rhino.UI.Controls.RhinoLayout;
  using Rhino.Runtime.InteropWrappers;
  using RDK.Controls;
  using RDK.DataSources;
  using RDK_EtoUI;
  using RhinoLocalization = Rhino.UI.Localization;

  /// <summary>
  /// Represents the propertyPage section.
  /// </summary>
  internal class TextureMappingSection : RdkPropertiesPanel
  {
    /// <summary>
    /// Owning page; OnPickPositionClick runs its interactive point pick through m_page.ModifyPage.
    /// </summary>
    private readonly TextureMappingPropertiesPage m_page;
    /// <summary>
    /// True while OnDataChanged is attached to ViewModel.DataChanged, so HookViewModel and
    /// UnHookViewModel can be called any number of times without adding or removing the handler
    /// twice.
    /// </summary>
    private bool m_hook;
    /// <summary>
    /// True while the control event handlers are attached. Nested calls such as RefreshUI followed
    /// by DisplayData, or SetLockedValue inside a ValueChanged handler, rely on this flag so that
    /// an inner Register or UnRegister call is a no-op instead of a double subscription.
    /// </summary>
    private bool m_control_hook;
    /// <summary>
    /// Set once in InitializeControls after the fixed entries are added. DisplayData compares the
    /// live item count with it to decide whether the extra OCS entry must be appended or removed.
    /// </summary>
    private int m_usual_count; // The number of usual items in the Type ListBox.
    // Is set when the editing of a grid cell has started and contains the previous value:
    private int m_old_channel; 
    /// <summary>
    /// OnChannelCellEdited increments it around ExecuteEditChannel, so a CellEdited raised again
    /// during that call returns at once.
    /// </summary>
    private int m_internal_call; // Non zero when we shoudn't handle events. 
    /// <summary>
    /// Runtime serial numbers of the selected objects as last passed to DisplayData;
    /// SerialNumbersToObjectArray resolves them to objects on demand. EnableDisableControls reads
    /// its Count, so it has to be assigned before the first display.
    /// </summary>
    private List<uint> m_sn_objects;
    /// <summary>
    /// Document the back end was made for; a different RuntimeSerialNumber in DisplayData triggers
    /// a rebuild, and CleanUp clears it so the next DisplayData starts over.
    /// </summary>
    private RhinoDoc m_doc;
    /// <summary>
    /// Wraps the native back end created in CreateBackEnd; CreateToolbar does nothing while it is
    /// null.
    /// </summary>
    private RdkBackEnd m_back_end;

    #region Controls
    /// <summary>
    /// Mirrors ViewModel.UseMultipleChannels; through Advanced it decides whether the channel grid
    /// is visible.
    /// </summary>
    private Eto.Forms.CheckBox m_use_multiple_channels; // Checkbox.

    private Label m_name_lb; // "Name:" label.
    private Eto.Forms.TextBox m_name_tb; // Name editbox.

    private Label m_type_lb; // "Type:" label.
    private DropDown m_type_dd; // Type list.

    private Label m_projection_lb; // "Projection:" label.
    private DropDown m_projection_dd; // Projection list.

    private Label m_texture_space_lb; // "Texture space:" label.
    private DropDown m_texture_space_dd;// Texture_Space list.

    /// <summary>
    /// Rows are ChannelItem objects from ViewModel.ChannelList; only the "#" column can be edited.
    /// </summary>
    private TreeGridView m_channel_grid; // Channel list.

    private global::Eto.Forms.Button m_pick_position_btn; // "Pick Position" button.
    
    private RhinoGroupBox m_xyz_pos_group; // GroupBox that contains the "XYZ position" controls.
    private RhinoGroupBox m_xyz_rot_group; // GroupBox that contains the "XYZ rotation" controls.
    private CheckBox m_size_lock_cb; // "Lock" checkbox for XYZ size group.
    private NumericUpDownWithUnitParsing m_x_pos_updown, m_y_pos_updown, m_z_pos_updown; // Position numbers.
    private NumericUpDownWithUnitParsing m_x_rot_updown, m_y_rot_updown, m_z_rot_updown; // Rotation numbers.
    private RhinoGroupBox m_xyz_size_group; // GroupBox that contains the "XYZ size" controls.
    /// <summary>
    /// Locked variants: when their lock is set, a change to one is spread to the other two by
    /// SetLockedValue.
    /// </summary>
    private NumericUpDownWithUnitParsingLocked m_x_size_updown, m_y_size_updown, m_z_size_updown; // Size numbers.
    /// <summary>
    /// All four write the three size values together through SetSizeEditsWithNoLocking.
    /// </summary>
    private Button m_one_to_one_btn, m_equals_btn, m_strange_btn, m_size_to_image_aspect_btn;

    private RhinoGroupBox m_uvw_offset_group; // GroupBox that contains the "UVW offset" controls.
    private CheckBox m_uvw_repeat_lock_cb; // Checkbox for UVW Repeat group.
    private NumericUpDownWithUnitParsing m_u_offset_updown, m_v_offset_updown, m_w_offset_updown; // Offset numbers.
    private RhinoGroupBox m_uvw_repeat_group; // GroupBox that contains the "UVW repeat" controls.
    private NumericUpDownWithUnitParsingLocked m_u_repeat_updown, m_v_repeat_updown, m_w_repeat_updown; // Repeat numbers.
    private RhinoGroupBox m_uvw_rot_group; // GroupBox that contains the "UVW rotation" controls.
    private NumericUpDownWithUnitParsing m_u_rot_updown, m_v_rot_updown, m_w_rot_updown; // Rotation numbers.
    private Label m_custom_lb; // "Custom:" label.
    private Eto.Forms.TextBox m_custom_tb; // Custom: editbox
    /// <summary>
    /// Beige warning panel, visible only when the selected objects' materials use WCS,
    /// environment-map or screen textures.
    /// </summary>
    private TableLayout m_warning_layout;
    private HyperLink m_warning_hyperlink;
    private global::Eto.Forms.Label m_warning_lb;

    /// <summary>
    /// Holds one CommandButton per view model command; CreateToolbar clears and refills it.
    /// </summary>
    private ControlGridLayout m_buttons_ctrl;

    #endregion

    /// <summary>
    /// Only stores the page and creates the view model. The controls stay null until the first
    /// DisplayData call with a document builds them.
    /// </summary>
    public TextureMappingSection(TextureMappingPropertiesPage page)
    {
      m_page = page;
      ViewModel = new TextureMappingViewModel();
    }

    /// <summary>
    /// Gets or sets whether to show 'needs editing' message.
    /// </summary>
    public bool Advanced { get; set; }

    /// <summary>
    /// Gets or sets whether to show the mapping widget (one per render pass)?
    /// </summary>
    public bool MappingWidget { get; set; }

    /// <summary>
    /// Gets or sets whether to enable the channels (not enabled for the widget).
    /// </summary>
    public bool EnableChannels { get; set; }

    /// <summary>
    /// Gets or sets whether to enable 'Apply to selected mapping widget(s)' in new mapping mode?
    /// </summary>
    public bool MappingWidgetsInDocument { get; set; }

    /// <summary>
    /// Gets or sets whether to show the mapping channel grid?
    /// Only if at least 1 mapping.
    /// </summary>
    public bool CanShowGrid { get; set; }

    /// <summary>
    /// Gets or sets whether we have only objects selected?
    /// If so, enable the command buttons.
    /// </summary>
    public bool OnlyObjects { get; set; }

    /// <summary>
    /// Gets or sets whether we have an OCS mapping selected?
    /// </summary>
    public bool HasOCS { get; set; }

    /// <summary>
    /// Gets or sets the number of selected objects.
    /// </summary>
    public int SelectedObjectNum { get; set; }

    /// <summary>
    /// Gets or sets the number of different mapping channels.
    /// </summary>
    public int NumbOfChannels { get; set; }

    /// <summary>
    /// Gets the view model.
    /// </summary>
    public TextureMappingViewModel ViewModel { get; }

    /// <summary>
    /// Attaches OnDataChanged once; calling it while already hooked does nothing.
    /// </summary>
    public void HookViewModel()
    {
      if (false == m_hook)
      {
        ViewModel.DataChanged += OnDataChanged;
        m_hook = true;
      }
    }

    /// <summary>
    /// Unhook
    /// </summary>
    public void UnHookViewModel()
    {
      if (m_hook)
      {
        ViewModel.DataChanged -= OnDataChanged;
        m_hook = false;
      }
    }

    /// <summary>
    /// Register control event handlers.
    /// </summary>
    private void RegisterControls()
    {
      // Handlers are attached only after InitializeControls has created every control; calling
      // this before the first DisplayData would dereference null fields.
      if (false == m_control_hook)
      {
        m_channel_grid.SelectedItemChanged += OnChannelSelection;
        m_channel_grid.CellEditing += OnChannelCellEditing;
        m_channel_grid.CellEdited += OnChannelCellEdited;
        m_name_tb.TextChanged += OnNameChanged;
        m_type_dd.SelectedIndexChanged += OnTypeChanged;
        m_projection_dd.SelectedIndexChanged += OnProjectionChanged;
        m_texture_space_dd.SelectedIndexChanged += OnTextureSpaceChanged;
        m_use_multiple_channels.CheckedChanged += OnUseMultipleChannelsChanged;
        m_pick_position_btn.Click += OnPickPositionClick;

        // Each position, rotation, size, offset, repeat and UVW-rotation box has its own handler,
        // and each handler sends the whole three-value group to the view model.
        m_x_pos_updown.ValueChanged += OnXPosChanegd;
        m_y_pos_updown.ValueChanged += OnYPosChanegd;
        m_z_pos_updown.ValueChanged += OnZPosChanegd;
        m_x_rot_updown.ValueChanged += OnXRotChanegd;
        m_y_rot_updown.ValueChanged += OnYRotChanegd;
        m_z_rot_updown.ValueChanged += OnZRotChanegd;
        m_size_lock_cb.CheckedChanged += OnSizeLockedChanged;

        m_x_size_updown.ValueChanged += OnXSizeChanegd;
        m_y_size_updown.ValueChanged += OnYSizeChanegd;
        m_z_size_updown.ValueChanged += OnZSizeChanegd;

        m_one_to_one_btn.Click += OnOneToOneClick;
        m_equals_btn.Click += OnEqualsClick;
        m_strange_btn.Click += OnStrangeClick;
        m_size_to_image_aspect_btn.Click += OnsizeToImageAspectClick;

        m_u_offset_updown.ValueChanged += OnUOffsetChanegd;
        m_v_offset_updown.ValueChanged += OnVOffsetChanegd;
        m_w_offset_updown.ValueChanged += OnWOffsetChanegd;

        m_uvw_repeat_lock_cb.CheckedChanged += OnUvwRepeatLockedChanged;

        m_u_repeat_updown.ValueChanged += OnURepeatChanegd;
        m_v_repeat_updown.ValueChanged += OnVRepeatChanegd;
        m_w_repeat_updown.ValueChanged += OnWRepeatChanegd;

        m_u_rot_updown.ValueChanged += OnURotationChanegd;
        m_v_rot_updown.ValueChanged += OnVRotationChanegd;
        m_w_rot_updown.ValueChanged += OnWRotationChanegd;

        // Set last, after every handler is attached, so the matching UnRegisterControls removes
        // the same set.
        m_control_hook = true;
      }
    }

    /// <summary>
    /// Unregister control event handlers.
    /// </summary>
    private void UnRegisterControls()
    {
      if (m_control_hook)
      {
        m_channel_grid.SelectedItemChanged -= OnChannelSelection;
        m_channel_grid.CellEditing -= OnChannelCellEditing;
        m_channel_grid.CellEdited -= OnChannelCellEdited;
        m_name_tb.TextChanged -= OnNameChanged;
        m_type_dd.SelectedIndexChanged -= OnTypeChanged;
        m_projection_dd.SelectedIndexChanged -= OnProjectionChanged;
        m_texture_space_dd.SelectedIndexChanged -= OnTextureSpaceChanged;
        m_use_multiple_channels.CheckedChanged -= OnUseMultipleChannelsChanged;
        m_pick_position_btn.Click -= OnPickPositionClick;

        m_x_pos_updown.ValueChanged -= OnXPosChanegd;
        m_y_pos_updown.ValueChanged -= OnYPosChanegd;
        m_z_pos_updown.ValueChanged -= OnZPosChanegd;
        m_x_rot_updown.ValueChanged -= OnXRotChanegd;
        m_y_rot_updown.ValueChanged -= OnYRotChanegd;
        m_z_rot_updown.ValueChanged -= OnZRotChanegd;

        m_x_size_updown.ValueChanged -= OnXSizeChanegd;
        m_y_size_updown.ValueChanged -= OnYSizeChanegd;
        m_z_size_updown.ValueChanged -= OnZSizeChanegd;

        m_size_lock_cb.CheckedChanged -= OnSizeLockedChanged;
        m_one_to_one_btn.Click -= OnOneToOneClick;
        m_equals_btn.Click -= OnEqualsClick;
        m_strange_btn.Click -= OnStrangeClick;

        m_size_to_image_aspect_btn.Click -= OnsizeToImageAspectClick;

        m_u_offset_updown.ValueChanged -= OnUOffsetChanegd;
        m_v_offset_updown.ValueChanged -= OnVOffsetChanegd;
        m_w_offset_updown.ValueChanged -= OnWOffsetChanegd;

        m_uvw_repeat_lock_cb.CheckedChanged -= OnUvwRepeatLockedChanged;
        
        m_u_repeat_updown.ValueChanged -= OnURepeatChanegd;
        m_v_repeat_updown.ValueChanged -= OnVRepeatChanegd;
        m_w_repeat_updown.ValueChanged -= OnWRepeatChanegd;

        m_u_rot_updown.ValueChanged -= OnURotationChanegd;
        m_v_rot_updown.ValueChanged -= OnVRotationChanegd;
        m_w_rot_updown.ValueChanged -= OnWRotationChanegd;

        m_control_hook = false;
      }
    }

    /// <summary>
    /// One to one event.
    /// </summary>
    private void OnOneToOneClick(object sender, EventArgs e)
    {
      // Going through SetSizeEditsWithNoLocking stops a locked size group from rescaling the other
      // axes while all three are written.
      var point = new Point3d(1.0, 1.0, 1.0);
      SetSizeEditsWithNoLocking(point);
    }

    /// <summary>
    /// Equals size button event.
    /// </summary>
    private void OnEqualsClick(object sender, EventArgs e)
    {
      // The mean of the three sizes is applied to every axis; for example, sizes 2, 4 and 6 all
      // become 4.
      var size = (m_x_size_updown.Value + m_y_size_updown.Value + m_z_size_updown.Value) / 3.0;
      var point = new Point3d(size, size, size);
      SetSizeEditsWithNoLocking(point);
    }

    /// <summary>
    /// Strange size event.
    /// </summary>
    private void OnStrangeClick(object sender, EventArgs e)
    {
      // The box comes from GetSizeToObjectBox in mapping space, and its diagonal supplies one
      // extent per axis. For example, a box from (0,0,0) to (2,3,4) sets the sizes to 2, 3 and 4.
      var box = new BoundingBox();
      // False when no channel row is selected or an object has no mapping on that channel; the
      // sizes then stay as they are.
      if (GetSizeToObjectBox(ref box) == false) { return; }

      var diagonal = box.Diagonal;
      var point = new Point3d(diagonal.X, diagonal.Y, diagonal.Z);
      SetSizeEditsWithNoLocking(point);
    }

    /// <summary>
    /// Size to image aspect button event.
    /// </summary>
    private void OnsizeToImageAspectClick(object sender, EventArgs e)
    {
      // Only Y is scaled by the factor. For example, sizes X=2, Y=1 with a 1:1 image give factor
      // 2, so Y becomes 2 and X:Y matches the image.
      var modifier = 0.0;
      // AspectModifier returns false when no texture qualifies or the sizes already match, and the
      // click then changes nothing.
      if (AspectModifier(ref modifier) == false) { return; }

      var point = new Point3d(m_x_size_updown.Value, m_y_size_updown.Value * modifier, m_z_size_updown.Value);
      SetSizeEditsWithNoLocking(point);
    }

    /// <summary>
    /// UW_Rotation changes.
    /// </summary>
    private void OnURotationChanegd(object sender, EventArgs e)
    {
      // All three UVW rotation boxes are read again, so the view model always receives a complete
      // triple; the U, V and W handlers are identical.
      var value = GetUVWRotation();
      ViewModel.SetUvwRotation(value);
    }

    /// <summary>
    /// V_Rotation changes.
    /// </summary>
    private void OnVRotationChanegd(object sender, EventArgs e)
    {
      var value = GetUVWRotation();
      ViewModel.SetUvwRotation(value);
    }

    /// <summary>
    /// W_Rotation changes.
    /// </summary>
    private void OnWRotationChanegd(object sender, EventArgs e)
    {
      var value = GetUVWRotation();
      ViewModel.SetUvwRotation(value);
    }

    /// <summary>
    /// Lock UVW_Repeat changed.
    /// </summary>
    private void OnUvwRepeatLockedChanged(object sender, EventArgs e)
    {
      // Checked is a nullable bool; the box is created with ThreeState off, so the cast is
      // expected to see only true or false.
      ViewModel.SetLockUvwRepeatOn((bool)m_uvw_repeat_lock_cb.Checked);
    }

    /// <summary>
    /// U_Repeat changes.
    /// </summary>
    private void OnURepeatChanegd(object sender, EventArgs e)
    {
      // When locked, V and W are rescaled from U before the triple is read, so the view model
      // receives the proportional values and not just the edited one.
      if (m_u_repeat_updown.IsLocked)
      {
        SetLockedValue(m_u_repeat_updown, m_v_repeat_updown);
        SetLockedValue(m_u_repeat_updown, m_w_repeat_updown);
      }

      // Read after the locked propagation so all three current values are sent together.
      var value = GetUVWRepeat();
      ViewModel.SetUvwRepeat(value);
    }

    /// <summary>
    /// V_Repeat changes.
    /// </summary>
    private void OnVRepeatChanegd(object sender, EventArgs e)
    {
      // Same propagation as OnURepeatChanegd, with V as the source.
      if (m_v_repeat_updown.IsLocked)
      {
        SetLockedValue(m_v_repeat_updown, m_u_repeat_updown);
        SetLockedValue(m_v_repeat_updown, m_w_repeat_updown);
      }

      var value = GetUVWRepeat();
      ViewModel.SetUvwRepeat(value);
    }

    /// <summary>
    /// W_Repeat changes.
    /// </summary>
    private void OnWRepeatChanegd(object sender, EventArgs e)
    {
      // Same propagation, with W as the source.
      if (m_w_repeat_updown.IsLocked)
      {
        SetLockedValue(m_w_repeat_updown, m_u_repeat_updown);
        SetLockedValue(m_w_repeat_updown, m_v_repeat_updown);
      }

      var value = GetUVWRepeat();
      ViewModel.SetUvwRepeat(value);
    }

    /// <summary>
    /// U_Offset changed.
    /// </summary>
    private void OnUOffsetChanegd(object sender, EventArgs e)
    {
      // Offsets are sent as one triple, with U, V and W carried in the point's X, Y and Z.
      var value = GetUVWOffset();
      ViewModel.SetUvwOffset(value);
    }

    /// <summary>
    /// V_Offset changed.
    /// </summary>
    private void OnVOffsetChanegd(object sender, EventArgs e)
    {
      var value = GetUVWOffset();
      ViewModel.SetUvwOffset(value);
    }

    /// <summary>
    /// W_Offset changed.
    /// </summary>
    private void OnWOffsetChanegd(object sender, EventArgs e)
    {
      var value = GetUVWOffset();
      ViewModel.SetUvwOffset(value);
    }

    /// <summary>
    /// X_Size changes.
    /// </summary>
    private void OnXSizeChanegd(object sender, EventArgs e)
    {
      // When the size lock is on, Y and Z follow X in proportion before the size triple is sent.
      if (m_x_size_updown.IsLocked)
      {
        SetLockedValue(m_x_size_updown, m_y_size_updown);
        SetLockedValue(m_x_size_updown, m_z_size_updown);
      }

      var value = GetXYZSize();
      ViewModel.SetXyzSize(value);
    }

    /// <summary>
    /// Y_Size changes.
    /// </summary>
    private void OnYSizeChanegd(object sender, EventArgs e)
    {
      // Same as OnXSizeChanegd, with Y as the source.
      if (m_y_size_updown.IsLocked)
      {
        SetLockedValue(m_y_size_updown, m_x_size_updown);
        SetLockedValue(m_y_size_updown, m_z_size_updown);
      }

      var value = GetXYZSize();
      ViewModel.SetXyzSize(value);
    }

    /// <summary>
    /// Z_Size changes.
    /// </summary>
    private void OnZSizeChanegd(object sender, EventArgs e)
    {
      // Same as OnXSizeChanegd, with Z as the source.
      if (m_z_size_updown.IsLocked)
      {
        SetLockedValue(m_z_size_updown, m_x_size_updown);
        SetLockedValue(m_z_size_updown, m_y_size_updown);
      }

      var value = GetXYZSize();
      ViewModel.SetXyzSize(value);
    }

    /// <summary>
    /// Lock XYZ_Size changed.
    /// </summary>
    private void OnSizeLockedChanged(object sender, EventArgs e)
    {
      // Changes only the view model flag; the updowns' own locks are set from this flag the next
      // time DisplayData runs.
      ViewModel.SetLockXyzSizeOn((bool)m_size_lock_cb.Checked);
    }

    /// <summary>
    /// X_Rot changes.
    /// </summary>
    private void OnXRotChanegd(object sender, EventArgs e)
    {
      // XYZ rotations, each kept between 0 and 360 by the updown limits, are sent as one triple.
      var value = GetXYZRot();
      ViewModel.SetXyzRot(value);
    }

    /// <summary>
    /// Y_Rot changes.
    /// </summary>
    private void OnYRotChanegd(object sender, EventArgs e)
    {
      var value = GetXYZRot();
      ViewModel.SetXyzRot(value);
    }

    /// <summary>
    /// Z_Rot changes.
    /// </summary>
    private void OnZRotChanegd(object sender, EventArgs e)
    {
      var value = GetXYZRot();
      ViewModel.SetXyzRot(value);
    }

    /// <summary>
    /// X_Pos changes.
    /// </summary>
    private void OnXPosChanegd(object sender, EventArgs e)
    {
      // Position is sent as one triple built from the three updowns.
      var value = GetXYZPos();
      ViewModel.SetXyzPos(value);
    }

    /// <summary>
    /// Y_Pos changes.
    /// </summary>
    private void OnYPosChanegd(object sender, EventArgs e)
    {
      var value = GetXYZPos();
      ViewModel.SetXyzPos(value);
    }

    /// <summary>
    /// Z_Pos changes.
    /// </summary>
    private void OnZPosChanegd(object sender, EventArgs e)
    {
      var value = GetXYZPos();
      ViewModel.SetXyzPos(value);
    }

    /// <summary>
    /// Pick the mapping position.
    /// </summary>
    private void OnPickPositionClick(object sender, EventArgs e)
    {
      // The point pick runs inside m_page.ModifyPage. Only a successful point result is applied;
      // any other GetResult, such as a cancel, leaves the position as it was.
      m_page.ModifyPage(args => 
      {
        var gp = new GetPoint();
        gp.SetCommandPrompt(RhinoLocalization.LocalizeString("Pick Position", 733));
        // Leaves only the prompt, so the pick offers no command-line options.
        gp.ClearCommandOptions();
        var res = gp.Get();
        if (res == GetResult.Point)
        {
          var point = gp.Point();
          // Only the view model is updated here; the updowns show the new position when
          // DisplayData runs again.
          ViewModel.SetXyzPos(point);
        }
      });
    }

    /// <summary>
    /// Channel grid event.
    /// </summary>
    private void OnChannelSelection(object sender, EventArgs e)
    {
      // Forwards the grid's current row selection to the view model as channel numbers.
      SetChannelGridSelection();
    }

    /// <summary>
    /// Channel start editing event.
    /// </summary>
    private void OnChannelCellEditing(object sender, GridViewCellEventArgs e) 
    {
      // Records the channel number before the edit so OnChannelCellEdited can tell whether it
      // changed.
      var retval = false;
      var item = e.Item as ChannelItem;
      
      if (item.Number != null)
      {
        try
        {
          // Convert.ToInt32 throws for non-numeric or out-of-range text; the catch then leaves
          // retval false and the edit is cancelled below.
          m_old_channel = Convert.ToInt32(item.Number);
          retval = true;
        }
        catch (Exception ex)
        {
          ex.GetType();
        }
      }
      
      if (retval == false) // Initial item is not a valid channel, or is <empty> item.
      {
        var grid = sender as TreeGridView;
        grid.CancelEdit();
        // OnDataChanged reads this flag; while it is true that handler reopens cell editing
        // instead of redisplaying.
        ViewModel.EditChannelModeOn = false; // This is how we indicate that the above failed.
      }
    }

    /// <summary>
    /// Channel end editing event.
    /// </summary>
    private void OnChannelCellEdited(object sender, GridViewCellEventArgs e)
    {
      // Skips the CellEdited raised while ExecuteEditChannel is already handling an edit.
      if (m_internal_call > 0) { return; }

      var item = e.Item as ChannelItem;
      // Raw edited text; this, not the parsed number, is what ExecuteEditChannel receives.
      var new_text = item.Number;
      try
      {
        // An unchanged number, such as "2" edited back to "2", only ends edit mode without calling
        // ExecuteEditChannel.
        if (m_old_channel == Convert.ToInt32(item.Number))
        {
          ViewModel.EditChannelModeOn = false;
          return;
        }
      }
      catch (Exception ex) // The user made an error in the edit.
      {
        ex.GetType();
        // Text that does not parse is replaced by "-1", so ExecuteEditChannel receives that value
        // instead of the typed text.
        new_text = "-1"; // Force error.
      }
      if (new_text.Equals("") == false)
      {
        // The counter stays raised for the whole ExecuteEditChannel call, so grid events raised
        // during it return early in this handler.
        m_internal_call++; // See below.
        ViewModel.ExecuteEditChannel(m_old_channel, new_text);
        m_internal_call--;
      }
      else // We entered an empty cell.
      {
        // We don't do anything here because things will crash.
        ViewModel.EditChannelModeOn = false;
      }
    }

    /// <summary>
    /// End editing of type.
    /// </summary>
    private void OnTypeChanged(object sender, EventArgs e)
    {
      // SelectedIndex is -1 when no entry matches, for example when SelectedKey names a key that
      // is not in the list. Otherwise the index is mapped through GetTypeFromIndex, which follows
      // the order the entries were added.
      var sel = m_type_dd.SelectedIndex;
      if (sel == -1) { return; }
      ViewModel.TextureMappingType = GetTypeFromIndex(sel);
      // The type decides which groups, fields and buttons are shown, so the enable and visible
      // states are worked out again right away.
      EnableDisableControls();
    }

    /// <summary>
    /// End editing of projection.
    /// </summary>
    private void OnProjectionChanged(object sender, EventArgs e)
    {
      var sel = m_projection_dd.SelectedIndex;
      if (sel == -1) { return; }
      // The index is mapped by GetProjectionFromIndex, which follows the order of the two
      // projection entries.
      ViewModel.TextureMappingProjection = GetProjectionFromIndex(sel);
    }

    /// <summary>
    /// End editing of texture space.
    /// </summary>
    private void OnTextureSpaceChanged(object sender, EventArgs e)
    {    
      var sel = m_texture_space_dd.SelectedIndex;
      if (sel == -1) { return; }
      // The index is mapped by GetTextureSpaceFromIndex, which follows the order of the two
      // texture-space entries.
      ViewModel.TextureMappingTextureSpace = GetTextureSpaceFromIndex(sel);
    }

    /// <summary>
    /// End editing of name.
    /// </summary>
    private void OnNameChanged(object sender, EventArgs e)
    {
      // TextChanged fires for every text change, so the name is sent to the view model on each
      // keystroke.
      ViewModel.Name = m_name_tb.Text;
    }

    /// <summary>
    /// End changing of usage.
    /// </summary>
    private void OnUseMultipleChannelsChanged(object sender, EventArgs e)
    {
      // Checked is nullable; ThreeState is off, so the cast is expected to succeed.
      ViewModel.UseMultipleChannels = (bool)m_use_multiple_channels.Checked;
    }

    /// <summary>
    /// View model data changed.
    /// </summary>
    private void OnDataChanged(object sender, EventInfoArgs args)
    {
      // All three data types lead to a redisplay and a toolbar rebuild. For TextureMapping while
      // EditChannelModeOn is true, editing of the selected row's number column is reopened
      // instead.
      if (args.DataType == ProviderIds.TextureMapping)
      {
        if (ViewModel.EditChannelModeOn)
        {
          // Column 0 is the editable "#" column.
          m_channel_grid.BeginEdit(m_channel_grid.SelectedRow, 0);
          return;// We get called again from the editing process.
        }
        DisplayData();
        CreateToolbar();
      }
      if (args.DataType == ProviderIds.TextureMapping_Channels)
      {
        DisplayData();
        CreateToolbar();
      }
      if (args.DataType == ProviderIds.TextureMapping_Mappings)
      {
        DisplayData();
        CreateToolbar();
      }
    }

    /// <summary>
    /// A null document returns before the object list is stored. Otherwise the first call, or a
    /// call with a different document, builds the back end and controls; a call for the same
    /// document only refreshes.
    /// </summary>
    public override void DisplayData(RhinoDoc doc, List<uint> objects)
    {
      if (null == doc) { return; }
      m_sn_objects = objects;

      // m_doc is null before the first call and after CleanUp.
      if (null == m_doc) // First time through only. If new doc, then we'll get another chance to create the backend.
      {
        m_doc = doc;
        CreateBackEnd();
        RefreshUI();
        HookViewModel();
        return;
      }
      // A different document needs a new back end, because the back end is created from the
      // document's serial number.
      if (m_doc.RuntimeSerialNumber != doc.RuntimeSerialNumber)
      {
        m_doc = doc;
        if (null != m_back_end)
        {
          // The view model is unhooked before the old back end is disposed and hooked again only
          // after the new one exists.
          UnHookViewModel();
          m_back_end.Dispose();
          m_back_end = null;
        }
        // CreateBackEnd also runs InitializeControls and InitializeLayout, so every control and
        // the page Content are rebuilt for the new document.
        CreateBackEnd();
        RefreshUI();
        HookViewModel();
        return;
      }
      RefreshUI();
    }

    /// <summary>
    /// Create the back-end.
    /// </summary>
    private void CreateBackEnd()
    {
      // The view model's native pointer is passed along with the document serial number, binding
      // the back end to this view model.
      m_back_end = new RdkBackEnd(UnsafeNativeMethods.RdkInitializeTextureMappingBackEnd(m_doc.RuntimeSerialNumber, ViewModel.CppPointer));
      InitializeControls();
      InitializeLayout();
    }

    /// <summary>
    /// Detaches both handler sets, sends the resolved selection to the view model, copies its
    /// values into the controls and rebuilds the toolbar. It then reattaches the handlers and only
    /// then picks an initial channel row, so setting that row can reach OnChannelSelection and the
    /// view model.
    /// </summary>
    private void RefreshUI()
    {
      UnHookViewModel();
      UnRegisterControls();
      // Serial numbers that no longer resolve are dropped here.
      var objects = SerialNumbersToObjectArray(m_sn_objects);
      ViewModel.SetSelection(objects);
      DisplayData();
      CreateToolbar();
      RegisterControls();
      HookViewModel();
      SetInitialChannelSelection();
    }

    /// <summary>
    /// Copies every view model value into the controls with the control handlers detached, so these
    /// assignments do not echo back as edits; the handlers are attached again at the end.
    /// </summary>
    private void DisplayData()
    {
      UnRegisterControls();

      m_use_multiple_channels.Checked = ViewModel.UseMultipleChannels;
      m_name_tb.Text = ViewModel.Name;
      // The OCS entry is added only while the current type is OCS. It goes at index m_usual_count,
      // which is 9, matching case 9 in GetTypeFromIndex, and it is removed again when another type
      // is shown.
      if (ViewModel.TextureMappingType == TextureMapping_Types.ocs)
      {
        if (m_type_dd.Items.Count() == m_usual_count)
        {
          m_type_dd.Items.Add(RhinoLocalization.LocalizeString("OCS frame", 1540), TextureMapping_Types.ocs.ToString());
        }
      }
      else
      {
        if (m_type_dd.Items.Count() > m_usual_count)
        {
          m_type_dd.Items.RemoveAt(m_usual_count);
        }
      }

      // Keys are enum names, matching the keys given when the entries were added, so selection
      // works by value and not by position.
      m_type_dd.SelectedKey = ViewModel.TextureMappingType.ToString();
      m_projection_dd.SelectedKey = ViewModel.TextureMappingProjection.ToString();
      m_texture_space_dd.SelectedKey = ViewModel.TextureMappingTextureSpace.ToString();
      // The data store is replaced on each display, which clears the grid selection;
      // GetChannelGridSelection then restores it from the view model.
      m_channel_grid.DataStore = ViewModel.ChannelList;
      GetChannelGridSelection();

      // Each group starts from a fresh zero point instead of reusing the previous group's values.
      var point = new Point3d();

      ViewModel.GetXyzPos(ref point);
      m_x_pos_updown.Value = point.X;
      m_y_pos_updown.Value = point.Y;
      m_z_pos_updown.Value = point.Z;

      point = new Point3d();
      ViewModel.GetXyzRot(ref point);
      m_x_rot_updown.Value = point.X;
      m_y_rot_updown.Value = point.Y;
      m_z_rot_updown.Value = point.Z;

      point = new Point3d();
      ViewModel.GetXyzSize(ref point);
      m_x_size_updown.Value = point.X;
      m_y_size_updown.Value = point.Y;
      m_z_size_updown.Value = point.Z;

      // The lock flag goes both to the checkbox and to each locked updown, since SetLockedValue
      // and the size handlers read IsLocked on the updowns.
      m_size_lock_cb.Checked = ViewModel.LockXyzSizeOn();
      m_x_size_updown.SetLock(ViewModel.LockXyzSizeOn());
      m_y_size_updown.SetLock(ViewModel.LockXyzSizeOn());
      m_z_size_updown.SetLock(ViewModel.LockXyzSizeOn());

      point = new Point3d();
      ViewModel.GetUvwOffset(ref point);
      m_u_offset_updown.Value = point.X;
      m_v_offset_updown.Value = point.Y;
      m_w_offset_updown.Value = point.Z;

      point = new Point3d();
      ViewModel.GetUvwRepeat(ref point);
      m_u_repeat_updown.Value = point.X;
      m_v_repeat_updown.Value = point.Y;
      m_w_repeat_updown.Value = point.Z;

      // Repeat lock is mirrored the same way as the size lock.
      m_uvw_repeat_lock_cb.Checked = ViewModel.LockUvwRepeatOn();
      m_u_repeat_updown.SetLock(ViewModel.LockUvwRepeatOn());
      m_v_repeat_updown.SetLock(ViewModel.LockUvwRepeatOn());
      m_w_repeat_updown.SetLock(ViewModel.LockUvwRepeatOn());

      point = new Point3d();
      ViewModel.GetUvwRotation(ref point);
      m_u_rot_updown.Value = point.X;
      m_v_rot_updown.Value = point.Y;
      m_w_rot_updown.Value = point.Z;

      // The custom text box is read-only and only filled from the view model.
      m_custom_tb.Text = ViewModel.CustomName();

      // Run while the handlers are still detached, so property changes made while enabling
      // controls cause no edits.
      EnableDisableControls();
      RegisterControls();
    }

    /// <summary>
    /// Enable/disable controls depending.
    /// </summary>
    private void EnableDisableControls()
    {
      // Bit flags describing the current object selection; the flags tested below decide widget,
      // object-only and warning states.
      var flags = ViewModel.ObjectSelectionContains();      
      var store = (TreeGridItemCollection)m_channel_grid.DataStore;
      var type = ViewModel.TextureMappingType;

      var enableOCS = type == TextureMapping_Types.ocs;

      // Advanced, the channel flags and the counts below are recomputed on every call from the
      // view model and the selection.
      Advanced = ViewModel.UseMultipleChannels;
      MappingWidget = flags.HasFlag(TextureMapping_OSCFlags.OSC_MappingWidget);
      // Channels are enabled only when at least one object is selected and the selection is not a
      // mapping widget.
      EnableChannels = !MappingWidget && m_sn_objects.Count > 0;
      MappingWidgetsInDocument = ViewModel.NumMappingWidgets() > 0;
      CanShowGrid = ViewModel.CountMappings() > 0;
      OnlyObjects = flags.HasFlag(TextureMapping_OSCFlags.OSC_OnlyObjects);
      HasOCS = enableOCS;
      SelectedObjectNum = m_sn_objects.Count;
      NumbOfChannels = store.Count();

      // Counts how many of the three special texture kinds occur. One kind gives its own message,
      // and two or three give the general message. For example, WCS plus Screen makes howmany 2,
      // which shows message 1040 and hides the hyperlink.
      var howmany = 0;
      if (flags.HasFlag(TextureMapping_OSCFlags.OSC_ObjectsWithWCSTextures)) { howmany++; }
      if (flags.HasFlag(TextureMapping_OSCFlags.OSC_ObjectsWithEmapTextures)) { howmany++; }
      if (flags.HasFlag(TextureMapping_OSCFlags.OSC_ObjectsWithScreenTextures)) { howmany++; }

      string warn = "";
      bool enablebutton = false;
      if (1 == howmany)
      {
        if (flags.HasFlag(TextureMapping_OSCFlags.OSC_ObjectsWithWCSTextures))
        {
          warn = RhinoLocalization.LocalizeString("Some of the assigned materials are using 'WCS/OCS' or 'WCS (box-style)' textures and may not be affected by the values in the dialog below.", 1037);
          // The "make editable" hyperlink is offered only when WCS textures are the single kind
          // found.
          enablebutton = true;
        }
        if (flags.HasFlag(TextureMapping_OSCFlags.OSC_ObjectsWithEmapTextures))
        {
          warn = RhinoLocalization.LocalizeString("Some of the assigned materials are using 'Environment map' textures and may not be affected by the values in the dialog below.", 1038);
        }
        if (flags.HasFlag(TextureMapping_OSCFlags.OSC_ObjectsWithScreenTextures))
        {
          warn = RhinoLocalization.LocalizeString("Some of the assigned materials are using 'Screen' textures and may not be affected by the values in the dialog below.", 1039);
        }
      }
      else if (howmany > 0)
      {
        warn = RhinoLocalization.LocalizeString("Some of the assigned materials are using 'WCS/OCS', 'Environment map' or 'Screen' textures and may not be affected by the values in the dialog below.", 1040);
      }
      m_warning_lb.Text = warn;
      m_warning_hyperlink.Visible = enablebutton;
      // With howmany 0 the whole warning panel is hidden, and so is its empty label.
      m_warning_layout.Visible = howmany > 0;
      
      bool enableSizeBtn = false;
      // Only box, box sides only and capped cylindrical types allow a texture-space choice.
      if (type == TextureMapping_Types.box || type == TextureMapping_Types.box_sides_only || type == TextureMapping_Types.capped_cylindrical)
      {
        enableSizeBtn = true;
      }

      // An OCS mapping locks the type and projection dropdowns and hides the size and UVW groups.
      m_type_dd.Enabled = !enableOCS;
      m_projection_dd.Enabled = !enableOCS;
      m_texture_space_dd.Enabled = !enableOCS && enableSizeBtn;
      m_xyz_size_group.Visible = !enableOCS;
      m_uvw_offset_group.Visible = !enableOCS;
      m_uvw_repeat_group.Visible = !enableOCS;
      m_uvw_rot_group.Visible = !enableOCS;
      // The grid follows the multiple-channels setting, not CanShowGrid.
      m_channel_grid.Visible = Advanced;
      m_use_multiple_channels.Enabled = ViewModel.EnableMultipleChannels;

      var enableCustom = type == TextureMapping_Types.custom;
      m_custom_lb.Visible = enableCustom;
      m_custom_tb.Visible = enableCustom;

      // Checking of size indicator
      var modifier = 0.0;
      // Only the true or false result is used here; the factor is discarded. The button is enabled
      // only when a size change toward the image aspect is possible.
      m_size_to_image_aspect_btn.Enabled = AspectModifier(ref modifier);
    }

    public void ViewModelActivated()
    {
    }

    /// <summary>
    /// The view model is hooked while the page is open and unhooked while it is closed, so hidden
    /// pages do not redisplay.
    /// </summary>
    public override void PageOpening(bool bOpening)
    {
      if(bOpening)
      {
        HookViewModel();
      }
      else
      {
        UnHookViewModel();
      }
    }

    /// <summary>
    /// Spacing style shared by every group box built in InitializeControls.
    /// </summary>
    private static SpacingType SpacingType
    {
      get
      {
        return SpacingType.Custom;
      }
    }

    /// <summary>
    /// sn_objects must not be null, because foreach over null throws. Serial numbers with no live
    /// object are skipped, so the result can be shorter than the input.
    /// </summary>
    private RhinoObject[] SerialNumbersToObjectArray(List<uint> sn_objects)
    {
      var list = new List<RhinoObject>();
      foreach (var item in sn_objects)
      {
        var robj = RhinoObject.FromRuntimeSerialNumber(item);
        if (robj != null) { list.Add(robj); }
      }
      var rh_objects = new RhinoObject[list.Count];
      for (var i = 0; i < list.Count; i++)
      {
        rh_objects[i] = list[i];
      }
      return rh_objects;
    }

    private void InitializeControls() 
    {
      // Toolbar grid of fixed 28x28 cells that CreateToolbar fills with command buttons.
      m_buttons_ctrl = new ControlGridLayout()
      {
        ItemPadding = new Padding(1),
        ItemSize = new Size(28, 28),
      };

      m_use_multiple_channels = new Eto.Forms.CheckBox { Text = RhinoLocalization.LocalizeString("Use multiple mapping channels", 644), ThreeState = false };

      m_name_lb = NewLabel(RhinoLocalization.LocalizeString("Name:", 652));
      m_name_tb = new Eto.Forms.TextBox();

      m_type_lb = NewLabel(RhinoLocalization.LocalizeString("Type:", 663));
      m_warning_hyperlink = new HyperLink()
      {
        TextColor = Eto.Drawing.Colors.Blue,
        BackgroundColor = Eto.Drawing.Colors.Beige,
        CenteredText = true,
        Text = Rhino.UI.Localization.LocalizeString("Click here to fix this automatically.", 1541),
      };
      // The hyperlink reacts on MouseUp, not on a click event.
      m_warning_hyperlink.MouseUp += new EventHandler<MouseEventArgs>(OnHyperlinkClick);
      m_warning_lb = new Label
      {
        TextAlignment = TextAlignment.Left,
        VerticalAlignment = VerticalAlignment.Top,
        BackgroundColor = Eto.Drawing.Colors.Beige,
        TextColor = Eto.Drawing.Colors.Black,
        Wrap = WrapMode.Word,
        Width = 20,
        Height = 70,
      };
      m_warning_layout = new TableLayout()
      {
        BackgroundColor = Eto.Drawing.Colors.Beige,
      };
      m_warning_layout.Rows.Add(new TableRow(m_warning_lb));
      m_warning_layout.Rows.Add(new TableRow(m_warning_hyperlink));
      // The null row takes up spare vertical space so the label and link stay at the top.
      m_warning_layout.Rows.Add(null);
      m_type_dd = new DropDown();
      m_type_dd.Items.Add(RhinoLocalization.LocalizeString("Surface", 676), TextureMapping_Types.surface.ToString());
      m_type_dd.Items.Add(RhinoLocalization.LocalizeString("Planar (UV)", 688), TextureMapping_Types.planar_uv.ToString());
      m_type_dd.Items.Add(RhinoLocalization.LocalizeString("Planar (UVW)", 814), TextureMapping_Types.planar_uvw.ToString());
      m_type_dd.Items.Add(RhinoLocalization.LocalizeString("Box", 819), TextureMapping_Types.box.ToString());
      m_type_dd.Items.Add(RhinoLocalization.LocalizeString("Box (sides only)", 826), TextureMapping_Types.box_sides_only.ToString());
      m_type_dd.Items.Add(RhinoLocalization.LocalizeString("Spherical", 884), TextureMapping_Types.spherical.ToString());
      m_type_dd.Items.Add(RhinoLocalization.LocalizeString("Cylindrical", 885), TextureMapping_Types.cylindrical.ToString());
      m_type_dd.Items.Add(RhinoLocalization.LocalizeString("Capped cylindrical", 886), TextureMapping_Types.capped_cylindrical.ToString());
      m_type_dd.Items.Add(RhinoLocalization.LocalizeString("Custom object", 887), TextureMapping_Types.custom.ToString());
      // Nine fixed entries: surface through custom object. The OCS entry added later by
      // DisplayData is not counted.
      m_usual_count = m_type_dd.Items.Count();

      m_projection_lb = NewLabel(RhinoLocalization.LocalizeString("Projection:", 888));
      m_projection_dd = new DropDown();
      // Items carry the enum name as key, which DisplayData matches through SelectedKey.
      m_projection_dd.Items.Add(RhinoLocalization.LocalizeString("Closest point", 889), TextureMapping_Projs.ClosestPoint.ToString());
      m_projection_dd.Items.Add(RhinoLocalization.LocalizeString("Ray", 890), TextureMapping_Projs.Ray.ToString());

      m_texture_space_lb = NewLabel(RhinoLocalization.LocalizeString("Texture space:", 891));
      m_texture_space_dd = new DropDown();
      m_texture_space_dd.Items.Add(RhinoLocalization.LocalizeString("Single", 892), TextureMapping_TexSpaces.Single.ToString());
      m_texture_space_dd.Items.Add(RhinoLocalization.LocalizeString("Divided", 893), TextureMapping_TexSpaces.Divided.ToString());

      // Single selection, so SetChannelGridSelection normally sends at most one channel.
      m_channel_grid = new TreeGridView { AllowMultipleSelection = false, Height = 90 };
      // Only this column is editable; its text binds to ChannelItem.Number and is parsed as an int
      // in the editing handlers.
      var numberColumn = new GridColumn
      {
        DataCell = new TextBoxCell { Binding = Binding.Property<ChannelItem, string>(r => r.Number) },
        HeaderText = "#",
        Editable = true,
        Sortable = false,
        AutoSize = true,
      };
      var typeColumn = new GridColumn
      {
        DataCell = new TextBoxCell { Binding = Binding.Property<ChannelItem, string>(r => r.Type) },
        HeaderText = RhinoLocalization.LocalizeString("Type", 895),
        Editable = false,
        Sortable = false,
        AutoSize = true,
      };
      var nameColumn = new GridColumn
      {
        DataCell = new TextBoxCell { Binding = Binding.Property<ChannelItem, string>(r => r.Name) },
        HeaderText = RhinoLocalization.LocalizeString("Name", 894),
        Editable = false,
        Sortable = false,
        AutoSize = true,
      };
      m_channel_grid.Columns.Add(numberColumn);
      m_channel_grid.Columns.Add(typeColumn);
      m_channel_grid.Columns.Add(nameColumn);

      m_xyz_pos_group = new RhinoGroupBox(SpacingType) { Text = RhinoLocalization.LocalizeString("XYZ position", 896) };
      m_pick_position_btn = new global::Eto.Forms.Button { Image = RDK_EtoUIPlugIn.IconToEtoBitmap("pick.ico", 25), Width = 26 };
      m_x_pos_updown = new NumericUpDownWithUnitParsing(true) { AlternateText = RhinoLocalization.LocalizeString("Varies", 354), HideAlternateTextWhenValueChanges = true, DecimalPlaces = 3, Increment = 0.1d, TextAlignment = TextAlignment.Left,};
      m_y_pos_updown = new NumericUpDownWithUnitParsing(true) { AlternateText = RhinoLocalization.LocalizeString("Varies", 354), HideAlternateTextWhenValueChanges = true, DecimalPlaces = 3, Increment = 0.1d, TextAlignment = TextAlignment.Left,};
      m_z_pos_updown = new NumericUpDownWithUnitParsing(true) { AlternateText = RhinoLocalization.LocalizeString("Varies", 354), HideAlternateTextWhenValueChanges = true, DecimalPlaces = 3, Increment = 0.1d, TextAlignment = TextAlignment.Left, };
      m_xyz_rot_group = new RhinoGroupBox(SpacingType) { Text = RhinoLocalization.LocalizeString("XYZ rotation", 897) };
      // Rotation updowns are limited to 0 through 360.
      m_x_rot_updown = new NumericUpDownWithUnitParsing(true) { AlternateText = RhinoLocalization.LocalizeString("Varies", 354), HideAlternateTextWhenValueChanges = true, MinValue = 0.0, MaxValue = 360.0, DecimalPlaces = 3, Increment = 0.1d, TextAlignment = TextAlignment.Left,};
      m_y_rot_updown = new NumericUpDownWithUnitParsing(true) { AlternateText = RhinoLocalization.LocalizeString("Varies", 354), HideAlternateTextWhenValueChanges = true, MinValue = 0.0, MaxValue = 360.0, DecimalPlaces = 3, Increment = 0.1d, TextAlignment = TextAlignment.Left,};
      m_z_rot_updown = new NumericUpDownWithUnitParsing(true) { AlternateText = RhinoLocalization.LocalizeString("Varies", 354), HideAlternateTextWhenValueChanges = true, MinValue = 0.0, MaxValue = 360.0, DecimalPlaces = 3, Increment = 0.1d, TextAlignment = TextAlignment.Left, };
      m_size_lock_cb = new CheckBox { ThreeState = false, Text = RhinoLocalization.LocalizeString("Lock", 898), };

      m_xyz_size_group = new RhinoGroupBox(SpacingType) { Text = RhinoLocalization.LocalizeString("XYZ size", 899) };

      // Size and repeat updowns use the locked variant, which carries IsLocked, LockedValue and
      // SetLock for proportional edits.
      m_x_size_updown = new NumericUpDownWithUnitParsingLocked { AlternateText = RhinoLocalization.LocalizeString("Varies", 354), HideAlternateTextWhenValueChanges = true, DecimalPlaces = 3, Increment = 0.1d, TextAlignment = TextAlignment.Left,};
      m_y_size_updown = new NumericUpDownWithUnitParsingLocked { AlternateText = RhinoLocalization.LocalizeString("Varies", 354), HideAlternateTextWhenValueChanges = true, DecimalPlaces = 3, Increment = 0.1d, TextAlignment = TextAlignment.Left,};
      m_z_size_updown = new NumericUpDownWithUnitParsingLocked { AlternateText = RhinoLocalization.LocalizeString("Varies", 354), HideAlternateTextWhenValueChanges = true, DecimalPlaces = 3, Increment = 0.1d, TextAlignment = TextAlignment.Left,};

      // The button texts are literal and not localized.
      m_one_to_one_btn = new Button { Text = "1,1,1" };
      m_equals_btn = new Button { Text = "x=y=z" };
      m_strange_btn = new Button { Text = ">[]<" };
      m_size_to_image_aspect_btn = new Button { Text = RhinoLocalization.LocalizeString("Size to image aspect", 900) };
      
      m_uvw_offset_group = new RhinoGroupBox(SpacingType) { Text = RhinoLocalization.LocalizeString("UVW offset", 901) };
      m_u_offset_updown = new NumericUpDownWithUnitParsing(true) { AlternateText = RhinoLocalization.LocalizeString("Varies", 354), HideAlternateTextWhenValueChanges = true, DecimalPlaces = 3, Increment = 0.1d, TextAlignment = TextAlignment.Left,};
      m_v_offset_updown = new NumericUpDownWithUnitParsing(true) { AlternateText = RhinoLocalization.LocalizeString("Varies", 354), HideAlternateTextWhenValueChanges = true, DecimalPlaces = 3, Increment = 0.1d, TextAlignment = TextAlignment.Left,};
      m_w_offset_updown = new NumericUpDownWithUnitParsing(true) { AlternateText = RhinoLocalization.LocalizeString("Varies", 354), HideAlternateTextWhenValueChanges = true, DecimalPlaces = 3, Increment = 0.1d, TextAlignment = TextAlignment.Left, };

      m_uvw_repeat_group = new RhinoGroupBox(SpacingType) { Text = RhinoLocalization.LocalizeString("UVW repeat", 902) };
      m_uvw_repeat_lock_cb = new CheckBox { ThreeState = false, Text = RhinoLocalization.LocalizeString("Lock", 903) };
      m_u_repeat_updown = new NumericUpDownWithUnitParsingLocked { AlternateText = RhinoLocalization.LocalizeString("Varies", 354), HideAlternateTextWhenValueChanges = true, DecimalPlaces = 3, Increment = 0.1d, TextAlignment = TextAlignment.Left,};
      m_v_repeat_updown = new NumericUpDownWithUnitParsingLocked { AlternateText = RhinoLocalization.LocalizeString("Varies", 354), HideAlternateTextWhenValueChanges = true, DecimalPlaces = 3, Increment = 0.1d, TextAlignment = TextAlignment.Left,};
      m_w_repeat_updown = new NumericUpDownWithUnitParsingLocked { AlternateText = RhinoLocalization.LocalizeString("Varies", 354), HideAlternateTextWhenValueChanges = true, DecimalPlaces = 3, Increment = 0.1d, TextAlignment = TextAlignment.Left,};

      m_uvw_rot_group = new RhinoGroupBox(SpacingType) { Text = RhinoLocalization.LocalizeString("UVW rotation", 904) };
      m_u_rot_updown = new NumericUpDownWithUnitParsing(true) { AlternateText = RhinoLocalization.LocalizeString("Varies", 354), HideAlternateTextWhenValueChanges = true, DecimalPlaces = 3, Increment = 0.1d, TextAlignment = TextAlignment.Left,};
      m_v_rot_updown = new NumericUpDownWithUnitParsing(true) { AlternateText = RhinoLocalization.LocalizeString("Varies", 354), HideAlternateTextWhenValueChanges = true, DecimalPlaces = 3, Increment = 0.1d, TextAlignment = TextAlignment.Left,};
      m_w_rot_updown = new NumericUpDownWithUnitParsing(true) { AlternateText = RhinoLocalization.LocalizeString("Varies", 354), HideAlternateTextWhenValueChanges = true, DecimalPlaces = 3, Increment = 0.1d, TextAlignment = TextAlignment.Left,};
      m_custom_lb = NewLabel(RhinoLocalization.LocalizeString("Custom:", 905));

      m_custom_tb = new Eto.Forms.TextBox { ReadOnly = true };

      // Each numeric box gets a fixed width of 60.
      m_x_pos_updown.Width = 60;
      m_y_pos_updown.Width = 60;
      m_z_pos_updown.Width = 60;
      m_x_rot_updown.Width = 60;
      m_y_rot_updown.Width = 60;
      m_z_rot_updown.Width = 60;
      m_x_size_updown.Width = 60;
      m_y_size_updown.Width = 60;
      m_z_size_updown.Width = 60;
      m_u_offset_updown.Width = 60;
      m_v_offset_updown.Width = 60;
      m_w_offset_updown.Width = 60;
      m_u_repeat_updown.Width = 60;
      m_v_repeat_updown.Width = 60;
      m_w_repeat_updown.Width = 60;
      m_u_rot_updown.Width = 60;
      m_v_rot_updown.Width = 60;
      m_w_rot_updown.Width = 60;

      // CreateBackEnd has already assigned m_back_end at this point, so CreateToolbar fills the
      // buttons instead of returning early.
      CreateToolbar();
    }

    private void InitializeLayout() 
    {
      // Name, type, custom, projection and texture-space rows, each a label and its field.
      var layout = new Eto.Forms.TableLayout// Name and type
      {
        Padding = 2,
        Spacing = new Size(2, 2),
        Rows = 
        {
          new TableRow(m_name_lb, m_name_tb),
          new TableRow(m_type_lb, m_type_dd),
          new TableRow(m_custom_lb, m_custom_tb),
          new TableRow(m_projection_lb, m_projection_dd),
          new TableRow(m_texture_space_lb, m_texture_space_dd),
          null,
        },
      };

      var xyz_pos = new Eto.Forms.TableLayout // XYZ position
      {
        Spacing = new Size(5, 5),
        Rows =
        {
          new TableRow(m_x_pos_updown),
          new TableRow(m_y_pos_updown),
          new TableRow(m_z_pos_updown),
          null,
        },
      };

      // Places the pick button to the right of the three position boxes.
      var xyz_pos2 = new TableLayout
      {
        Spacing = new Size(5, 5),
        Rows =
        {
          new TableRow(new TableCell(xyz_pos), new TableCell(m_pick_position_btn)),
          null,
        },
      };
      m_xyz_pos_group.Content = xyz_pos2;

      var xyz_rot = new Eto.Forms.TableLayout // XYZ rotation
      {
        Spacing = new Size(5, 5),
        Rows =
        {
          new TableRow(m_x_rot_updown),
          new TableRow(m_y_rot_updown),
          new TableRow(m_z_rot_updown),
          null,
        },
      };
      m_xyz_rot_group.Content = xyz_rot;

      // Position and rotation groups side by side, both scaling horizontally.
      var xyz0 = new TableLayout
      {
        Spacing = new Size(5, 5),
        Rows =
        {
          new TableRow(new TableCell(m_xyz_pos_group, true), new TableCell(m_xyz_rot_group, true)),
          null,
        },
      };

      var sizeButtons0 = new TableLayout
      {
        Rows =
        {
          new TableRow(m_size_lock_cb, null),
        },
      };
      var sizeButtons1 = new TableLayout
      {
        Spacing = new Size(2, 2),
        Rows =
        {
          new TableRow(m_one_to_one_btn, m_x_size_updown),
          new TableRow(m_equals_btn,     m_y_size_updown),
          new TableRow(m_strange_btn,    m_z_size_updown),
        },
      };
      // Lock checkbox on top, then the three sizes each with a preset button, then the aspect
      // button.
      var xyz_size = new Eto.Forms.TableLayout // XYZ size
      {
        Spacing = new Size(2, 2),
        Rows =
        {
          new TableRow(sizeButtons0),
          new TableRow(sizeButtons1),
          new TableRow(m_size_to_image_aspect_btn, null),
        },
      };
      m_xyz_size_group.Content = xyz_size;

      var uvw_offset = new TableLayout// UVW Offset
      {
        Spacing = new Size(2, 2),
        Rows =
        {
          new TableRow(m_u_offset_updown),
          new TableRow(m_v_offset_updown),
          new TableRow(m_w_offset_updown),
          null,
        },
      };
      m_uvw_offset_group.Content = uvw_offset;

      var uvw_repeat = new TableLayout// UVW repeat
      {
        Spacing = new Size(2, 2),
        Rows = 
        {
          new TableRow(m_u_repeat_updown),
          new TableRow(m_v_repeat_updown),
          new TableRow(m_w_repeat_updown),
          new TableRow(m_uvw_repeat_lock_cb),
          null,
        },
      };
      m_uvw_repeat_group.Content = uvw_repeat;

      var uvw_rot = new TableLayout// UVW rotation
      {
        Spacing = new Size(2, 2),
        Rows = 
        {
          new TableRow(m_u_rot_updown),
          new TableRow(m_v_rot_updown),
          new TableRow(m_w_rot_updown),
          null,
        },
      };
      m_uvw_rot_group.Content = uvw_rot;

      // The three UVW groups sit side by side, each scaling horizontally.
      var uvw1 = new TableLayout// UVW groups
      {
        Rows = 
        {
          new TableRow(new TableCell(m_uvw_offset_group, true), new TableCell(m_uvw_repeat_group, true), new TableCell(m_uvw_rot_group, true)),
        },
      };

      // Order on the page from top to bottom: warning, toolbar, multiple-channels checkbox,
      // channel grid, name and type fields, position and rotation, size, then the UVW groups.
      Content = new RhinoPropertiesPageTableLayout
      {
        Rows =
        {
          m_warning_layout,
          m_buttons_ctrl,
          m_use_multiple_channels,
          m_channel_grid,
          layout,
          xyz0,
          m_xyz_size_group,
          uvw1,
          null,
        },
      };
    }

    /// <summary>
    /// Create the toolbar.
    /// </summary>
    private void CreateToolbar()
    {
      // Returns before the back end exists, because the view model's commands need it.
      if (null == m_back_end) { return; }
      // Existing buttons are dropped so repeated calls do not stack duplicates.
      m_buttons_ctrl.Items.Clear();
      var cmds = ViewModel.GetCommands();
      var n_cmds = cmds.Count();
      if (n_cmds > 0)
      {
        for (var i = 0; i < n_cmds; ++i)
        {
          var cmd = cmds.At(i);
          // Each button gets this section and one command from the list.
          var btn = new CommandButton(this, cmd);
          m_buttons_ctrl.Items.Add(btn);
        }
      }
      // The command list is disposed once every button has been built.
      cmds.Dispose();
    }

    /// <summary>
    /// Wraps the live selected objects in a native object array, asks the native side to make their
    /// mapping textures editable, and redisplays. The wrapper is disposed only after DisplayData.
    /// </summary>
    private void OnHyperlinkClick(object sender, EventArgs e)
    {
      var rh_objects = SerialNumbersToObjectArray(m_sn_objects);
      var rha = new Rhino.Runtime.InternalRhinoObjectArray(rh_objects);
      var po = rha.NonConstPointer();
      UnsafeNativeMethods.RdkMakeMappingTexturesEditable(po);
      DisplayData();
      rha.Dispose();
    }

    /// <summary>
    /// When the view model has no selected channel and the grid has rows, the first row is
    /// selected. Since the handlers are attached by then, that selection is passed to the view
    /// model.
    /// </summary>
    private void SetInitialChannelSelection()
    {
      var selCArry = new SimpleArrayInt();
      ViewModel.GetSelectedChannel(selCArry);
      var list = selCArry.ToArray();
      if (list.Length == 0)
      {
        var store = (TreeGridItemCollection)m_channel_grid.DataStore;
        if (store.Count > 0)
        {
          m_channel_grid.SelectedRow = 0;
        }
      }
      // The native int array is disposed in every path.
      selCArry.Dispose();
    }

    /// <summary>
    /// Converts the selected grid rows to channel numbers for the view model. A row whose Number is
    /// null becomes 100000, and a number that does not parse returns early without updating the
    /// view model.
    /// </summary>
    private void SetChannelGridSelection()
    {
      var list = new List<int>();
      foreach (var item in m_channel_grid.SelectedItems)
      {
        var item_i = item as ChannelItem;
        // Value sent for the row whose Number is null.
        var numval = 100000;
        if (item_i.Number != null) // An <empty> item.
        {
          try
          {
            numval = Convert.ToInt32(item_i.Number);
          }
          catch (Exception ex)
          {
            ex.GetType();
            return;
          }
        }
        list.Add(numval);
      }
      var items_a = list.ToArray();
      var selCArry = new SimpleArrayInt(items_a);
      ViewModel.SetSelectedChannel(selCArry);
      selCArry.Dispose();
    }

    /// <summary>
    /// If the selected channel is "Use multiple channels", set the selected items in the grid to that.
    /// </summary>
    private void GetChannelGridSelection()
    {
      // Reverse of SetChannelGridSelection: finds the grid row index for each channel number the
      // view model reports. A row whose Number is null matches every number, so for channel 2 and
      // rows "1", "2", null the result is rows 1 and 2.
      var selCArry = new SimpleArrayInt();
      ViewModel.GetSelectedChannel(selCArry);
      var items = selCArry.ToArray();
      var list = new List<int>();
      var treeGrid = (TreeGridItemCollection)m_channel_grid.DataStore;
      for (var j = 0; j < items.Length; j++)
      {
        var i = 0;
        foreach (var item in treeGrid)
        {
          var item_i = item as ChannelItem;
          if (item_i.Number == null ||  item_i.Number.Equals(items[j].ToString()))
          {
            list.Add(i);
          }
          i++;
        }
      }
      selCArry.Dispose();
      var count = list.Count();
      // When nothing matches, the grid keeps whatever selection it has.
      if (count > 0)
      {
        m_channel_grid.SelectedRows = list.ToArray();
      }
    }

    /// <summary>
    /// Indices 0 and 1 follow the two entries added in InitializeControls; 3 gives Varies and any
    /// other index gives Unknown.
    /// </summary>
    private TextureMapping_TexSpaces GetTextureSpaceFromIndex(int index)
    {
      switch (index)
      {
        case 0: return TextureMapping_TexSpaces.Single;
        case 1: return TextureMapping_TexSpaces.Divided;
        case 3: return TextureMapping_TexSpaces.Varies;
        default: return TextureMapping_TexSpaces.Unknown;
      }
    }

    /// <summary>
    /// Indices 0 and 1 follow the two projection entries; 3 gives Varies and any other index gives
    /// Unknown.
    /// </summary>
    private TextureMapping_Projs GetProjectionFromIndex(int index)
    {
      switch (index)
      {
        case 0: return TextureMapping_Projs.ClosestPoint;
        case 1: return TextureMapping_Projs.Ray;
        case 3: return TextureMapping_Projs.Varies;
        default: return TextureMapping_Projs.Unknown;
      }
    }

    /// <summary>
    /// Indices 0 to 8 follow the nine fixed entries in order; 9 is the OCS entry that DisplayData
    /// appends; anything else gives Unknown.
    /// </summary>
    private TextureMapping_Types GetTypeFromIndex(int index)
    {
      switch (index)
      {
        case 0: return TextureMapping_Types.surface;
        case 1: return TextureMapping_Types.planar_uv;
        case 2: return TextureMapping_Types.planar_uvw;
        case 3: return TextureMapping_Types.box;
        case 4: return TextureMapping_Types.box_sides_only;
        case 5: return TextureMapping_Types.spherical;
        case 6: return TextureMapping_Types.cylindrical;
        case 7: return TextureMapping_Types.capped_cylindrical;
        case 8: return TextureMapping_Types.custom;
        case 9: return TextureMapping_Types.ocs;
        default: return TextureMapping_Types.Unknown;
      }
    }

    /// <summary>
    /// The getters below read three updowns into a Point3d; the UVW versions carry U, V and W in X,
    /// Y and Z.
    /// </summary>
    private Point3d GetXYZPos()
    {
      var point = new Point3d();
      point.X = m_x_pos_updown.Value;
      point.Y = m_y_pos_updown.Value;
      point.Z = m_z_pos_updown.Value;
      return point;
    }

    private Point3d GetXYZRot()
    {
      var point = new Point3d();
      point.X = m_x_rot_updown.Value;
      point.Y = m_y_rot_updown.Value;
      point.Z = m_z_rot_updown.Value;
      return point;
    }

    private Point3d GetXYZSize()
    {
      var point = new Point3d();
      point.X = m_x_size_updown.Value;
      point.Y = m_y_size_updown.Value;
      point.Z = m_z_size_updown.Value;
      return point;
    }

    private Point3d GetUVWOffset()
    {
      var point = new Point3d();
      point.X = m_u_offset_updown.Value;
      point.Y = m_v_offset_updown.Value;
      point.Z = m_w_offset_updown.Value;
      return point;
    }

    private Point3d GetUVWRepeat()
    {
      var point = new Point3d();
      point.X = m_u_repeat_updown.Value;
      point.Y = m_v_repeat_updown.Value;
      point.Z = m_w_repeat_updown.Value;
      return point;
    }

    private Point3d GetUVWRotation()
    {
      var point = new Point3d();
      point.X = m_u_rot_updown.Value;
      point.Y = m_v_rot_updown.Value;
      point.Z = m_w_rot_updown.Value;
      return point;
    }

    /// <summary>
    /// Sets 'to' so it keeps its proportion to 'from' using both controls' LockedValue. For
    /// example, with from.LockedValue 2, to.LockedValue 1 and from now at 6, 'to' becomes 6 / 2 * 1
    /// = 3. When to.LockedValue is 0, 'to' simply copies the new value.
    /// </summary>
    private void SetLockedValue(NumericUpDownWithUnitParsingLocked from, NumericUpDownWithUnitParsingLocked to)
    {
      // Handlers are detached so writing to.Value does not start another ValueChanged round that
      // would propagate again.
      UnRegisterControls();

      var ratio = to.LockedValue;
      var newvalue = from.Value;

      if (0.0 != ratio) // In case the 'to' starts as 0. It'll remain this way once operations here.
      {
        var lratio = from.LockedValue;
        // A near-zero source LockedValue is raised to ZeroTolerance so the division stays finite.
        if (Math.Abs(lratio) < Rhino.RhinoMath.ZeroTolerance)
        {
          lratio = Rhino.RhinoMath.ZeroTolerance;
        }
        newvalue = (from.Value / lratio) * ratio;
      }
      to.Value = newvalue;

      RegisterControls();
    }

    /// <summary>
    /// Writes all three sizes without any proportional coupling. It lifts the lock on the updowns
    /// and in the view model, writes the sizes, restores both lock states, and redisplays once.
    /// </summary>
    private void SetSizeEditsWithNoLocking(Point3d point)
    {
      // The values SetLock returns are kept and passed back to SetLock below to restore each
      // control's lock.
      var xyz_lock_state = m_x_size_updown.SetLock(false);
      var y_lock_state = m_y_size_updown.SetLock(false);
      var z_lock_state = m_z_size_updown.SetLock(false);
      // With the view model unhooked, the lock and size changes below are not redisplayed one by
      // one; the final DisplayData refreshes once.
      UnHookViewModel();
      var xyzsize_lock_state = ViewModel.LockXyzSizeOn();
      ViewModel.SetLockXyzSizeOn(false);
      ViewModel.SetXyzSize(point);
      ViewModel.SetLockXyzSizeOn(xyzsize_lock_state);
      HookViewModel();
      m_x_size_updown.SetLock(xyz_lock_state);
      m_y_size_updown.SetLock(y_lock_state);
      m_z_size_updown.SetLock(z_lock_state);
      // Copies the new sizes and the restored locks back into the controls.
      DisplayData();
    }

    /// <summary>
    /// Finds a factor for the Y size that makes X:Y match the image's width:height. For each
    /// object, texture slots are tried in order: diffuse, transparency, bump, environment. Only
    /// textures with a positive pixel size count. The method returns false when no texture
    /// qualifies, or when the sizes already match to 4 digits. EnableDisableControls uses that
    /// false to disable the button.
    /// </summary>
    private bool AspectModifier(ref double dModifier)
    {
      dModifier = 0.0;
      var objects = SerialNumbersToObjectArray(m_sn_objects);
      var howmany = objects.Length;

      var calculated = false;
      var image_aspect = 0.0;
      var success = false;
      // Objects are checked in order. The first qualifying texture sets the reference aspect, and
      // any later texture that differs in 4-digit precision sets success to false for the rest of
      // the loop.
      for (var z = 0; z < howmany; z++)
      {
        var obj = (objects[z] as RhinoObject);
        if (obj != null)
        {
          // Takes the object's render material; objects without one are skipped.
          var material = obj.GetRenderMaterial(true);
          if (material != null)
          {
            var texture = material.GetTextureFromUsage(RenderMaterial.StandardChildSlots.Diffuse);
            if (null == texture)
            {
              texture = material.GetTextureFromUsage(RenderMaterial.StandardChildSlots.Transparency);
              if (null == texture)
              {
                texture = material.GetTextureFromUsage(RenderMaterial.StandardChildSlots.Bump);
                if (null == texture)
                {
                  texture = material.GetTextureFromUsage(RenderMaterial.StandardChildSlots.Environment);
                }
              }
            }

            if (null != texture)
            {
              // Depth is not used; only the width and height give the aspect.
              texture.PixelSize(out int width, out int height, out int depth);
              if(width > 0 && height > 0)
              {
                // The aspect is width over height. For example, a 512 x 256 image gives 2.
                var thisratio = (double)width / (double)height;
                if (calculated)
                {
                  if (!RDK.Utilities.RdkUtilities.Equals4DigitPrecision(thisratio, image_aspect)) { success = false; }
                }
                else
                {
                  image_aspect = thisratio;
                  success = true;
                  calculated = true;
                }
              }
            }
          }
        }
      }
      // Both flags must hold: at least one texture qualified and all of them agreed.
      if (!success || !calculated) { return false; }

      var size_x = m_x_size_updown.Value;
      var size_y = m_y_size_updown.Value;
      // The current X:Y size ratio is compared with the image aspect. The result is the factor
      // that OnsizeToImageAspectClick applies to Y.
      var size_ratio = size_x / size_y;
      var ratio = (size_ratio / image_aspect);
      // For example, sizes X=2, Y=1 with a 512 x 256 image give 2 / 2 = 1, so the method returns
      // false and the button is disabled.
      if (RDK.Utilities.RdkUtilities.Equals4DigitPrecision(ratio, 1.0)) { return false; }

      dModifier = ratio;
      return true;
    }

    /// <summary>
    /// Builds one box in mapping space around all selected objects, using the mapping on the
    /// channel of the selected grid row. It returns false with no selected row or as soon as an
    /// object lacks a mapping on that channel.
    /// </summary>
    private bool GetSizeToObjectBox(ref BoundingBox boxOut)
    {
      var chosen = (ChannelItem)m_channel_grid.SelectedItem;
      if (null == chosen) { return false; }
      var channel = Convert.ToInt32(chosen.Number);
      // True until the first box is stored: the first box is copied into boxOut and later ones are
      // unioned into it. With no live objects boxOut keeps the caller's value and the method still
      // returns true.
      var gotABox = true;
      foreach (var rho in SerialNumbersToObjectArray(m_sn_objects))
      {
        if (null != rho)
        {
          var map = rho.GetTextureMapping(channel, out Transform loc);
          if (null == map) { return false; }
          var box = rho.Geometry.GetBoundingBox(true);
          // A mapping transform that cannot be inverted leaves that object's box in world
          // coordinates.
          var invertible = loc.TryGetInverse(out Transform inverse);
          if (invertible)
          {
            box.Transform(inverse);
          }
          if (gotABox)
          {
            boxOut = box;
            gotABox = false;
          }
          else
          {
            boxOut.Union(box);
          }
        }
      }
      return true;
    }
    
    /// <summary>
    /// Unhooks the view model and releases the native back end. m_back_end still holds the disposed
    /// wrapper afterwards; the next DisplayData replaces it.
    /// </summary>
    public override void CleanUp()
    {
      UnHookViewModel();
      base.CleanUp();
      if (null != m_back_end) { m_back_end.Dispose(); }
      // Clearing the document makes the next DisplayData take the first-time path, which creates a
      // new back end and rebuilds the controls.
      m_doc = null;
    }
  }
}
