/*
 * Builds an Eto panel that shows a document's named items either as a one-column list or as a
 * thumbnail grid, with command buttons, option checkboxes and context menus. The commands come
 * from the named-items reader of a NamedItemsViewModel. Every refresh goes through DisplayData,
 * which unhooks control events, picks the list, thumbnail or empty-label view, rebuilds the items,
 * restores the selection and button states, and then rehooks the events, so programmatic changes
 * do not flow back into the model. User actions go the other way: selection, rename, drag-drop,
 * delete keys and command clicks write through the view model's writer or run a NamedItemCommand
 * found by id. Two one-shot timers of 0.1 seconds defer refreshes and the default command, and a
 * nested dialog edits a view's projection, camera, target and rotation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;

using Rhino;
using Rhino.Collections;
using Rhino.UI;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.FileIO;
using Rhino.Geometry;
using Rhino.Render.DataSources;
using Rhino.Runtime.InteropWrappers;
using Rhino.UI.Controls;
using static Rhino.UI.Controls.DataSource;
using EventArgs = System.EventArgs;
using Rhino.UI.Forms;

using Drawing = System.Drawing;

using Eto.Forms;

using RDK.Controls;
using RDK.DragDrop;

using Eto.Drawing;
using Rhino.Runtime;

namespace RDK.Panels.NamedItems
{
  using NamedItems = Rhino.Render.DataSources.NamedItems;
  using Definitions = RDK.Controls.Definitions;
  /// <summary>
  /// Derived panels supply the item type id and the column header text. The type id is converted to
  /// NamedItemTypes, and that value decides which native back end and view model
  /// InitializeComponents creates.
  /// </summary>
  public abstract class NamedItemsPanel : Eto.Forms.Panel, IRhinoDocObserver, IPanel
  {
    /// <summary>
    /// Size passed to a command's native image when it has no SVG id and the image is fetched for a
    /// menu. List rows and SVG menu icons use m_menu_image_size instead.
    /// </summary>
    readonly Drawing.Size m_system_image_size = new Drawing.Size(32, 32);

    /// <summary>
    /// Compared against NamedItemCommand.Id. The add id also picks the overlay-icon button style
    /// and the add button's image path. The delete id makes ExecuteCommand look up the selected
    /// thumb's row and column.
    /// </summary>
    const uint CmdIdAdd = 0xFFFF0001;
    const uint CmdIdDelete = 0xFFFF0004;
    const uint CmdIdHelp = 0xFFFF9999;

    RdkBackEnd m_back_end;
    NamedItemsViewModel m_view_model;
    /// <summary>
    /// Keeps its default of 0 when the constructor receives 0; it is passed with the item type to
    /// the native back-end initializer.
    /// </summary>
    readonly uint m_doc_serial_number;
    List<ImageButton> m_cmd_buttons;
    List<Eto.Forms.CheckBox> m_check_buttons;
    CustomGridView m_tree;
    ThumbView m_thumbs;
    Eto.Forms.Label m_label_empty_list;
    Scrollable m_label_empty_list_with_border;
    Eto.Forms.Panel m_panel_named_items;
    /// <summary>
    /// Both timers are one-shot in practice: each Elapsed handler stops its own timer before doing
    /// any work.
    /// </summary>
    UITimer m_timer_lazy_update;
    UITimer m_timer_run_def_cmd;
    AddRemoveButton m_add;
    Eto.Forms.Button m_gear;
    Eto.Forms.Button m_help;
    /// <summary>
    /// Records whether the handlers in RegisterControlEvents are attached. This makes Register and
    /// UnRegister idempotent, so nested refresh paths can call them in pairs without stacking
    /// duplicate subscriptions.
    /// </summary>
    bool m_control_hook = false;
    /// <summary>
    /// m_startLocation is in control coordinates and is set by HandleMouseDown for the DragOffset
    /// test. m_start_drag_location is in screen coordinates and is set by OnMouseDown. It is
    /// cleared on mouse up and after a drop, and while it is empty no drag can start.
    /// </summary>
    PointF m_startLocation = PointF.Empty;
    PointF m_start_drag_location;
    /// <summary>
    /// m_dragging is set when this panel starts a drag and cleared by a button-less mouse move or
    /// by a drop; HandleDragDrop ignores drops while it is false. m_right_drag_started tells
    /// OnMouseUp not to open the context menu after a right-button drag.
    /// </summary>
    bool m_dragging = false;
    bool m_right_drag_started;
    /// <summary>
    /// Format id of a one-byte marker that CreateDataObject adds to the drag data when the
    /// alternate mouse button began the drag.
    /// </summary>
    const string DragMouseButtonDataId = "com.teltera.rhino.drag.mousebutton";
    
    public abstract uint NamedItemsType();
    public abstract string NamedItemsHeader();
    
    /// <summary>
    /// Tracks the IPanel shown or hidden state, so repeated PanelShown or PanelHidden calls notify
    /// the reader and flip event hooks only once per real change.
    /// </summary>
    bool m_panel_shown = false;
    TableLayout m_table_checkboxes;
    const int m_menu_image_size = 16;

    /// <summary>
    /// The cached list-row icon and the dark-mode state it was built for; ListItemIcon rebuilds the
    /// icon when the host's dark mode no longer matches.
    /// </summary>
    Icon m_list_item_icon;
    bool m_list_item_icon_dark_mode = false;

    /// <summary>
    /// These flags are static, so they are shared by every panel instance: while one timer-driven
    /// refresh or default command runs, a timer tick from any instance returns without work.
    /// </summary>
    static bool bUpdateActive;
    static bool bDefCmdActive;
    /// <summary>
    /// Instance flag that makes UpdateNamedItemLists return immediately if it is re-entered during
    /// its own rebuild.
    /// </summary>
    bool AlreadyUpdating;

    /// <summary>
    /// Read from the toolbar panel button size setting on each access. It is used as the square
    /// size for native command images, so UpdateCmdButtons picks up a changed setting.
    /// </summary>
    public int iconSize
    {
      get { return Rhino.UI.Internal.TabPanels.ToolbarSettings.Instance.Buttons.PanelButtonSize; }
    }

    /// <summary>
    /// Resource id used both for the add button image and for the shared icon on every list row.
    /// </summary>
    protected string IconResourceIds = string.Empty;
    
    /// <summary>
    /// The order matters: components need the view model, the layout needs the buttons and
    /// checkboxes those components create, and control events are hooked only in OnLoadComplete or
    /// PanelShown. UpdateItemList is passed to ApplyTheme as the panel's theme callback.
    /// </summary>
    public NamedItemsPanel(uint serialnumber, string resourceIds)
    {
      if (serialnumber != 0)
        m_doc_serial_number = serialnumber;

      IconResourceIds = resourceIds;

      m_start_drag_location = PointF.Empty;
      m_dragging = false;

      InitializeComponents();
      InitializeLayout();

      this.LoadComplete += OnLoadComplete;
      this.UnLoad += OnUnLoad;
      this.ApplyTheme(this, p => p.UpdateItemList());

      // Eto UITimer intervals are in seconds, so each timer fires 100 ms after Start.
      m_timer_lazy_update = new UITimer { Interval = 0.1 };
      m_timer_lazy_update.Elapsed += OnTimerLazyUpdate;

      m_timer_run_def_cmd = new UITimer { Interval = 0.1 };
      m_timer_run_def_cmd.Elapsed += OnTimerRunDefaultCommand;
    }

    bool _isDisposed;

    /// <summary>
    /// Guarded by _isDisposed, so a second call does nothing. Timers are stopped first so that no
    /// tick can reach the back end or view model after they are disposed. Both references are then
    /// nulled, which makes DataForRead return null and turns most later calls into no-ops.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (_isDisposed)
        return;
      
      DisposeTimers();

      if (null != m_back_end)
      {
        m_back_end.Dispose();
        m_back_end = null;
      }

      if (null != m_view_model)
      {
        m_view_model.Dispose();
        m_view_model = null;
      }

      _isDisposed = true;

      base.Dispose(disposing);
    }

    /// <summary>
    /// Stops, unsubscribes and disposes each timer, then nulls it; the null checks make repeated
    /// calls harmless.
    /// </summary>
    private void DisposeTimers()
    {
      if (m_timer_lazy_update != null)
      {
        m_timer_lazy_update.Stop();
        m_timer_lazy_update.Elapsed -= OnTimerLazyUpdate;
        m_timer_lazy_update.Dispose();
        m_timer_lazy_update = null;
      }
      if(m_timer_run_def_cmd !=null)
      {
        m_timer_run_def_cmd.Stop();
        m_timer_run_def_cmd.Elapsed -= OnTimerRunDefaultCommand;
        m_timer_run_def_cmd.Dispose();
        m_timer_run_def_cmd = null;
      }
    }

    /// <summary>
    /// Hook for derived panels to append buttons to the list passed by reference; the base adds
    /// none.
    /// </summary>
    public virtual void NavigationButtons(ref List<Eto.Forms.Button> buttons)
    {
    }

    /// <summary>
    /// Called by UpdateNavigationBar with the current selection count on every full refresh; the
    /// base does nothing.
    /// </summary>
    public virtual void EnableDisableNavigationControls(int selected_items)
    {
    }

    /// <summary>
    /// The view model must exist before the back end, because its CppPointer is handed to the
    /// native initializer together with the document serial number and item type.
    /// </summary>
    private void InitializeComponents()
    {
      uint nItemType = this.NamedItemsType();
      var eType = (UnsafeNativeMethods.NamedItemTypes)Enum.ToObject(typeof(UnsafeNativeMethods.NamedItemTypes), nItemType);

      m_view_model = new NamedItemsViewModel(eType);

      m_back_end = new RdkBackEnd(UnsafeNativeMethods.RdkInitializeNamedItemBackEnd(m_doc_serial_number, eType, m_view_model.CppPointer));

      // A null reader means the label shows a fixed fallback text instead of the reader's no-items
      // text; the remaining initializers then produce no buttons or checkboxes.
      var item_reader = DataForRead;

      //In certain (bad) Windows installations, RDK.dll might not get loaded into Rhino's process. Render content has been disabled
      m_label_empty_list = new Eto.Forms.Label
      {
        Text = item_reader != null ? m_view_model.NamedItemsReader.NoItemsText() : "Plugin not available",
        TextAlignment = TextAlignment.Center,
        VerticalAlignment = VerticalAlignment.Top,
      };

      InitializeCmdButtons();
      InitializeCheckBoxButtons();
      InitializeNavigationControls();
      InitializeControlsForViewMode();
      // The empty-state label sits in a borderless scrollable that uses the list background color,
      // so it looks like an empty list; OnThemeChanged reapplies that color.
      m_label_empty_list_with_border = new Scrollable
      {
        Border = BorderType.None,
        BackgroundColor = ThemeSettings.Content.List.Enabled.Background,
        Content = m_label_empty_list
      };
    }

    private void InitializeControlsForViewMode()
    {
      InitializeTree();
      InitializeThumbList();
    }

    /// <summary>
    /// Returns null after Dispose or when the view model has no reader. Nearly every method checks
    /// this result before touching items.
    /// </summary>
    private NamedItems DataForRead
    {
      get
      {
        if (null == m_view_model)
          return null;

        return m_view_model.NamedItemsReader;
      }
    }

    /// <summary>
    /// Turns drag and drop on or off for both views together, following the reader's
    /// AllowDragAndDrop; a null reader turns it off. Runs on every full DisplayData.
    /// </summary>
    private void EnableDisableDragDrop()
    {
      var named_items = DataForRead;

      var allow_d_and_d = (null != named_items && named_items.AllowDragAndDrop);

      EnableDisableDragDrop(m_tree, allow_d_and_d);
      EnableDisableDragDrop(m_thumbs, allow_d_and_d);
    }

    /// <summary>
    /// Copies each entry of the view model's drag-drop collection into an Eto DataObject under its
    /// own data id. Returns null when the view model or the collection is missing, and
    /// HandleMouseMove then does not start a drag.
    /// </summary>
    private DataObject CreateDataObject(bool rightDrag)
    {
      if (null == m_view_model)
        return null;
      
      var dataOnject = new DataObject();

      var drag_drop_collection = m_view_model.DragDropDataCollection;
      if (null == drag_drop_collection)
        return null;

      for (int i = 0; i < drag_drop_collection.Count(); i++)
      {
        var data = drag_drop_collection.At(i);
        string dataId = data.DataId();
        var bufferData = data.Buffer();
        dataOnject.SetData(bufferData, dataId);
      }

      // A right drag adds a single byte under DragMouseButtonDataId alongside the copied entries;
      // on macOS the Text property is also set.
      if (rightDrag)
        dataOnject.SetData(new byte[] { 1 }, NamedItemsPanel.DragMouseButtonDataId);
      
      if (HostUtils.RunningOnOSX)
        dataOnject.Text = "moi";

      return dataOnject;
    }

    /// <summary>
    /// Records only the press point in control coordinates; HandleMouseMove measures the DragOffset
    /// distance from it.
    /// </summary>
    private void HandleMouseDown(object sender, MouseEventArgs e)
    {
      m_startLocation = e.Location;
    }

    /// <summary>
    /// A drag starts only when the primary or alternate button is held, no drag is running, and the
    /// tree is not editing a cell. The pointer must also be at least Definitions.Drag.DragOffset
    /// from the HandleMouseDown point (a TreeGridView sender skips this test) and at least 3 units
    /// in screen space from the OnMouseDown point. Example: down at screen (10,10), move to (11,12)
    /// gives about 2.24, so there is no drag yet.
    /// </summary>
    private void HandleMouseMove(object sender, MouseEventArgs e)
    {
      var c = sender as Control;

      if (m_tree.IsEditing)
        return;

      // Moving with no button, or with another button, clears m_dragging, so a drag that ended
      // without a drop here does not block the next one.
      bool initiate_drag = (e.Buttons == MouseButtons.Primary || e.Buttons == MouseButtons.Alternate);
      if (!initiate_drag)
        m_dragging = false;

      if (m_dragging)
        return;

      bool good_mouse_movement = m_startLocation.Distance(e.Location) >= Definitions.Drag.DragOffset;
      if (sender is TreeGridView)
        good_mouse_movement = true;

      if (initiate_drag && good_mouse_movement)
      {
        // Empty when no OnMouseDown was seen since the last mouse up or drop; in that case the
        // drag does not start.
        if (m_start_drag_location == PointF.Empty) return;
        var new_drag = c.PointToScreen(e.Location);
        float magnitude = Math.Abs(new_drag.Distance(m_start_drag_location));
        if (magnitude < 3.0) return;

        if (null == m_view_model) return;

        // In list mode the drag must begin on a cell of the "name" column that holds a
        // NamedItemElement; in thumbnail mode it must begin on a thumb. Empty space starts
        // nothing.
        if (ListMode())
        {
          var cell = m_tree.GetCellAt(e.Location);
          if (cell == null) return;
          var item = cell.Item as NamedItemElement;
          if (item == null) return; // Don't drag items without valid item.
          var column = cell.Column;
          if (column == null || column.ID == null || !column.ID.Equals("name")) return; // Only drag from "name" column.
        }
        else
        {
          var hit = m_thumbs.GetThumbOnLocation(new Eto.Drawing.Point(e.Location));
          if (hit == null) return;
        }
        
        // The alternate button marks a right drag. That is both encoded in the data object and
        // remembered, so the matching mouse up does not open the context menu.
        bool rightDrag = e.Buttons == MouseButtons.Alternate;
        var dataObject = CreateDataObject(rightDrag);
        if (dataObject == null) return;  
        
        m_dragging = true;
        m_right_drag_started = rightDrag;
        
        if (ListMode())
        { 
          if (m_tree != null)
          {
            m_tree.DoDragDrop(dataObject, DragEffects.All);
            m_tree.Focus();
          }
        }
        else
          m_thumbs.DoDragDrop(dataObject, DragEffects.All);

        e.Handled = true;
      }
    }

    /// <summary>
    /// Inside the thumb view or a TreeGridView, holding any modifier key makes the effect Copy,
    /// otherwise Move; any other sender always gets Copy. HandleDragDrop later turns a Move bit
    /// into a move operation and anything else into a copy.
    /// </summary>
    private void SetCopyLinkEffects(object sender, DragEventArgs e)
    {
      var thumb = sender as ThumbView;
      if (null != thumb || sender is TreeGridView)
      {
        if ((e.Modifiers & Keys.ModifierMask) > 0)
          e.Effects = DragEffects.Copy;
        else
          e.Effects = DragEffects.Move;
      }
      else
        e.Effects = DragEffects.Copy;
    }

    private void HandleDragEnter(object sender, DragEventArgs e)
    {
      SetCopyLinkEffects(sender, e);
    }

    /// <summary>
    /// In thumbnail mode, drag leave and drag over also let the thumb view update its own insertion
    /// feedback.
    /// </summary>
    private void HandleDragLeave(object sender, DragEventArgs e)
    {
      SetCopyLinkEffects(sender, e);
      if(!ListMode())
        m_thumbs.HandleDragLeaveEffects(e);
    }

    private void HandleDragOver(object sender, DragEventArgs e)
    {
      SetCopyLinkEffects(sender, e);
      if (!ListMode())
        m_thumbs.HandleDragOverEffects(e);
    }

    /// <summary>
    /// Accepts only drops of a drag this panel started (m_dragging). It clears the drag state,
    /// rebuilds a DragDropDataCollection from the dropped formats, finds the item to insert before,
    /// and asks the view model to drop with a move or copy operation.
    /// </summary>
    private void HandleDragDrop(object sender, DragEventArgs e)
    {
      if (null == e.Data)
        return;
      if (null == m_view_model)
        return;
      if (!m_dragging)
        return;

      m_dragging = false;
      m_start_drag_location = PointF.Empty;

      // Build collection from which we can create dd data objects.
      var dd_data_collection = new DragDropDataCollection();
      // Only formats whose name contains "Rhino" and that carry data are kept; if none remain, the
      // drop is ignored.
      foreach (var dataType in e.Data.Types)
      {
        if (dataType.Contains("Rhino"))
        {
          var data = e.Data.GetData(dataType);
          if (data == null)
            continue;
          var dd_data = new DragDropData(dataType, data, data.Length);
          dd_data_collection.Append(dd_data);
        }
      }
      if (dd_data_collection.Count() < 1)
        return; // No data in collection.

      string insert_before_name = "";
      
      if (ListMode())
      {
        var info = m_tree.GetDragInfo(e);
        if (info == null)
          return;
        // Dropping over a row inserts after it: over child index 2 gives insert_index 3, and the
        // name of row 3 becomes the anchor. An index past the end, such as 3 in a three-row list,
        // leaves the name empty.
        var insert_index = info.InsertIndex;
        if ((info.Position == GridDragPosition.Over) && (info.Item != null))
          insert_index = info.ChildIndex + 1;

        var tree_items = m_tree.DataStore as TreeGridItemCollection;
        if ((insert_index >= 0) && (insert_index < tree_items.Count))
        {
          var item = tree_items[insert_index] as NamedItemElement;
          insert_before_name = item.Name;
        }
      }
      else
      {
        // In thumbnail mode the thumb view's insert-before index selects the anchor thumb, and its
        // Title is used as the name.
        var info = m_thumbs.GetDragInfo(e);
        var insert_index = info.m_insert_before_index;
        var items = m_thumbs.Items;
        if (insert_index >= 0 && (insert_index < items.Count))
        {
          var thumb = (Thumb)items[insert_index];
          insert_before_name = thumb.Title;
        }
      }
      
      // Events are unhooked so that the model's change notifications during the drop do not
      // trigger partial refreshes; one full DisplayData runs afterwards.
      UnRegisterControlEvents();
      // Drop contents after un-registering events. 

      using (var buffer = new StringWrapper(insert_before_name))
      {
        // An empty anchor name is sent as IntPtr.Zero instead of a wrapped string; the wrapper is
        // disposed only after DropContents returns.
        var str_ptr = insert_before_name.Length <= 0 ? IntPtr.Zero : buffer.NonConstPointer;
        // Any Move bit in the final effects selects a move; otherwise a copy.
        var op = (e.Effects & DragEffects.Move) > 0 ? RDK.DragDrop.DragDrop.DragOperation.Move : RDK.DragDrop.DragDrop.DragOperation.Copy;
        m_view_model.DropContents(dd_data_collection, str_ptr, op);
      }
      
      RegisterControlEvents();
      DisplayData(false);
    }

    /// <summary>
    /// Uses the control's AllowDrop as the record of whether the handlers are attached. Handlers
    /// are added only on an off-to-on change and removed only on an on-to-off change, so repeated
    /// calls do not stack them; AllowDrop therefore has to be updated after the check.
    /// </summary>
    private void EnableDisableDragDrop(Control control, bool allow)
    {
      if (allow)
      {
        if (!control.AllowDrop)
        {
          control.MouseDown += HandleMouseDown;
          control.MouseMove += HandleMouseMove;
          control.DragEnter += HandleDragEnter;
          control.DragLeave += HandleDragLeave;
          control.DragOver += HandleDragOver;
          control.DragDrop += HandleDragDrop;
        }
      }
      else
      {
        if (control.AllowDrop)
        {
          control.MouseDown -= HandleMouseDown;
          control.MouseMove -= HandleMouseMove;
          control.DragEnter -= HandleDragEnter;
          control.DragLeave -= HandleDragLeave;
          control.DragOver -= HandleDragOver;
          control.DragDrop -= HandleDragDrop;
        }
      }
      control.AllowDrop = allow;
    }

    /// <summary>
    /// The tree has a single column with ID "name", which HandleMouseMove requires before it starts
    /// a drag. The column binds Name (the display name) and Image, and each row's Tag holds the
    /// internal name used for selection and renaming.
    /// </summary>
    private void InitializeTree()
    {
      m_tree = new CustomGridView
      {
        GridLines = GridLines.None,
        AllowMultipleSelection = true,
        ShowHeader = true,
        AllowColumnReordering = false,
        AllowDrop = false
      };

      var col = new GridColumn
      {
        DataCell = new ImageTextCell
        {
          TextBinding = Binding.Property((NamedItemElement r) => r.Name),
          ImageBinding = Binding.Property((NamedItemElement r) => r.Image),
        },
        HeaderText = this.NamedItemsHeader(),
        ID = "name",
        Editable = true,
        AutoSize = true,
        Resizable = false,
        Sortable = true,
      };
      m_tree.Columns.Add(col);
    }

    /// <summary>
    /// Icon and thumb sizes start at 16 and 96x96, and the reader's ImageSizes replaces both. Only
    /// Windows uses the reader's thumb size; other platforms keep 96x96.
    /// </summary>
    private void InitializeThumbList()
    {
      m_thumbs = new ThumbView()
      {
        AllowDrop = false,
        ShowThumbnailBorders = false,
        ThumbViewPadding = 2,
        AllowNameEdit = true
      };

      var icon_size = new Drawing.Size(m_menu_image_size, m_menu_image_size);
      var thumb_size = new Drawing.Size(96, 96);
      var data_for_read = DataForRead;
      if (null != data_for_read)
        data_for_read.ImageSizes(out icon_size, out thumb_size);

      if (HostUtils.RunningOnWindows)
      {
        m_thumbs.ThumbSize = new Size(thumb_size.Width, thumb_size.Height);
      }
      else
      {
        m_thumbs.ThumbSize = new Size(96, 96);
      }
      m_thumbs.Spacing = 10;
      m_thumbs.ScrollableBorder = BorderType.None;
    }
    
    /// <summary>
    /// Creates one button per command from GetCommands(None, true), in array order. The add command
    /// uses IconResourceIds with an overlay icon. Other commands use their SVG id, with a disabled
    /// variant if one is given and otherwise masking when disabled, or fall back to a native bitmap
    /// at iconSize. Tag holds the command id, which OnCmdButtonClicked and UpdateCmdButtons use to
    /// map a button back to its command.
    /// </summary>
    private void InitializeCmdButtons()
    {
      m_cmd_buttons = new List<ImageButton>();

      var named_items = DataForRead;
      if (null == named_items)
        return;

      var cmd_array = named_items.GetCommands(NamedItems.CommandFilters.None, true);
      int array_count = cmd_array.Count();
      for (int i = 0; i < array_count; i++)
      {
        var cmd = cmd_array.At(i);
        ImageButton button = null;
        if (cmd.Id == CmdIdAdd)
        {
          button = new ImageButton(IconResourceIds, cmd.ToolTipString())
          {
            Tag = cmd.Id,
            Enabled = cmd.Enabled,
            UseOverlayIcon = true,
          };
        }
        else
        {
          var svgResourceId = cmd.SvgResourceId();
          if (svgResourceId != null)
          {
            var svgResourceIdDisabled = cmd.SvgResourceIdDisabled();
            if (svgResourceIdDisabled != null)
              button = new ImageButton(svgResourceId, svgResourceIdDisabled, cmd.ToolTipString());
            else
            {
              button = new ImageButton(svgResourceId, cmd.ToolTipString());
              button.MaskImageWithBackgroundColorWhenDisabled = true;
            }
          }
          else
          {
            var icon = cmd.Image(new Drawing.Size(iconSize, iconSize));
            button = new ImageButton
            {
              ToolTip = cmd.ToolTipString(),
              Image = icon?.ToEto(),
            };
          }
          
          button.Tag = cmd.Id;
          button.Enabled = cmd.Enabled;
        }
        
        button.Click += OnCmdButtonClicked;
        m_cmd_buttons.Add(button);
      }
    }

    /// <summary>
    /// Creates one checkbox per Option command, with its state computed against the current
    /// selection names. Checked sets Checked, and Indeterminate turns ThreeState on; any other
    /// state leaves the box unchecked.
    /// </summary>
    private void InitializeCheckBoxButtons()
    {
      m_check_buttons = new List<Eto.Forms.CheckBox>();

      var named_items = DataForRead;
      if (null == named_items)
        return;

      var item_mode = named_items.DisplayMode;
      // Gather current selection as a set of values.
      var selection = new List<string> { };

      selection.AddRange(named_items.GetSelection());

      var check_cmd_array = named_items.GetCommands(NamedItems.CommandFilters.Option, true);
      int array_count = check_cmd_array.Count();
      for (int i = 0; i < array_count; i++)
      {
        var cmd = check_cmd_array.At(i);
        var state = cmd.GetState(selection);

        var check_button = new CheckBox
        {
          Text = cmd.CheckBoxString(),
          Tag = cmd.Id,
          Enabled = cmd.Enabled,
          Checked = (NamedItemCommand.States.Checked == state),
          ThreeState = (NamedItemCommand.States.Indeterminate == state),
          Size = new Size(20, 20)
        };
        check_button.CheckedChanged += OnCheckBoxClicked;
        m_check_buttons.Add(check_button);
      }
    }
    
    /// <summary>
    /// The add/remove control sends Added to the add command and Removed to the delete handler. The
    /// gear button opens the same context menu as a right click, and help runs the help command id.
    /// </summary>
    private void InitializeNavigationControls()
    {
      m_add = new AddRemoveButton("mac-small") { ToolTip = Localization.LocalizeString("Create snapshot", 1208) };
      m_add.Added += OnAddButtonClicked;
      m_add.Removed += OnDeleteButtonClicked;
      m_gear = new Eto.Forms.Button { Style = "mac-popup-gear" };
      m_gear.Click += OnGearButtonClicked;
      m_help = new Eto.Forms.Button { Style = "mac-help", ToolTip = Localization.LocalizeString("Help", 1209) };
      m_help.Click += OnHelpButtonClicked;
    }
    
    /// <summary>
    /// Stacks the command buttons on top. Below them sit the host panel, which takes the spare
    /// height and whose content DisplayData swaps, and then the option checkboxes.
    /// </summary>
    void InitializeLayout()
    {
      var layout = new TableLayout() { Spacing = RhinoLayout.Spacing(RhinoLayout.SpacingType.Small) };

      var button_layout = new TopRowButtonLayout { ItemPadding = Eto.Drawing.Padding.Empty };
      foreach (var btn in m_cmd_buttons)
        button_layout.Items.Add(btn);

      m_panel_named_items = new Panel();

      layout.Rows.Add(new TableRow(m_panel_named_items) { ScaleHeight = true });

      m_table_checkboxes = new TableLayout();
      foreach (var btn in m_check_buttons)
        m_table_checkboxes.Rows.Add(btn);

      layout.Rows.Add(m_table_checkboxes);

      var nav_buttons = new List<Eto.Forms.Button>();

      NavigationButtons(ref nav_buttons);

      var single_layout = new TableLayout
      {
        Rows = 
        { 
          new TableRow(button_layout),
          new TableRow(layout),
        }
      };

      Content = new RhinoPanelTableLayout { Rows = { single_layout } };
    }

    /// <summary>
    /// Checkbox i is hidden when the panel height is below 250 minus i times (checkbox height plus
    /// twice the vertical spacing). Example with 20-unit boxes and 5-unit spacing, a step of 30, at
    /// height 200: box 0 (limit 250) and box 1 (limit 220) hide and box 2 (limit 190) shows, so
    /// earlier boxes hide first as the panel shrinks.
    /// </summary>
    protected override void OnSizeChanged(EventArgs e)
    {
      base.OnSizeChanged(e);

      // Hide/Show check_buttons depending on the given space.
      if (this.Loaded && m_check_buttons.Count > 0)
      {
        int min_needed = 250;
        int height = m_check_buttons[0].Height + m_table_checkboxes.Spacing.Height * 2;
        int i = 0;
        foreach (var b in m_check_buttons)
        {
          if(this.Height < (min_needed - (i * height)))
            b.Visible = false;
          else
            b.Visible = true;

          i++;
        }
      }

    }
    
    /// <summary>
    /// Returns true when there is no reader, so list mode is the fallback path.
    /// </summary>
    private bool ListMode()
    {
      var named_items = DataForRead;
      if (null == named_items)
        return true;
      return (NamedItems.DisplayModes.List == named_items.DisplayMode);
    }

    /// <summary>
    /// A delayed call only starts the lazy timer, so calls within 0.1 s collapse into one refresh.
    /// Otherwise events are unhooked while the view, items, selection, buttons and drag state are
    /// rebuilt; setting the selection programmatically therefore cannot trigger the selection
    /// handlers and write it back to the model.
    /// </summary>
    private void DisplayData(bool bDelayed)
    {
      if (bDelayed)
      {
        m_timer_lazy_update.Start();
      }
      else if (null != m_view_model)
      {
        UnRegisterControlEvents();

        ShowHideNamedItemsControl();
        UpdateNamedItemLists();

        EnableDisableControls();
        EnableDisableDragDrop();

        RegisterControlEvents();
      }
    }

    /// <summary>
    /// Counts items by walking the reader's iterator and then releases the iterator with
    /// DeleteThis. With zero items the empty label is shown; otherwise the tree or the thumb view,
    /// depending on the display mode. Layout is suspended around the swap.
    /// </summary>
    private void ShowHideNamedItemsControl()
    {
      int item_count = 0;
      var named_items = DataForRead;
      if (null != named_items)
      {
        var it = named_items.Iterator();
        var item = it.First();
        while (null != item)
        {
          item_count++;
          item = it.Next();
        }
        it.DeleteThis();
      }

      this.SuspendLayout();
      if (item_count > 0)
      {
        if (ListMode())
          m_panel_named_items.Content = m_tree;
        else
          m_panel_named_items.Content = m_thumbs;
      }
      else
        m_panel_named_items.Content = m_label_empty_list_with_border;
      this.ResumeLayout();
    }
    
    /// <summary>
    /// Returns the index of the row whose Tag (the internal name) equals internal_name, or -1 in
    /// thumbnail mode or when there is no match.
    /// </summary>
    int FindItemInList(string internal_name)
    {
      if (false == ListMode())
        return -1;
      var items = m_tree.DataStore as TreeGridItemCollection;
      for (var i = 0; i < items.Count; i++)
      {
        var item = items[i] as NamedItemElement;
        var tag = item.Tag as string;
        if (tag.CompareTo(internal_name) == 0)
          return i;
      }
      return -1;
    }

    Thumb FindThumb(string internal_name)
    {
      if (ListMode())
        return null;
      
      foreach (Thumb thumb in m_thumbs.Items)
      {
        string item_name = thumb.Tag;
        if (item_name.CompareTo(internal_name) == 0)
          return thumb;
      }
      return null;
    }

    /// <summary>
    /// Consumes the reader's Renaming flag by resetting it first, then edits the first selected
    /// item. On Windows it starts in-place editing of the row or thumb. Elsewhere it shows a modal
    /// name box and renames only when the entered text differs.
    /// </summary>
    private void DisplayRenameIfNeeded()
    {
      var named_items = DataForRead;
      if (null == named_items)
        return;
      if (!named_items.Renaming)
        return;
      named_items.Renaming = false;

      var sel_names = named_items.GetSelection();
      if (sel_names.Length == 0)
        return;
      var name = sel_names[0];
      if (null == name)
        return;

      if (HostUtils.RunningOnWindows)
      {
        if (ListMode())
        {
          var i = FindItemInList(name);
          if (i < 0)
            return;
          m_tree.Focus();
          m_tree.BeginEdit(i, 0);
        }
        else
        {
          var thumb = FindThumb(name);
          if (null == thumb)
            return;
          // The thumb's Title is switched to its internal name, so the edit starts from that
          // instead of the display name.
          thumb.Title = thumb.Tag;
          m_thumbs.Focus();
          m_thumbs.Edit(thumb);
        }
      }
      else
      {
        // Mac: No in-place cell editing. User can resize columns anyway. Just display normal input/cancel box.
        string old_name;
        if (ListMode())
        {
          int i = FindItemInList(name);
          if (i < 0)
            return;
          old_name = name;
        }
        else
        {
          Thumb thumb = FindThumb(name);
          if (null == thumb)
            return;
          old_name = thumb.Tag;
        }
        var wnd = new StringBoxDialog("Rename item", "Item name: ", false)
        {
          Value = old_name
        };
        var rc = wnd.ShowModal(RhinoEtoApp.MainWindow);
        if (rc)
        {
          string new_name = wnd.Value;
          if (name.CompareTo(new_name) != 0)
          {
            UnRegisterControlEvents();
            RenameItem(name, new_name);
            DisplayData(false);
            RegisterControlEvents();
          }
        }
      }
    }

    /// <summary>
    /// Refreshes command buttons, option checkboxes and the navigation bar from the reader's
    /// current commands and selection.
    /// </summary>
    private void EnableDisableControls()
    {
      UpdateCmdButtons();
      UpdateCheckBoxes();
      UpdateNavigationBar();
    }

    /// <summary>
    /// Stops the timer first so each Start gives one refresh. The shared static flag keeps
    /// overlapping timer refreshes from any instance out while one is running.
    /// </summary>
    private void OnTimerLazyUpdate(object sender, EventArgs e)
    {
      m_timer_lazy_update.Stop();

      if (bUpdateActive)
        return;

      bUpdateActive = true;

      UnRegisterControlEvents();
      DisplayData(false);
      RegisterControlEvents();

      bUpdateActive = false;
    }

    /// <summary>
    /// Runs the reader's default command on the timer tick that follows a double click, outside the
    /// mouse event, and then refreshes with events unhooked.
    /// </summary>
    private void OnTimerRunDefaultCommand(object sender, EventArgs e)
    {
      m_timer_run_def_cmd.Stop();

      if (bDefCmdActive)
        return;

      bDefCmdActive = true;

      UnRegisterControlEvents();
      RunDefaultCommand();
      DisplayData(false);
      RegisterControlEvents();

      bDefCmdActive = false;
    }
    
    private void OnAddButtonClicked(object sender, EventArgs e)
    {
      // Command => Add Snapshot
      ExecuteCommand(CmdIdAdd, NamedItems.CommandFilters.None);
    }

    /// <summary>
    /// Runs the delete command, which ExecuteCommand resolves like any other id, and then gives the
    /// thumb view focus.
    /// </summary>
    private void OnDeleteButtonClicked(object sender, EventArgs e)
    {
      int save_row = -1;
      int save_col = -1;

      // Manipulate new selection.
      if (false == ListMode())
      {
        foreach (Thumb thumb in m_thumbs.Items)
        {
          if (thumb.Selected)
          {
            save_row = thumb.RowIndex;
            save_col = thumb.ColumnIndex;
          }
        }
      }

      // Command => Delete Snapshot
      ExecuteCommand(CmdIdDelete, NamedItems.CommandFilters.None);
      m_thumbs.Focus();
    }

    /// <summary>
    /// Builds a fresh context menu with the same commands as a right click and shows it at the
    /// panel.
    /// </summary>
    private void OnGearButtonClicked(object sender, EventArgs e)
    {
      var menu = new ContextMenu();
      CreateContextMenu(menu);
      menu.Show(this);
    }
    
    private void OnHelpButtonClicked(object sender, EventArgs e)
    {
      // Command => Help
      ExecuteCommand(CmdIdHelp, NamedItems.CommandFilters.None);
    }

    /// <summary>
    /// Does nothing when there is no reader or no default command.
    /// </summary>
    private void RunDefaultCommand()
    {
      var named_items = m_view_model.NamedItemsReader;
      if (null == named_items)
        return;

      NamedItemCommand cmd = named_items.GetDefaultCommand();
      if (null == cmd)
        return;

      cmd.Execute();
    }

    /// <summary>
    /// Calls both rebuilds, but each one returns early unless its display mode is active, so only
    /// the visible view is rebuilt.
    /// </summary>
    private void UpdateNamedItemLists()
    {
      if (AlreadyUpdating)
        return;
      
      AlreadyUpdating = true;
      
      UpdateThumbList();
      UpdateItemList();

      AlreadyUpdating = false;
    }

    /// <summary>
    /// Rebuilds every Thumb from the iterator, with the internal name in Tag and the display name
    /// in Title. On Windows each bitmap is cloned to Format32bppRgb before conversion. The
    /// selection is then restored and the thumb view focused.
    /// </summary>
    private void UpdateThumbList()
    {
      if (ListMode())
        return;
      var named_items = DataForRead;
      if (null == named_items)
        return;

      var thumb_array = new ArrayList();

      var it = named_items.Iterator();
      var item = it.First();
      while (null != item)
      {
        Eto.Drawing.Bitmap image = null;
        var icon = item.Image();
        if (icon != null)
        {
          //We don't have an easy way (it's probably impossible actually) to
          //retrieve bitmaps with transparency on OS X. They're converted to black so remove
          //the alpha bits altogether on that platform.
          if(HostUtils.RunningOnWindows)
            icon = icon.Clone(new Drawing.Rectangle(0, 0, icon.Width, icon.Height), Drawing.Imaging.PixelFormat.Format32bppRgb);

          image = icon.ToEto();
        }
        var thumb = new Thumb
        {
          Tag = item.Name,
          Title = item.DisplayName,
          Image = image,
        };
        thumb_array.Add(thumb);
        item = it.Next();
      }
      it.DeleteThis();

      m_thumbs.Items = thumb_array;

      SelectThumbItems();
      m_thumbs.Focus();
    }

    /// <summary>
    /// Builds a 16x16 icon from IconResourceIds and caches it, rebuilding it when the cache is
    /// empty or when the dark-mode state differs from the one it was built for.
    /// </summary>
    Icon ListItemIcon()
    {
      var darkMode = HostUtils.RunningInDarkMode;

      if (null == m_list_item_icon || (m_list_item_icon_dark_mode != darkMode))
      {
        m_list_item_icon = Rhino.Resources.Assets.Rhino.Eto.CreateScaledIcon(IconResourceIds, new Size(m_menu_image_size, m_menu_image_size));
        m_list_item_icon_dark_mode = darkMode;
      }

      return m_list_item_icon;
    }

    /// <summary>
    /// Each row shows DisplayName and stores the internal name in Tag. After the new store is
    /// assigned, SelectTreeItems reapplies the reader's selection, because assigning a new store
    /// drops the old selection.
    /// </summary>
    private void UpdateItemList()
    {
      if (false == ListMode())
        return;
      var named_items = DataForRead;
      if (null == named_items)
        return;

      var tree_items = new TreeGridItemCollection();

      var icon = ListItemIcon();

      var it = named_items.Iterator();
      var item = it.First();
      while (null != item)
      {
        // Every row uses the shared list icon; an item's own image is used only when that icon is
        // null.
        tree_items.Add(new NamedItemElement {
            Name = item.DisplayName,
            Tag = item.Name,
            Image = (Eto.Drawing.Image)icon ?? item.Image().ToEto() });
        item = it.Next();
      }
      it.DeleteThis();

      m_tree.DataStore = tree_items;

      SelectTreeItems();
    }

    /// <summary>
    /// Matches buttons to commands by the uint id in Tag; a button with no matching command keeps
    /// its state. Only commands other than add that have no SVG id get their native image
    /// refreshed, while the enabled state is refreshed for every matched button.
    /// </summary>
    private void UpdateCmdButtons()
    {
      var named_items = DataForRead;
      if (null == named_items)
        return;

      var cmd_array = named_items.GetCommands(NamedItems.CommandFilters.None, true);
      int array_count = cmd_array.Count();
      for (int i = 0; i < array_count; i++)
      {
        var cmd = cmd_array.At(i);
        var button = m_cmd_buttons.Find(x => (uint)x.Tag == cmd.Id);
        if (null != button)
        {
          bool is_icon_button = cmd.Id == CmdIdAdd;
          // Update image...
          if (!is_icon_button && cmd.SvgResourceId() == null)
          {
            var image = cmd.Image(new Drawing.Size(iconSize, iconSize));
            if (image != null)
              button.Image = image.ToEto();
          }

          button.Enabled = cmd.Enabled;
        }
      }
    }

    /// <summary>
    /// Counts the reader's selected names; zero disables the remove half of the add/remove control,
    /// and the count is passed on to the derived-panel hook.
    /// </summary>
    private void UpdateNavigationBar()
    {
      int selected_items_count = 0;
      var named_items = DataForRead;
      if (null != named_items)
      {
        // Gather current selection as a set of values.
        var selection = new List<String>{};
        selection.AddRange(named_items.GetSelection());
        selected_items_count = selection.Count;
      }

      m_add.RemoveEnabled = selected_items_count > 0;

      // Panels overriding this interface can handle this for additional buttons.
      EnableDisableNavigationControls(selected_items_count);
    }

    /// <summary>
    /// Recomputes each option checkbox against the current selection, matching the box to its
    /// command by the id in Tag.
    /// </summary>
    private void UpdateCheckBoxes()
    {
      var named_items = DataForRead;
      if (null == named_items)
        return;

      var item_mode = named_items.DisplayMode;
      // Gather current selection as a set of values.
      var selection = new List<String> { };
      selection.AddRange(named_items.GetSelection());

      var check_cmd_array = named_items.GetCommands(NamedItems.CommandFilters.Option, true);
      int array_count = check_cmd_array.Count();
      for (int i = 0; i < array_count; i++)
      {
        var cmd = check_cmd_array.At(i);
        var state = cmd.GetState(selection);
        var check_button = m_check_buttons.Find(x => x.Tag is uint && (uint)x.Tag == cmd.Id);
        if (null != check_button)
        {
          // CheckedChanged is unhooked while the values are set, because otherwise setting Checked
          // would run the option command through OnCheckBoxClicked.
          check_button.CheckedChanged -= OnCheckBoxClicked;
          check_button.Enabled = cmd.Enabled;
          check_button.Checked = (NamedItemCommand.States.Checked == state);
          check_button.ThreeState = (NamedItemCommand.States.Indeterminate == state);
          check_button.CheckedChanged += OnCheckBoxClicked;
        }
      }
    }
    
    /// <summary>
    /// Writes the selected internal names to the writer and calls DisplayToData. ViewModelChanged
    /// and the control handlers are unhooked meanwhile, so the resulting notifications do not
    /// re-enter. Buttons and checkboxes then reflect the new selection.
    /// </summary>
    private void SelectionToModel(IEnumerable<string> items)
    {
      UnRegisterControlEvents();

      // Update data model.
      var write_item = m_view_model.NamedItemsWriter;

      if (null != write_item)
      {
        write_item.SetSelection(items);
        m_view_model.DisplayToData();
      }

      EnableDisableControls();
      RegisterControlEvents();
    }

    /// <summary>
    /// Runs the first command with the given id under the filter and returns whether one ran. For a
    /// delete in thumbnail mode it first looks up the selected thumb's row and column. The thumb
    /// view receives focus afterwards in either mode.
    /// </summary>
    private bool ExecuteCommand(uint idCmd, NamedItems.CommandFilters f)
    {
      int save_row = -1;
      int save_col = -1;

      // Manipulate new selection.
      if (idCmd.Equals(CmdIdDelete) && !ListMode())
      {
        foreach (Thumb thumb in m_thumbs.Items)
        {
          if (thumb.Selected)
          {
            save_row = thumb.RowIndex;
            save_col = thumb.ColumnIndex;
          }
        }
      }
      
      // Execute command.
      var rc = RunCommand(idCmd, f);

      m_thumbs.Focus();
      
      return rc;
    }

    /// <summary>
    /// Public entry point for toolbar command ids, using the None filter like the command buttons.
    /// </summary>
    public bool ExecuteToolbarCommand(uint idCmd)
    {
      return ExecuteCommand(idCmd, NamedItems.CommandFilters.None);
    }
    
    /// <summary>
    /// Maps the reader's selected internal names to row indexes by comparing them with each row's
    /// Tag, replaces the tree selection, and scrolls to the first selected row. Example: rows
    /// tagged A, B, C with selection {C, A} give rows [0, 2] and scroll to row 0.
    /// </summary>
    private void SelectTreeItems()
    {
      var named_items = DataForRead;
      if (null == named_items)
        return;

      // Put selected rows into collection.
      var sel_names = named_items.GetSelection();

      var rows = new List<int>();
      var store = (TreeGridItemCollection)m_tree.DataStore;
      for (var i = 0; i < store.Count; i++)
      {
        var item = (NamedItemElement)store[i];
        var item_name = (string)item.Tag;
        foreach (string t in sel_names)
        {
          if (t == item_name)
          {
            rows.Add(i);
            break;
          }
        }
      }
      m_tree.UnselectAll();
      m_tree.SelectedRows = rows.ToArray();
      if (rows.Count > 0)
      {
        m_tree.ScrollToRow(rows[0]);
      }
    }

    /// <summary>
    /// Only sets Selected on matching thumbs, which UpdateThumbList has just rebuilt unselected. It
    /// scrolls to the row of the last match in item order.
    /// </summary>
    private void SelectThumbItems()
    {
      // Put selected rows into collection.
      var named_items = DataForRead;
      if (null == named_items)
        return;

      int row = -1;
      var sel_names = named_items.GetSelection();
      for (int i = 0; i < m_thumbs.Items.Count; i++)
      {
        foreach (var name in sel_names)
        {
          if (name == ((Thumb)m_thumbs.Items[i]).Tag)
          {
            ((Thumb)m_thumbs.Items[i]).Selected = true;
            row = ((Thumb)m_thumbs.Items[i]).RowIndex;
          }
        }
      }

      if (row >= 0)
        m_thumbs.ScrollToRow = row;
    }


    /// <summary>
    /// The first display happens here; control events and the theme subscription follow and are
    /// removed again in OnUnLoad.
    /// </summary>
    private void OnLoadComplete(object sender, EventArgs e)
    {
      if (m_view_model != null)
        DisplayData(false);

      RegisterControlEvents();
      ThemeSettings.ThemeChanged += OnThemeChanged;
    }

    /// <summary>
    /// Only the theme subscription and the control events are removed; the timers and the view
    /// model remain until Dispose.
    /// </summary>
    private void OnUnLoad(object sender, EventArgs e)
    {
      // Must relase event hooks to avoid getting unnecessary callbacks.
      ThemeSettings.ThemeChanged -= OnThemeChanged;
      UnRegisterControlEvents();
    }


    /// <summary>
    /// Refreshes command button images and the empty-label background, since both depend on the
    /// theme.
    /// </summary>
    private void OnThemeChanged(object sender, EventArgs e)
    {
      UpdateCmdButtons();
      if (m_label_empty_list_with_border != null)
        m_label_empty_list_with_border.BackgroundColor = ThemeSettings.Content.List.Enabled.Background;
    }

    /// <summary>
    /// Hooks view model PropertyChanged plus the mouse, selection, edit, key, rename and
    /// context-menu handlers on both views and the empty label. This happens once per change of
    /// m_control_hook.
    /// </summary>
    private void RegisterControlEvents()
    {
      if (!m_control_hook)
      {
        if (m_view_model != null)
          m_view_model.PropertyChanged += ViewModelChanged;
        if (m_tree != null)
        {
          m_tree.MouseUp += OnMouseUp;
          m_tree.MouseDown += OnMouseDown;
          m_tree.MouseDoubleClick += OnMouseDoubleClick;
          m_tree.SelectedItemsChanged += OnListItemSelectionChanged;
          m_tree.CellEdited += CellEdited;
          m_tree.CellEditing += CellEditing;
          m_tree.ColumnHeaderClick += OnColumnHeaderClicked;
          m_tree.KeyDown += OnKeyPressed;
        }
        if (m_thumbs != null)
        {
          m_thumbs.MouseUp += OnMouseUp;
          m_thumbs.MouseDown += OnMouseDown;
          m_thumbs.MouseDoubleClick += OnMouseDoubleClick;
          m_thumbs.OnSelectionChangedEvent += OnThumbSelectionChangedEvent;
          m_thumbs.OnThumbContextMenuEvent += OnThumbContextMenuEvent;
          m_thumbs.OnItemRenamedEvent += OnThumbItemRenamedEvent;
          m_thumbs.OnItemRenamingEvent += OnThumbItemRenamingEvent;
          m_thumbs.OnDeleteKey += OnDeleteKeyPressed;
        }
        if (m_label_empty_list != null)
        {
          m_label_empty_list.MouseUp += OnMouseUp;
          m_label_empty_list.MouseDown += OnMouseDown;
        }
        m_control_hook = true;
      }
    }

    private void UnRegisterControlEvents()
    {
      if (m_control_hook)
      {
        if (m_view_model != null)
          m_view_model.PropertyChanged -= ViewModelChanged;
        if (m_tree != null)
        {
          m_tree.MouseUp -= OnMouseUp;
          m_tree.MouseDown -= OnMouseDown;
          m_tree.MouseDoubleClick -= OnMouseDoubleClick;
          m_tree.SelectedItemsChanged -= OnListItemSelectionChanged;
          m_tree.CellEdited -= CellEdited;
          m_tree.CellEditing -= CellEditing;
          m_tree.ColumnHeaderClick -= OnColumnHeaderClicked;
          m_tree.KeyDown -= OnKeyPressed;
        }
        if (m_thumbs != null)
        {
          m_thumbs.MouseUp -= OnMouseUp;
          m_thumbs.MouseDown -= OnMouseDown;
          m_thumbs.MouseDoubleClick -= OnMouseDoubleClick;
          m_thumbs.OnSelectionChangedEvent -= OnThumbSelectionChangedEvent;
          m_thumbs.OnThumbContextMenuEvent -= OnThumbContextMenuEvent;
          m_thumbs.OnItemRenamedEvent -= OnThumbItemRenamedEvent;
          m_thumbs.OnItemRenamingEvent -= OnThumbItemRenamingEvent;
          m_thumbs.OnDeleteKey -= OnDeleteKeyPressed;
        }
        if (m_label_empty_list != null)
        {
          m_label_empty_list.MouseUp -= OnMouseUp;
          m_label_empty_list.MouseDown -= OnMouseDown;
        }
        m_control_hook = false;
      }
    }

    #region IPanel and IRhinoDocObserver implementation

    /// <summary>
    /// Built from typeof(NamedItemsPanel) rather than the runtime type, so every derived panel
    /// returns the same value.
    /// </summary>
    public static Guid PanelId
    {
      get { return typeof(NamedItemsPanel).GUID; }
    }
    
    public void RhinoDocClosed(RhinoDocObserverArgs e)
    {
    }

    /// <summary>
    /// A change of the active document triggers an immediate full refresh when a view model exists.
    /// </summary>
    public void ActiveRhinoDocChanged(RhinoDocObserverArgs e)
    {
      if (null != m_view_model)
        DisplayData(false);
    }

    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);
    }

    protected override void OnShown(EventArgs e)
    {
      base.OnShown(e);
    }

    protected override void OnUnLoad(EventArgs e)
    {
      base.OnUnLoad(e);
    }

    /// <summary>
    /// Only on a hidden-to-shown change does it notify the reader, hook the panel's and the view
    /// model's events, and refresh. The flag is set even when there is no view model.
    /// </summary>
    void IPanel.PanelShown(uint documentSerialNumber, ShowPanelReason reason)
    {
      if (null != m_view_model)
      {
        if (!m_panel_shown)
        {
          m_view_model.NamedItemsReader?.PanelShown();
          RegisterControlEvents();
          m_view_model.RegisterControlEvents();
          DisplayData(false);
        }
      }
      m_panel_shown = true;
    }

    /// <summary>
    /// On a shown-to-hidden change it notifies the reader, resets the thumb tooltips and unhooks
    /// both sets of events.
    /// </summary>
    void IPanel.PanelHidden(uint documentSerialNumber, ShowPanelReason reason)
    {
      if (null != m_view_model)
      {
        if (m_panel_shown)
        {
          m_view_model.NamedItemsReader?.PanelHidden();

          if(m_thumbs != null)
            m_thumbs.ResetToolTips();

          UnRegisterControlEvents();
          m_view_model.UnRegisterControlEvents();
        }
      }
      m_panel_shown = false;
    }

    /// <summary>
    /// Unhooks the panel's and the view model's events if the panel was shown, without notifying
    /// the reader.
    /// </summary>
    void IPanel.PanelClosing(uint documentSerialNumber, bool onCloseDocument)
    {
      if (null != m_view_model)
      {
        if (m_panel_shown)
        {
          UnRegisterControlEvents();
          m_view_model.UnRegisterControlEvents();
        }
      }
      m_panel_shown = false;
    }

    #endregion

    #region Events

    /// <summary>
    /// Looks the command up by the button's id. A command without sub-commands runs directly.
    /// Otherwise a popup menu is built from its sub-commands, with check states computed against
    /// the current selection.
    /// </summary>
    private void OnCmdButtonClicked(object sender, EventArgs e)
    {
      var named_items = DataForRead;
      if (null == named_items)
        return;

      var button = sender as ImageButton;
      uint idButton = (uint)button.Tag;

      var cmd = named_items.GetCommands(NamedItems.CommandFilters.None, true).Find(idButton);
      if (null == cmd)
        return;

      // Gather current selection as a set of values.
      var selection = new List<string> { };
      selection.AddRange(named_items.GetSelection());

      // Create popup menu with subitems. There is no exection event so create one.
      var sub_cmds = cmd.GetSubCommands();
      if (null == sub_cmds || sub_cmds.Count() <= 0)
      {
        ExecuteCommand(idButton, NamedItems.CommandFilters.None);
        return;
      }

      // Create the main context menu.
      var context_menu = new ContextMenu();

      // Add sub menu items.
      for (int i = 0; i < sub_cmds.Count(); i++)
      {
        var sub_cmd = sub_cmds.At(i);
        AddCmdToMenu(context_menu.Items, sub_cmd, selection);
      }
      
      // ContextMenu is assigned only while the popup is shown and is cleared right after;
      // CellEditing cancels edits while the property is non-null.
      this.ContextMenu = context_menu;
      this.ContextMenu.Show(this);
      this.ContextMenu = null;
    }

    /// <summary>
    /// Uses the Option filter, so the id is looked up among the option commands that created the
    /// checkboxes.
    /// </summary>
    private void OnCheckBoxClicked(object sender, EventArgs e)
    {
      var check_box = (CheckBox)sender;
      uint id = (uint)check_box.Tag;
      ExecuteCommand(id, NamedItems.CommandFilters.Option);
    }
    
    /// <summary>
    /// An "UpdateCmdButtons" notification refreshes only the buttons; any other property causes a
    /// full refresh.
    /// </summary>
    private void ViewModelChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName.CompareTo("UpdateCmdButtons") == 0)
        UpdateCmdButtons();
      else
        DisplayData(false);
    }

    /// <summary>
    /// Primary button only. Starts the default-command timer unless a run is already pending, so a
    /// second double click within 0.1 s is dropped. In list mode on Windows the event is marked
    /// handled.
    /// </summary>
    private void OnMouseDoubleClick(object sender, MouseEventArgs e)
    {
      if (e.Buttons != MouseButtons.Primary) 
        return;

      if (m_timer_run_def_cmd.Started)
        return;

      m_timer_run_def_cmd.Start();
      
      if (ListMode() && HostUtils.RunningOnWindows)
        e.Handled = true;
    }

    /// <summary>
    /// Stores the press point in screen coordinates for the drag threshold. A right press also
    /// clears the right-drag flag and, on Windows, is marked handled.
    /// </summary>
    private void OnMouseDown(object sender, MouseEventArgs e)
    {
      var c = sender as Control;
      var pt = c.PointToScreen(e.Location);
      m_start_drag_location = new PointF(pt.X, pt.Y);

      if (e.Buttons != MouseButtons.Alternate)
        return;
      
      m_right_drag_started = false;

      if (HostUtils.RunningOnWindows)
        e.Handled = true;
    }

    /// <summary>
    /// Clears the drag start point. On a right button release, if the press turned into a right
    /// drag, only the flag is reset; otherwise the context menu opens.
    /// </summary>
    private void OnMouseUp(object sender, MouseEventArgs e)
    {
      m_start_drag_location = PointF.Empty;

      if (e.Buttons != MouseButtons.Alternate)
        return;
      
      if (m_right_drag_started)
      {
        m_right_drag_started = false;
        return;
      }
      
      OnContextMenu();
    }

    /// <summary>
    /// Keys are ignored while a cell is being edited, so Delete edits text there. Windows reacts to
    /// Delete; macOS to Delete or Backspace.
    /// </summary>
    private void OnKeyPressed(object sender, KeyEventArgs e)
    {
      if (m_tree.IsEditing)
        return;

      if (HostUtils.RunningOnWindows && Keys.Delete == e.Key)
      {
        e.Handled = true;
        OnDeleteKeyPressed(sender, e);
      }

      if (HostUtils.RunningOnOSX)
      {
        if (Keys.Delete == e.Key || Keys.Backspace == e.Key)
        {
          e.Handled = true;
          OnDeleteKeyPressed(sender, e);
        }
      }
    }

    /// <summary>
    /// Lets the writer handle the delete key, then commits the named-item provider so the change
    /// reaches the data.
    /// </summary>
    private void OnDeleteKeyPressed(object sender, EventArgs e)
    {
      var named_items = m_view_model.NamedItemsWriter;

      // Execute RdkSdk virtual function.
      if (null != named_items)
      {
        named_items.OnDeleteKey();

        // Ensure data model has been committed. Maybe it already has.
        m_view_model.Commit(ProviderIds.NamedItem);
      }
    }

    //Menu icons must be disabled only when hw acceleration has been disabled or the viewport is not available.
    private Image MenuImage(NamedItemCommand cmd)
    {
      // Disabled commands prefer the disabled SVG and fall back to the normal one. A command with
      // no SVG at all gets its native image at m_system_image_size, while SVG icons are looked up
      // at 16x16.
      string icon_id;

      if (!cmd.Enabled)
        icon_id = cmd.SvgResourceIdDisabled() ?? cmd.SvgResourceId();
      else
        icon_id = cmd.SvgResourceId();

      if (null != icon_id)
        return Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(icon_id, new Size(m_menu_image_size, m_menu_image_size));

      return cmd.Image(m_system_image_size).ToEto();
    }

    /// <summary>
    /// Adds a command to a menu collection recursively. A command with sub-commands becomes a
    /// submenu filled depth-first. A leaf becomes a clickable item whose kind depends on its image
    /// and state. A separator follows when the command asks for one.
    /// </summary>
    void AddCmdToMenu(MenuItemCollection menu, NamedItemCommand cmd, List<string> sel)
    {
      // Create drop down menu item.
      var sub_cmds = cmd.GetSubCommands();
      if (null != sub_cmds && sub_cmds.Count() > 0)
      {
        var cmd_button = new ButtonMenuItem
        {
          Text = cmd.MenuString(),
          Image = MenuImage(cmd)
        };

        menu.Add(cmd_button);
        int array_count = sub_cmds.Count();
        for (int i = 0; i < array_count; i++)
          AddCmdToMenu(cmd_button.Items, sub_cmds.At(i), sel);
      }
      else
      {
        // Create command menu item.
        MenuItem item = null;
        var state = cmd.GetState(sel);
        bool is_checked = (NamedItemCommand.States.Checked == state);
        var image = MenuImage(cmd);
        // An image always gives a plain ButtonMenuItem, so check or radio state is not shown for
        // commands with icons. Without an image, state None gives a plain item, IsRadio a radio
        // item, and anything else a check item that is checked when the state is Checked.
        if (null != image)
        {
          item = new ButtonMenuItem{ Image = image };
        }
        else if (NamedItemCommand.States.None == state)
        {
          item = new ButtonMenuItem();
        }
        else if (cmd.IsRadio)
        {
          item = new RadioMenuItem { Checked = is_checked };
        }
        else
        {
          item = new CheckMenuItem { Checked = is_checked };
        }
        item.Text = cmd.MenuString();
        item.Enabled = cmd.Enabled;
        // Tag carries the command id; OnMenuItemClick runs it with the Context filter.
        item.Tag = cmd.Id;
        item.Click += OnMenuItemClick;
        menu.Add(item);
      }

      // Add optional separator.
      if (cmd.MenuSeparatorAfter)
        menu.AddSeparator();
    }

    private void OnMenuItemClick(object sender, EventArgs e)
    {
      var item = sender as MenuItem;
      if (null != item)
      {
        uint id = Convert.ToUInt32(item.Tag);
        ExecuteCommand(id, NamedItems.CommandFilters.Context);
      }
    }

    /// <summary>
    /// Collects the internal names from the Tags of the selected rows and writes them to the model.
    /// </summary>
    private void OnListItemSelectionChanged(object sender, EventArgs e)
    {
      var selection = new List<string>();
      foreach (NamedItemElement item in m_tree.SelectedItems)
      {
        selection.Add((string)item.Tag);
      }

      SelectionToModel(selection);
    }

    /// <summary>
    /// Toggles the writer's sort mode and commits the named-item provider.
    /// </summary>
    private void OnColumnHeaderClicked(object sender, EventArgs e)
    {
      // Update named_item model.
      var write_item = m_view_model.NamedItemsWriter;
      
      if (null != write_item)
      {
        write_item.ToggleSortMode();
        m_view_model.Commit(ProviderIds.NamedItem);
      }
    }
    
    private void OnThumbSelectionChangedEvent(object sender, EventArgs e)
    {
      var selection = new List<string>();
      foreach (Thumb thumb in m_thumbs.Items)
      {
        if (thumb.Selected)
          selection.Add(thumb.Tag);
      }

      SelectionToModel(selection);
    }

    private void OnThumbContextMenuEvent(object sender, EventArgs e)
    {
      OnContextMenu();
    }

    /// <summary>
    /// After a real rename, the selection is rebuilt from the selected thumbs' Tags plus the new
    /// name and pushed to the model; the view is then rebuilt with events unhooked in every case.
    /// </summary>
    private void OnThumbItemRenamedEvent(object sender, ThumbView.ItemRenamedEventArgs e)
    {
      UnRegisterControlEvents();

      // Renaming material.
      if (e.old_name.CompareTo(e.new_name) != 0)
      {
        RenameItem(e.old_name, e.new_name);

        // Update selection.
        var selection = new List<string>();

        foreach (Thumb thumb in m_thumbs.Items)
        {
          if (thumb.Selected)
            selection.Add(thumb.Tag);
        }

        selection.Add(e.new_name);
        SelectionToModel(selection);
      }
      DisplayData(false);
      RegisterControlEvents();
    }

    /// <summary>
    /// Editing starts from the internal name rather than the display name shown as the title.
    /// </summary>
    private void OnThumbItemRenamingEvent(object sender, ThumbView.ItemRenamedEventArgs e)
    {
      e.thumb.Title = e.thumb.Tag;
    }

    private void OnContextMenu()
    {
      var menu = new ContextMenu();
      CreateContextMenu(menu);
      this.ContextMenu = menu;
      this.ContextMenu.Show(this);
      this.ContextMenu = null;
    }

    /// <summary>
    /// isWin is passed as GetCommands' second argument. On Windows, commands that need a selection
    /// are skipped when nothing is selected; other platforms add every Context command returned.
    /// </summary>
    private void CreateContextMenu(ContextMenu menu)
    {
      var named_items = DataForRead;

      if (null == named_items)
        return;

      // Gather current selection as a set of values.
      var selection = new List<string> { };
      selection.AddRange(named_items.GetSelection());

      // Add all the commands.
      bool have_selection = selection.Count > 0;

      //Only mac ctx menu are filtered out.
      bool isWin = HostUtils.RunningOnWindows;

      var context_array = named_items.GetCommands(NamedItems.CommandFilters.Context, isWin);
      int nContextCount = context_array.Count();
      for (int i = 0; i < nContextCount; i++)
      {
        var cmd = context_array.At(i);
        var needs_selection = cmd.NeedsSelection;
        if (HostUtils.RunningOnWindows)
        {
          if (!needs_selection || have_selection)
          {
            AddCmdToMenu(menu.Items, cmd, selection);
          }
        }
        else
        {
          AddCmdToMenu(menu.Items, cmd, selection);
        }
      }
    }

    /// <summary>
    /// Searches the top-level commands of the filter in order, each one depth-first, and stops at
    /// the first execution. Returns false when there is no reader or no command has the id.
    /// </summary>
    private bool RunCommand(uint idCmd, NamedItems.CommandFilters cf)
    {
      var named_items = m_view_model.NamedItemsReader;

      if (null == named_items)
        return false;

      // Execute using filter.
      var cmd_array = named_items.GetCommands(cf, true);
      int array_count = cmd_array.Count();
      for (int i = 0; i < array_count; i++)
      {
        if (RunCommand(cmd_array.At(i), idCmd))
          return true;
      }

      return false;
    }

    /// <summary>
    /// A match executes and returns Execute's result; on success with the reader's Renaming flag
    /// set, editing is opened through DisplayRenameIfNeeded. Otherwise the children are searched,
    /// and a match found below gives the tree focus in list mode.
    /// </summary>
    private bool RunCommand(NamedItemCommand cmd, uint idCmd)
    {
      if (idCmd == cmd.Id)
      {
        bool rc = cmd.Execute();
        if (rc)
        {
          // Sigh. We have to special case renaming since the C++ code has no way to trigger interface
          // elements to go into edit mode...
          var named_items = DataForRead;
          if (null != named_items)
          {
            if (named_items.Renaming)
            {
              DisplayRenameIfNeeded();
              return rc;
            }
          }
        }
        return rc;
      }

      // Not the command we're looking for. Process sub commands.
      var cmd_array = cmd.GetSubCommands();
      if (null == cmd_array || cmd_array.Count() <= 0)
        return false;

      int array_count = cmd_array.Count();
      for (int i = 0; i < array_count; i++)
      {
        if (RunCommand(cmd_array.At(i), idCmd))
        {
          if (ListMode() && null != m_tree)
            m_tree.Focus();
          return true;
        }
      }

      return false;
    }
    #endregion

    #region Edit Handling

    /// <summary>
    /// True between CellEditing accepting an edit and CellEdited; it also makes the re-entrant
    /// CellEditing call return when CellEditing restarts the edit itself.
    /// </summary>
    bool m_editing;
    /// <summary>
    /// Cancels the edit when a context menu is set on the panel or no usable row exists.
    /// </summary>
    private void CellEditing(object sender, GridViewCellEventArgs e)
    {
      if (m_editing)
        return;
      
      m_editing = true;

      if(null != this.ContextMenu)
      {
        m_editing = false;
        m_tree.CancelEdit();
        return;
      }

      // Begin Editing seems to hands us a bogus row so use selected row if we can.
      var edit_row = e.Row >= 0 ? e.Row : m_tree.SelectedRow >= 0 ? m_tree.SelectedRow : -1;
      // The row is e.Row if it is 0 or more, else the selected row, else the edit is cancelled.
      // Example: e.Row -1 with row 4 selected edits row 4.
      if (edit_row < 0)
      {
        m_editing = false;
        m_tree.CancelEdit();
        return;
      }
      
      var item = e.Item as NamedItemElement;
      var old_name = item.Tag as string;

      // When the cell shows a display name that differs from the internal name in Tag, the edit is
      // cancelled, the cell text is swapped to the internal name and editing is restarted, so the
      // user edits the internal name.
      if (old_name.CompareTo(item.Name) != 0)
      {
        m_editing = false;
        m_tree.CancelEdit();

        // Swap name back to original.
        item.Name = old_name;
        m_tree.ReloadItem(item);

        // Finally, start editing again.
        m_editing = true;
        m_tree.BeginEdit(edit_row, e.Column);
      }
    }

    /// <summary>
    /// Ignores ends with no matching CellEditing or with a negative column. A changed name goes to
    /// RenameItem; on success the row's Tag becomes the new name before the selection is pushed, so
    /// the model receives the new internal name. A full refresh and tree focus follow.
    /// </summary>
    private void CellEdited(object sender, GridViewCellEventArgs e)
    {
      if (!m_editing || e.Column < 0)
      {
        m_editing = false;
        return;
      }
      
      m_editing = false;
      UnRegisterControlEvents();
      
      var item = e.Item as NamedItemElement;
      var old_name = item.Tag as string;

      if ( (old_name.CompareTo(item.Name) != 0) && RenameItem(old_name, item.Name))
      {
        item.Tag = item.Name;
        // Update selection.
        var selection = new List<string>();
        foreach (NamedItemElement sel in m_tree.SelectedItems)
        {
          selection.Add((string)sel.Tag);
        }
        SelectionToModel(selection);
      }
      DisplayData(false);
      RegisterControlEvents();
      // Return focus to sender.
      if (null != m_tree)
      {
        m_tree.Focus();
      }
    }

    /// <summary>
    /// Runs inside an undo helper titled "Named Item Changed". Success syncs the display to the
    /// data; failure discards pending named-item changes. Returns false without renaming when there
    /// is no writer.
    /// </summary>
    private bool RenameItem(string old_name, string new_name)
    {
      using (m_view_model.NewUndoHelper("Named Item Changed"))
      {
        var named_item_writer = m_view_model.NamedItemsWriter;
        if (null == named_item_writer)
          return false;

        var rc = named_item_writer.Rename(old_name, new_name);
        if (rc)
        {
          m_view_model.DisplayToData();
        }
        else
        {
          m_view_model.Discard(ProviderIds.NamedItem);
        }
        return rc;
      }
    }
    #endregion Edit Handling

    #region NamedViewPropertiesDlg

    /// <summary>
    /// Edits a ViewInfo wrapped around the native view pointer. Changes to the steppers and the
    /// projection drop-down go straight into the viewport, and a 0.1 s timer then refreshes every
    /// field so derived values such as distance and rotation follow. The name is applied only on
    /// OK.
    /// </summary>
    public class NamedViewPropertiesDlg : RdkDialog
    {
      readonly ViewInfo m_view;

      TextBox m_name;
      DropDown m_projection;

      NumericStepper m_lens_length;
      NumericStepper m_rotation;

      NumericStepper m_location_x;
      NumericStepper m_location_y;
      NumericStepper m_location_z;

      NumericStepper m_target_x;
      NumericStepper m_target_y;
      NumericStepper m_target_z;

      NumericStepper m_distance_to_target;

      bool m_events_enabled;
      readonly UITimer m_timer_lazy_update;

      public NamedViewPropertiesDlg(uint doc_serial, IntPtr pView)
      {
        m_view = new ViewInfo(pView, true);
        m_view.Viewport.ApplyConstCast();
        RhinoDoc doc = RhinoDoc.FromRuntimeSerialNumber(doc_serial);
        var nv = doc.NamedViews.FindByName(m_view.Name);
        WindowState = Eto.Forms.WindowState.Normal;
        Title = Localization.LocalizeString("Named View Properties", 1342);
        Resizable = true;
        Result = false;
        MinimumSize = new Size(200, 200);

        InitializeControls();
        InitializeLayout();
        AbortButton.Click += OnCancelClick;
        DefaultButton.Click += OnOkClick;

        LoadComplete += OnLoadComplete;
        UnLoad += OnUnLoad;
        m_timer_lazy_update = new UITimer { Interval = 0.1 };
        m_timer_lazy_update.Elapsed += OnTimerLazyUpdate;
      }

      void InitializeControls()
      {
        // The default button reads OK on Windows and Apply elsewhere; InitializeLayout also swaps
        // the order of the two buttons by platform.
        DefaultButton = new Eto.Forms.Button{ Text = HostUtils.RunningOnWindows ? Localization.LocalizeString("OK", 1343) : Localization.LocalizeString("Apply", 1348) };
        AbortButton = new Eto.Forms.Button{ Text = Localization.LocalizeString("Cancel", 1428) };
        m_name = new TextBox{ Text = m_view.Name };
        m_projection = new DropDown
        {
          Items =
          {
            Localization.LocalizeString("Parallel", 1434),
            Localization.LocalizeString("Perspective", 1435),
            Localization.LocalizeString("Two Point Perspective", 1436)
          }
        };

        // Lens length has a minimum of 0.05 and rotation is limited to ±360 degrees with one
        // decimal; coordinates and distance show three decimals.
        m_lens_length = new NumericStepper { MinValue = 0.05, DecimalPlaces = 1 };
        m_rotation = new NumericStepper { MinValue = -360, MaxValue = 360, DecimalPlaces = 1 };
        m_location_x = new NumericStepper { DecimalPlaces = 3 };
        m_location_y = new NumericStepper { DecimalPlaces = 3 };
        m_location_z = new NumericStepper { DecimalPlaces = 3 };
        m_target_x = new NumericStepper { DecimalPlaces = 3 };
        m_target_y = new NumericStepper { DecimalPlaces = 3 };
        m_target_z = new NumericStepper { DecimalPlaces = 3 };
        m_distance_to_target = new NumericStepper { DecimalPlaces = 3 };
      }

      void OnLoadComplete(object sender, EventArgs e)
      {
        DisplayData();
        EnableDisableControls();
        RegisterControlEvents();
      }
      void OnUnLoad(object sender, EventArgs e) { }

      /// <summary>
      /// The name box is not hooked, so typing a name changes nothing until OK is pressed.
      /// </summary>
      void RegisterControlEvents()
      {
        if (!m_events_enabled)
        {
          m_projection.SelectedIndexChanged += OnProjectionChanged;
          m_lens_length.ValueChanged += OnValueChanged;
          m_location_x.ValueChanged += OnValueChanged;
          m_location_y.ValueChanged += OnValueChanged;
          m_location_z.ValueChanged += OnValueChanged;
          m_target_x.ValueChanged += OnValueChanged;
          m_target_y.ValueChanged += OnValueChanged;
          m_target_z.ValueChanged += OnValueChanged;
          m_distance_to_target.ValueChanged += OnValueChanged;
          m_rotation.ValueChanged += OnValueChanged;
          m_events_enabled = true;
        }
      }

      void UnRegisterControlEvents()
      {
        if (m_events_enabled)
        {
          m_projection.SelectedIndexChanged -= OnProjectionChanged;
          m_lens_length.ValueChanged -= OnValueChanged;
          m_location_x.ValueChanged -= OnValueChanged;
          m_location_y.ValueChanged -= OnValueChanged;
          m_location_z.ValueChanged -= OnValueChanged;
          m_target_x.ValueChanged -= OnValueChanged;
          m_target_y.ValueChanged -= OnValueChanged;
          m_target_z.ValueChanged -= OnValueChanged;
          m_distance_to_target.ValueChanged -= OnValueChanged;
          m_rotation.ValueChanged -= OnValueChanged;
          m_events_enabled = false;
        }
      }

      /// <summary>
      /// Rotation is the angle computed from the camera direction and up vector, converted to
      /// degrees. Distance is the camera-to-target length; for example, camera (0,0,0) and target
      /// (3,4,0) show 5. Events are unhooked so filling the steppers does not call OnValueChanged.
      /// </summary>
      void DisplayData()
      {
        UnRegisterControlEvents();

        m_lens_length.Value = m_view.Viewport.Camera35mmLensLength;
        m_rotation.Value = RadiansToDegrees(ViewportInfo.CalculateCameraRotationAngle(m_view.Viewport.CameraDirection, m_view.Viewport.CameraUp));

        Point3d pt_camera = m_view.Viewport.CameraLocation;
        m_location_x.Value = pt_camera.X;
        m_location_y.Value = pt_camera.Y;
        m_location_z.Value = pt_camera.Z;

        Point3d pt_target = m_view.Viewport.TargetPoint;
        m_target_x.Value = pt_target.X;
        m_target_y.Value = pt_target.Y;
        m_target_z.Value = pt_target.Z;

        var direction = pt_target - pt_camera;
        var len = direction.Length;
        m_distance_to_target.Value = len;

        // Two-point perspective is tested before plain perspective. If no projection matches, the
        // drop-down keeps its previous selection.
        int projection_setting = -1;
        if (m_view.Viewport.IsTwoPointPerspectiveProjection)
          projection_setting = 2;
        else if (m_view.Viewport.IsPerspectiveProjection)
          projection_setting = 1;
        else if (m_view.Viewport.IsParallelProjection)
          projection_setting = 0;

        if (projection_setting >= 0)
          m_projection.SelectedIndex = projection_setting;

        RegisterControlEvents();
      }

      void EnableDisableControls()
      {
        m_lens_length.Enabled = !m_view.Viewport.IsParallelProjection;
      }

      /// <summary>
      /// The target distance is read before the projection changes and reused for the new one.
      /// Perspective modes receive 50.0 as the lens length, and two-point perspective keeps the
      /// current up vector. All fields are then reloaded at once.
      /// </summary>
      void OnProjectionChanged(object sender, EventArgs e)
      {
        double distance_to_target = m_view.Viewport.TargetDistance(true);

        int projection_setting = m_projection.SelectedIndex;
        if (0 == projection_setting)
          m_view.Viewport.ChangeToParallelProjection(true);
        else if (1 == projection_setting)
          m_view.Viewport.ChangeToPerspectiveProjection(distance_to_target, true, 50.0);
        else if (2 == projection_setting)
        {
          Vector3d camera_up = m_view.Viewport.CameraUp;
          m_view.Viewport.ChangeToTwoPointPerspectiveProjection(distance_to_target, camera_up, 50.0);
        }

        DisplayData();
        EnableDisableControls();
      }

      void InitializeLayout()
      {
        var layout1 = new TableLayout { Padding = RhinoLayout.Padding(RhinoLayout.PaddingType.Medium), Spacing = RhinoLayout.Spacing(RhinoLayout.SpacingType.Medium), Rows = { new TableRow(new TableCell(new Eto.Forms.Label { Text = Localization.LocalizeString("View name", 1437) }, true), new TableCell(m_name, true)), new TableRow(new TableCell(new Eto.Forms.Label { Text = Localization.LocalizeString("Projection", 1438) }, true), new TableCell(m_projection, true)), new TableRow(new TableCell(new Eto.Forms.Label{ Text = Localization.LocalizeString("Lens Length", 1439) }, true), new TableCell(m_lens_length, true)), 
        new TableRow(new TableCell(new Eto.Forms.Label{ Text = Localization.LocalizeString("Rotation", 1440) }, true), new TableCell(m_rotation, true)) } };
        var layout2 = new TableLayout { Padding = RhinoLayout.Padding(RhinoLayout.PaddingType.Medium), Spacing = RhinoLayout.Spacing(RhinoLayout.SpacingType.Medium), Rows = { new TableRow(new TableCell(new Eto.Forms.Label{ Text = Localization.LocalizeString("X Location", 1441) }, true), new TableCell(m_location_x, true)), new TableRow(new TableCell(new Eto.Forms.Label{ Text = Localization.LocalizeString("Y Location", 1442) }, true), new TableCell(m_location_y, true)), new TableRow(new TableCell(new Eto.Forms.Label{ Text = Localization.LocalizeString("Z Location", 1443) }, true), new TableCell(m_location_z, true)) } };
        var layout3 = new TableLayout { Padding = RhinoLayout.Padding(RhinoLayout.PaddingType.Medium), Spacing = RhinoLayout.Spacing(RhinoLayout.SpacingType.Medium), Rows = { new TableRow(new TableCell(new Eto.Forms.Label{ Text = Localization.LocalizeString("X Target", 1444) }, true), new TableCell(m_target_x, true)), new TableRow(new TableCell(new Eto.Forms.Label{ Text = Localization.LocalizeString("Y Target", 1445) }, true), new TableCell(m_target_y, true)), new TableRow(new TableCell(new Eto.Forms.Label{ Text = Localization.LocalizeString("Z Target", 1446) }, true), new TableCell(m_target_z, true)), 
        new TableRow(new TableCell(new Eto.Forms.Label{ Text = Localization.LocalizeString("Dist. To Target", 1447) }, true), new TableCell(m_distance_to_target, true)) } };

        var button_layout = new TableLayout { Spacing = new Size(5, 5) };
        if (HostUtils.RunningOnWindows)
        {
          button_layout.Rows.Add(new TableRow(new TableCell(null, true), DefaultButton, AbortButton));
        }
        else
        {
          button_layout.Rows.Add(new TableRow(new TableCell(null, true), AbortButton, DefaultButton));
        }
        var dialog_main = new RhinoDialogTableLayout(false)
        {
          Rows = 
          {
            new TableRow(new PanelSeparator(Localization.LocalizeString("General", 1448)) ),
            new TableRow(layout1 ),
            new TableRow(new PanelSeparator(Localization.LocalizeString("Location", 1449))),
            new TableRow(layout2),
            new TableRow(new PanelSeparator(Localization.LocalizeString("Target", 1450))),
            new TableRow(layout3),
            new TableRow(new TableCell(null, false)){ScaleHeight = true},
            new TableRow(button_layout),
          }
        };

        this.UseRhinoStyle();
        this.Content = dialog_main;
      }

      /// <summary>
      /// Every change rewrites the lens length from its stepper unless the view is parallel.
      /// Location steppers move the camera, the distance stepper slides the target along the
      /// camera-to-target line, and the target steppers set the target directly. The direction is
      /// then recomputed and unitized, and rotation rebuilds the up vector.
      /// </summary>
      void OnValueChanged(object sender, EventArgs e)
      {
        bool reposition_camera = false;
        if (!m_view.Viewport.IsParallelProjection)
        {
          m_view.Viewport.Camera35mmLensLength = m_lens_length.Value;
        }

        Point3d pt_camera = m_view.Viewport.CameraLocation;
        if ((sender == m_location_x) || (sender == m_location_y) || (sender == m_location_z))
        {
          pt_camera.X = m_location_x.Value;
          pt_camera.Y = m_location_y.Value;
          pt_camera.Z = m_location_z.Value;
          reposition_camera = true;
          CleanPoint(ref pt_camera);
          m_view.Viewport.SetCameraLocation(pt_camera);
        }

        Point3d pt_target = m_view.Viewport.TargetPoint;
        if (sender == m_distance_to_target)
        {
          // Example: camera at the origin, target (0,10,0), distance set to 4; the unit direction
          // (0,1,0) times 4 puts the target at (0,4,0). A distance of 0 is raised to 1e-7, so the
          // target does not land on the camera.
          var direction = pt_target - pt_camera;
          direction.Unitize();
          direction = direction * Math.Max(1e-7, m_distance_to_target.Value);
          pt_target = pt_camera + direction;
          reposition_camera = true;
        }
        else if ((sender == m_target_x) || (sender == m_target_y) || (sender == m_target_z))
        {
          pt_target.X = m_target_x.Value;
          pt_target.Y = m_target_y.Value;
          pt_target.Z = m_target_z.Value;
          reposition_camera = true;
        }

        Vector3d camera_direction = pt_target - pt_camera;
        // When camera and target nearly coincide, the target is pushed 1e-7 along X, so the
        // direction can still be unitized.
        if (camera_direction.Length < 1e-7)
        {
          pt_target = pt_camera + new Vector3d(1e-7, 0, 0);
          camera_direction = pt_target - pt_camera;
        }
        CleanPoint(ref pt_target);
        m_view.Viewport.TargetPoint = pt_target;
        camera_direction.Unitize();
        m_view.Viewport.SetCameraDirection(camera_direction);

        if (sender == m_rotation)
        {
          double degrees = m_rotation.Value;
          Vector3d camera_up = ViewportInfo.CalculateCameraUpDirection(pt_camera, camera_direction, DegreesToRadians(degrees));
          m_view.Viewport.SetCameraUp(camera_up);
          reposition_camera = true;
        }

        if (sender == m_name && !string.IsNullOrEmpty(m_name.Text))
        {
          m_view.Name = m_name.Text;
        }

        EnableDisableControls();
        // Only camera, target, distance or rotation changes schedule a refresh; a change to the
        // lens length alone does not.
        if (reposition_camera)
          DeferredRefreshDisplay();
      }

      void DeferredRefreshDisplay()
      {
        m_timer_lazy_update.Start();
      }

      /// <summary>
      /// Stops first so each Start gives a single refresh.
      /// </summary>
      void OnTimerLazyUpdate(object sender, EventArgs e)
      {
        m_timer_lazy_update.Stop();
        DisplayData();
        EnableDisableControls();
      }

      /// <summary>
      /// An empty name leaves the view's name unchanged; the dialog closes with a true result
      /// either way.
      /// </summary>
      void OnOkClick(object sender, EventArgs e)
      {
        if (!string.IsNullOrEmpty(m_name.Text))
        {
          m_view.Name = m_name.Text;
        }
        Close(true);
      }

      void OnCancelClick(object sender, EventArgs e)
      {
        Close(false);
      }

      protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
      {
        base.OnClosing(e);
      }

      /// <summary>
      /// Example: 90 degrees gives π/2, and RadiansToDegrees turns π/2 back into 90.
      /// </summary>
      static double DegreesToRadians(double deg)
      {
        return deg * Math.PI / 180.0;
      }

      static double RadiansToDegrees(double rad)
      {
        return rad / Math.PI * 180.0;
      }

      /// <summary>
      /// Magnitudes below 1e-7 become exactly 0.0: 5e-8 turns into 0 while -2e-7 is kept.
      /// CleanPoint applies this to each coordinate before it is written to the viewport.
      /// </summary>
      static void CleanDouble(ref double d)
      {
        if (Math.Abs(d) < 1e-7)
          d = 0.0;
      }

      static void CleanPoint(ref Point3d pt)
      {
        CleanDouble(ref pt.X);
        CleanDouble(ref pt.Y);
        CleanDouble(ref pt.Z);
      }
    }
    #endregion NamedViewPropertiesDlg
  }
}
