/*
 * Builds the editor panel for a tile texture, with a drop-down for the tile geometry and six
 * sliders for joint width and phase shift along U, V and W, and keeps it in sync with the tile
 * texture view model in both directions. Edits made by the user reach the view model through the
 * slider and drop-down handlers, which are hooked and unhooked as a group by RegisterControlEvents
 * and UnRegisterControlEvents. Changes coming from the view model arrive through ViewModelChanged
 * or DisplayData. The Set methods then write them into the controls with the handlers unhooked, so
 * the programmatic writes are not sent back as new edits. A slider drag is wrapped in a single
 * undo record, which is shared through m_tile_undo.
 */
using System;
using Eto.Drawing;
using Eto.Forms;
using Rhino.Render;
using System.Runtime.InteropServices;
using Rhino.UI.Controls;
using RDK.Controls;
using System.ComponentModel;
using Rhino.UI;
using Slider = RDK.Controls.Slider;

namespace RDK.RenderContent
{
  /// <summary>
  /// The fixed Guid gives this section a stable identity, independent of the class name.
  /// </summary>
  [Guid("49FF0623-6B51-4EAB-AD28-6D98072A0A09")]
  class RdkTileTextureSection : TileTextureSection
  {
    private Slider m_width_x_ud;
    private Slider m_width_y_ud;
    private Slider m_width_z_ud;
    private Slider m_phase_x_ud;
    private Slider m_phase_y_ud;
    private Slider m_phase_z_ud;
    private Label m_x_text;
    private Label m_y_text;
    private Label m_z_text;
    private Label m_width_text;
    private Label m_phase_text;
    private Label m_tile_geometry_text;
    private DropDown m_tile_geometry_dd;
    /// <summary>
    /// Undo record for the slider drag in progress. It is opened on OnBeginChange and disposed on
    /// OnEndChanged, and all six sliders share it, so it can only cover one drag at a time.
    /// </summary>
    private Rhino.UI.Controls.InternalRdkViewModel.NewUndoRecord m_tile_undo;

    /// <summary>
    /// Tile geometry strings as they are stored in the view model. They are compared with == in
    /// SelectType, so a stored value must match one of these exactly, character for character, or
    /// no drop-down item is selected.
    /// </summary>
    internal static String FS_TEX_TILE_TYPE_3D_RECTANGULAR = "3d-rectangular";
    internal static String FS_TEX_TILE_TYPE_2D_RECTANGULAR = "2d-rectangular";
    internal static String FS_TEX_TILE_TYPE_2D_TRIANGULAR = "2d-triangular";
    internal static String FS_TEX_TILE_TYPE_2D_HEXAGONAL = "2d_hexagonal";
    internal static String FS_TEX_TILE_TYPE_2D_OCTAGONAL = "2d_octagonal";

    /// <summary>
    /// The English text is the fallback, and 189 is the id used to look up its localized form.
    /// </summary>
    public override LocalizeStringPair Caption { get { return new LocalizeStringPair("Tile Texture Settings", Rhino.UI.Localization.LocalizeString("Tile Texture Settings", 189)); } }
    /// <summary>
    /// Pairs this section with the view model type whose GUID it returns, so the host supplies a
    /// view model of that type.
    /// </summary>
    public override Guid ViewModelId { get { return typeof(RdkTileTextureViewModel).GUID;} }
    /// <summary>
    /// Fixed height of the section in the editor, independent of the layout's content.
    /// </summary>
    public override  int SectionHeight { get { return 150; } }


    /// <summary>
    /// Controls must exist before InitializeLayout places them in tables, so the two calls run in
    /// this order. Control events are not hooked here; that is left to RegisterControlEvents.
    /// </summary>
    public RdkTileTextureSection()
    {
      InitializeComponents();
      InitializeLayout();

      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;
    }

    private void InitializeComponents()
    {
      m_x_text = new Label()
      {
        Text = Rhino.UI.Localization.LocalizeString("U", 190) + ":",
        TextAlignment = TextAlignment.Left,
        VerticalAlignment = VerticalAlignment.Center,
      };

      m_y_text = new Label()
      {
        Text = Rhino.UI.Localization.LocalizeString("V", 191) + ":",
        TextAlignment = TextAlignment.Left,
        VerticalAlignment = VerticalAlignment.Center,
      };

      m_z_text = new Label()
      {
        Text = Rhino.UI.Localization.LocalizeString("W", 192) + ":",
        TextAlignment = TextAlignment.Left,
        VerticalAlignment = VerticalAlignment.Center,
      };

      m_width_text = new Label()
      {
        Text = Rhino.UI.Localization.LocalizeString("Joint width", 193),
        TextAlignment = TextAlignment.Left,
        VerticalAlignment = VerticalAlignment.Center,
      };

      m_phase_text = new Label()
      {
        Text = Rhino.UI.Localization.LocalizeString("Phase shift", 194),
        TextAlignment = TextAlignment.Left,
        VerticalAlignment = VerticalAlignment.Center,
      };
      m_tile_geometry_text = new Label()
      {
        Text = Rhino.UI.Localization.LocalizeString("Tile geometry", 195) + ":",
        TextAlignment = TextAlignment.Left,
        VerticalAlignment = VerticalAlignment.Center,
      };
      // All six sliders get identical settings: 0 to 1 as the main range, 1000000 as the second
      // maximum, values allowed outside the main range, no percent sign, and two decimals.
      m_width_x_ud = new Slider("TileTextureWidthXSlider");
      m_width_x_ud.UsePercentageSign = false;
      m_width_x_ud.MinValue = 0.0;
      m_width_x_ud.MaxValue = 1.0;
      m_width_x_ud.MaxValue2 = 1000000.0;
      m_width_x_ud.AllowValuesToCrossRange = true;
      m_width_x_ud.Decimals = 2;

      m_width_y_ud = new Slider("TileTextureWidthYSlider");
      m_width_y_ud.UsePercentageSign = false;
      m_width_y_ud.MinValue = 0.0;
      m_width_y_ud.MaxValue = 1.0;
      m_width_y_ud.MaxValue2 = 1000000.0;
      m_width_y_ud.AllowValuesToCrossRange = true;
      m_width_y_ud.Decimals = 2;

      m_width_z_ud = new Slider("TileTextureWidthZSlider");
      m_width_z_ud.UsePercentageSign = false;
      m_width_z_ud.MinValue = 0.0;
      m_width_z_ud.MaxValue = 1.0;
      m_width_z_ud.MaxValue2 = 1000000.0;
      m_width_z_ud.AllowValuesToCrossRange = true;
      m_width_z_ud.Decimals = 2;

      m_phase_x_ud = new Slider("TileTexturePhaseXSlider");
      m_phase_x_ud.UsePercentageSign = false;
      m_phase_x_ud.MinValue = 0.0;
      m_phase_x_ud.MaxValue = 1.0;
      m_phase_x_ud.MaxValue2 = 1000000.0;
      m_phase_x_ud.AllowValuesToCrossRange = true;
      m_phase_x_ud.Decimals = 2;

      m_phase_y_ud = new Slider("TileTexturePhaseYSlider");
      m_phase_y_ud.UsePercentageSign = false;
      m_phase_y_ud.MinValue = 0.0;
      m_phase_y_ud.MaxValue = 1.0;
      m_phase_y_ud.MaxValue2 = 1000000.0;
      m_phase_y_ud.AllowValuesToCrossRange = true;
      m_phase_y_ud.Decimals = 2;

      m_phase_z_ud = new Slider("TileTexturePhaseZSlider");
      m_phase_z_ud.UsePercentageSign = false;
      m_phase_z_ud.MinValue = 0.0;
      m_phase_z_ud.MaxValue = 1.0;
      m_phase_z_ud.MaxValue2 = 1000000.0;
      m_phase_z_ud.AllowValuesToCrossRange = true;
      m_phase_z_ud.Decimals = 2;

      // The order of these items is a contract. Index 0 to 4 must match the switch in
      // OnTypeSelectedIndexChanged and the index chain in SelectType, so adding or reordering an
      // item means updating both.
      m_tile_geometry_dd = new DropDown();
      m_tile_geometry_dd.Items.Add(Rhino.UI.Localization.LocalizeString("3D-rectangular", 196));
      m_tile_geometry_dd.Items.Add(Rhino.UI.Localization.LocalizeString("2D-rectangular", 197));
      m_tile_geometry_dd.Items.Add(Rhino.UI.Localization.LocalizeString("2D-triangular", 198));
      m_tile_geometry_dd.Items.Add(Rhino.UI.Localization.LocalizeString("2D-hexagonal", 199));
      m_tile_geometry_dd.Items.Add(Rhino.UI.Localization.LocalizeString("2D-octagonal", 200));
    }


    private void InitializeLayout()
    {
      // Three nested tables, stacked in contentLayout: geometry picker, column headings, and a
      // U/V/W grid. A null row added to a table absorbs its spare vertical space.
      TableLayout tile_type_layout = new TableLayout
      {
        Spacing = new Size(5, 5),
      };

      tile_type_layout.Rows.Add(new TableRow(m_tile_geometry_text, m_tile_geometry_dd));
      tile_type_layout.Rows.Add(null);

      TableLayout width_layout = new TableLayout
      {
        Spacing = new Size(5, 5),
      };
      // The null cells pad the heading row so the two headings are offset across the row rather
      // than packed together.
      width_layout.Rows.Add(new TableRow(null, m_width_text, null, m_phase_text));
      width_layout.Rows.Add(null);

      TableLayout tile_layout = new TableLayout
      {
        Spacing = new Size(5,5),
      };
      // Scaled cells let the width and phase sliders share the extra horizontal space, while the
      // axis label keeps its natural width.
      tile_layout.Rows.Add(new TableRow(m_x_text, new TableCell(m_width_x_ud, true), new TableCell(m_phase_x_ud, true)));
      tile_layout.Rows.Add(new TableRow(m_y_text, new TableCell(m_width_y_ud, true), new TableCell(m_phase_y_ud, true)));
      tile_layout.Rows.Add(new TableRow(m_z_text, new TableCell(m_width_z_ud, true), new TableCell(m_phase_z_ud, true)));
      tile_layout.Rows.Add(null);

      TableLayout contentLayout = new TableLayout()
      {
        Padding = m_table_padding,
        Spacing = new Size(10, 10),
        Rows =
        {
          tile_type_layout,
          width_layout,
          tile_layout,
          null,
        },
      };

      Content = contentLayout;
    }

    private void OnLoadComplete(object sender, EventArgs e)
    {
    }

    private void OnUnLoad(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// The m_control_hook flag makes repeated calls harmless. A second call adds no duplicate
    /// handlers, so nested register/unregister pairs cannot make a handler fire twice.
    /// </summary>
    public override void RegisterControlEvents()
    {
      if (!m_control_hook)
      {
        m_tile_geometry_dd.SelectedIndexChanged += OnTypeSelectedIndexChanged;
        m_width_x_ud.PropertyChanged += Width_X_Changed;
        m_width_y_ud.PropertyChanged += Width_Y_Changed;
        m_width_z_ud.PropertyChanged += Width_Z_Changed;
        m_phase_x_ud.PropertyChanged += Phase_X_Changed;
        m_phase_y_ud.PropertyChanged += Phase_Y_Changed;
        m_phase_z_ud.PropertyChanged += Phase_Z_Changed;

        m_control_hook = true;
      }
    }

    /// <summary>
    /// This does nothing unless the handlers are currently hooked, which keeps it balanced with
    /// RegisterControlEvents under nesting.
    /// </summary>
    public override void UnRegisterControlEvents()
    {
      if (m_control_hook)
      {
        m_tile_geometry_dd.SelectedIndexChanged -= OnTypeSelectedIndexChanged;
        m_width_x_ud.PropertyChanged -= Width_X_Changed;
        m_width_y_ud.PropertyChanged -= Width_Y_Changed;
        m_width_z_ud.PropertyChanged -= Width_Z_Changed;
        m_phase_x_ud.PropertyChanged -= Phase_X_Changed;
        m_phase_y_ud.PropertyChanged -= Phase_Y_Changed;
        m_phase_z_ud.PropertyChanged -= Phase_Z_Changed;
        
        m_control_hook = false;
      }
    }

    /// <summary>
    /// The base call runs first, and then every control is refreshed from the now active view
    /// model.
    /// </summary>
    public override void OnViewModelActivated(object sender, EventArgs e)
    {
      base.OnViewModelActivated(sender, e);

      // Update the UI.
      DisplayData();
    }

    /// <summary>
    /// The same pattern is repeated in all six slider handlers. ViewPortUpdate is given every
    /// property change. A "Value" change is written to the view model under the ViewModelChanged
    /// event priority, and the previous priority is restored afterwards. OnBeginChange and
    /// OnEndChanged open and close the undo record around the drag.
    /// </summary>
    void Phase_X_Changed(object sender, PropertyChangedEventArgs e)
    {
      if (ViewModel == null) return;
      ViewPortUpdate(e);
      if (String.Compare(e.PropertyName, "Value") == 0)
      {
        // SetEventPriority returns the priority it replaces. Keeping that value is what lets the
        // next line but one restore it, so the raised priority only lasts for this single
        // assignment.
        var old_event_priority = ViewModel.SetEventPriority(Rhino.UI.Controls.InternalRdkViewModel.EventPriority.ViewModelChanged);
        ViewModel.Phase_X = m_phase_x_ud.Value;
        ViewModel.SetEventPriority(old_event_priority);
      }
      // A new record is created at the start of each drag, so the whole drag can be undone as one
      // step under this caption.
      if (e.PropertyName.Equals("OnBeginChange"))
        m_tile_undo = new Rhino.UI.Controls.InternalRdkViewModel.NewUndoRecord(Rhino.UI.Localization.LocalizeString("Tile Texture Phase X value changed", 206), ViewModel);
      if (e.PropertyName.Equals("OnEndChanged"))
      {
        // The null check covers an end notification that arrives without a matching begin on this
        // section.
        if (m_tile_undo != null)
          m_tile_undo.Dispose();
      }
    }

    void Phase_Y_Changed(object sender, PropertyChangedEventArgs e)
    {
      if (ViewModel == null) return;
      ViewPortUpdate(e);
      if (String.Compare(e.PropertyName, "Value") == 0)
      {
        var old_event_priority = ViewModel.SetEventPriority(Rhino.UI.Controls.InternalRdkViewModel.EventPriority.ViewModelChanged);
        ViewModel.Phase_Y = m_phase_y_ud.Value;
        ViewModel.SetEventPriority(old_event_priority);
      }
      if (e.PropertyName.Equals("OnBeginChange"))
        m_tile_undo = new Rhino.UI.Controls.InternalRdkViewModel.NewUndoRecord(Rhino.UI.Localization.LocalizeString("Tile Texture Phase Y value changed", 207), ViewModel);
      if (e.PropertyName.Equals("OnEndChanged"))
      {
        if (m_tile_undo != null)
          m_tile_undo.Dispose();
      }
    }

    void Phase_Z_Changed(object sender, PropertyChangedEventArgs e)
    {
      if (ViewModel == null) return;
      ViewPortUpdate(e);
      if (String.Compare(e.PropertyName, "Value") == 0)
      {
        var old_event_priority = ViewModel.SetEventPriority(Rhino.UI.Controls.InternalRdkViewModel.EventPriority.ViewModelChanged);
        ViewModel.Phase_Z = m_phase_z_ud.Value;
        ViewModel.SetEventPriority(old_event_priority);
      }
      if (e.PropertyName.Equals("OnBeginChange"))
        m_tile_undo = new Rhino.UI.Controls.InternalRdkViewModel.NewUndoRecord(Rhino.UI.Localization.LocalizeString("Tile Texture Phase Z value changed", 208), ViewModel);
      if (e.PropertyName.Equals("OnEndChanged"))
      {
        if (m_tile_undo != null)
          m_tile_undo.Dispose();
      }
    }

    void Width_X_Changed(object sender, PropertyChangedEventArgs e)
    {
      if (ViewModel == null) return;
      ViewPortUpdate(e);
      if (String.Compare(e.PropertyName, "Value") == 0)
      {
        var old_event_priority = ViewModel.SetEventPriority(Rhino.UI.Controls.InternalRdkViewModel.EventPriority.ViewModelChanged);
        ViewModel.Width_X = m_width_x_ud.Value;
        ViewModel.SetEventPriority(old_event_priority);
      }
      if (e.PropertyName.Equals("OnBeginChange"))
        m_tile_undo = new Rhino.UI.Controls.InternalRdkViewModel.NewUndoRecord(Rhino.UI.Localization.LocalizeString("Tile Texture Width X value changed", 203), ViewModel);
      if (e.PropertyName.Equals("OnEndChanged"))
      {
        if (m_tile_undo != null)
          m_tile_undo.Dispose();
      }
    }

    void Width_Y_Changed(object sender, PropertyChangedEventArgs e)
    {
      if (ViewModel == null) return;
      ViewPortUpdate(e);
      if (String.Compare(e.PropertyName, "Value") == 0)
      {
        var old_event_priority = ViewModel.SetEventPriority(Rhino.UI.Controls.InternalRdkViewModel.EventPriority.ViewModelChanged);
        ViewModel.Width_Y = m_width_y_ud.Value;
        ViewModel.SetEventPriority(old_event_priority);
      }
      if (e.PropertyName.Equals("OnBeginChange"))
        m_tile_undo = new Rhino.UI.Controls.InternalRdkViewModel.NewUndoRecord(Rhino.UI.Localization.LocalizeString("Tile Texture Width Y value changed", 204), ViewModel);
      if (e.PropertyName.Equals("OnEndChanged"))
      {
        if (m_tile_undo != null)
          m_tile_undo.Dispose();
      }
    }

    void Width_Z_Changed(object sender, PropertyChangedEventArgs e)
    {
      if (ViewModel == null) return;
      ViewPortUpdate(e);
      if (String.Compare(e.PropertyName, "Value") == 0)
      {
        var old_event_priority = ViewModel.SetEventPriority(Rhino.UI.Controls.InternalRdkViewModel.EventPriority.ViewModelChanged);
        ViewModel.Width_Z = m_width_z_ud.Value;
        ViewModel.SetEventPriority(old_event_priority);
      }
      if (e.PropertyName.Equals("OnBeginChange"))
        m_tile_undo = new Rhino.UI.Controls.InternalRdkViewModel.NewUndoRecord(Rhino.UI.Localization.LocalizeString("Tile Texture Width Z value changed", 205), ViewModel);
      if (e.PropertyName.Equals("OnEndChanged"))
      {
        if (m_tile_undo != null)
          m_tile_undo.Dispose();
      }
    }

    /// <summary>
    /// Maps the drop-down index to a geometry string. Index 0, and any index outside 1 to 4 such as
    /// -1, falls through to 3d-rectangular. For example, selecting the fourth item gives index 3,
    /// which stores "2d_hexagonal" in the view model. Unlike the slider handlers, this one does not
    /// check ViewModel for null.
    /// </summary>
    private void OnTypeSelectedIndexChanged(Object sender, EventArgs e)
    {
      var type = FS_TEX_TILE_TYPE_3D_RECTANGULAR;
      switch (m_tile_geometry_dd.SelectedIndex)
      {
        case 1: type = FS_TEX_TILE_TYPE_2D_RECTANGULAR; break;
        case 2: type = FS_TEX_TILE_TYPE_2D_TRIANGULAR;  break;
        case 3: type = FS_TEX_TILE_TYPE_2D_HEXAGONAL;   break;
        case 4: type = FS_TEX_TILE_TYPE_2D_OCTAGONAL;   break;
      }
      ViewModel.TileGeometry = type;
    }

    /// <summary>
    /// A null geometry clears the selection with index -1, without going through SelectType.
    /// </summary>
    private void SetTileType()
    {
      UnRegisterControlEvents();

      if (ViewModel.TileGeometry == null)
        m_tile_geometry_dd.SelectedIndex = -1;
      else
        SelectType(ViewModel.TileGeometry);

      RegisterControlEvents();
    }

    /// <summary>
    /// An unknown string leaves index at -1, so the drop-down shows no selection. When this is
    /// called from SetTileType, the unregister call here does nothing because the flag is already
    /// cleared, and the register call on return re-hooks the handlers early. SetTileType's own
    /// RegisterControlEvents then does nothing.
    /// </summary>
    private void SelectType(string type)
    {
      UnRegisterControlEvents();
      var index = -1;
      if (type == FS_TEX_TILE_TYPE_3D_RECTANGULAR) index = 0;
      if (type == FS_TEX_TILE_TYPE_2D_RECTANGULAR) index = 1;
      if (type == FS_TEX_TILE_TYPE_2D_TRIANGULAR ) index = 2;
      if (type == FS_TEX_TILE_TYPE_2D_HEXAGONAL  ) index = 3;
      if (type == FS_TEX_TILE_TYPE_2D_OCTAGONAL  ) index = 4;
      m_tile_geometry_dd.SelectedIndex = index;
      RegisterControlEvents();
    }

    /// <summary>
    /// A null value from the view model puts the slider into its Varies display, and its Value is
    /// left alone. Otherwise Varies is cleared and the value is written as a float. All six Set
    /// methods follow this pattern, with the handlers unhooked so the write does not trigger
    /// Width_X_Changed.
    /// </summary>
    private void SetWidth_X()
    {
      UnRegisterControlEvents();
      if (ViewModel.Width_X == null)
        m_width_x_ud.Varies = true;
      else
      {
        m_width_x_ud.Varies = false;
        m_width_x_ud.Value = (float)ViewModel.Width_X;
      }
      RegisterControlEvents();
    }

    /// <summary>
    /// Same as SetWidth_X, applied to the V joint width.
    /// </summary>
    private void SetWidth_Y()
    {
      UnRegisterControlEvents();
      if(ViewModel.Width_Y == null)
        m_width_y_ud.Varies = true;
      else
      {
        m_width_y_ud.Varies = false;
        m_width_y_ud.Value = (float)ViewModel.Width_Y;
      }
      RegisterControlEvents();
    }

    /// <summary>
    /// Same as SetWidth_X, applied to the W joint width.
    /// </summary>
    private void SetWidth_Z()
    {
      UnRegisterControlEvents();
      if(ViewModel.Width_Z == null)
        m_width_z_ud.Varies = true;
      else
      {
        m_width_z_ud.Varies = false;
        m_width_z_ud.Value = (float)ViewModel.Width_Z;
      }
      RegisterControlEvents();
    }

    /// <summary>
    /// Same as SetWidth_X, applied to the U phase shift.
    /// </summary>
    private void SetPhase_X()
    {
      UnRegisterControlEvents();

      if (ViewModel.Phase_X == null)
        m_phase_x_ud.Varies = true;
      else
      {
        m_phase_x_ud.Varies = false;
        m_phase_x_ud.Value = (float)ViewModel.Phase_X;
      }
      RegisterControlEvents();
    }

    /// <summary>
    /// Same as SetWidth_X, applied to the V phase shift.
    /// </summary>
    private void SetPhase_Y()
    {
      UnRegisterControlEvents();

      if (ViewModel.Phase_Y == null)
        m_phase_y_ud.Varies = true;
      else
      {
        m_phase_y_ud.Varies = false;
        m_phase_y_ud.Value = (float)ViewModel.Phase_Y;
      }
      RegisterControlEvents();
    }

    /// <summary>
    /// Same as SetWidth_X, applied to the W phase shift.
    /// </summary>
    private void SetPhase_Z()
    {
      UnRegisterControlEvents();

      if (ViewModel.Phase_Z == null)
        m_phase_z_ud.Varies = true;
      else
      {
        m_phase_z_ud.Varies = false;
        m_phase_z_ud.Value = (float)ViewModel.Phase_Z;
      }
      RegisterControlEvents();
    }

    /// <summary>
    /// Refreshes only the control whose view model property changed. The comparison is ordinal and
    /// exact, so these literals must match the view model's property names. Any other property name
    /// leaves every control as it is.
    /// </summary>
    public override void ViewModelChanged(object sender, PropertyChangedEventArgs e)
    {
      base.ViewModelChanged(sender, e);
      if (String.Compare(e.PropertyName, "Width_X") == 0)
        SetWidth_X();
      if (String.Compare(e.PropertyName, "Width_Y") == 0)
        SetWidth_Y();
      if (String.Compare(e.PropertyName, "Width_Z") == 0)
        SetWidth_Z();
      if (String.Compare(e.PropertyName, "Phase_X") == 0)
        SetPhase_X();
      if (String.Compare(e.PropertyName, "Phase_Y") == 0)
        SetPhase_Y();
      if (String.Compare(e.PropertyName, "Phase_Z") == 0)
        SetPhase_Z();
      if (String.Compare(e.PropertyName, "TileGeometry") == 0)
        SetTileType();
    }

    public override void CanVaries(bool can)
    {
    }

    /// <summary>
    /// The view model's own DisplayData runs first, and then every control is refreshed from it.
    /// Each Set method unhooks the control events for its own write, so the view model is not
    /// written back to during the refresh.
    /// </summary>
    public override void DisplayData()
    {
      ViewModel.DisplayData();
      SetWidth_X();
      SetWidth_Y();
      SetWidth_Z();
      SetPhase_X();
      SetPhase_Y();
      SetPhase_Z();
      SetTileType();
    }
  }
}
