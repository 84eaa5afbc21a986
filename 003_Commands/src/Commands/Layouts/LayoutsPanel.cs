/*
 * Shows a Rhino document's page layouts in an Eto grid and forwards every user action to a
 * LayoutsPanelViewModel taken from the document's runtime data. The constructor resolves the
 * document, gets or creates the view model, sets it as the DataContext and builds a Windows or Mac
 * layout whose buttons, menus and search box bind to it. The grid renames layouts through cell
 * editing, reorders them through its own drag and drop, and activates a page on double-click. A
 * set of bool fields tracks mouse, drag, edit and menu state across the mouse, menu and activation
 * handlers. Most commands run through Application.Instance.AsyncInvoke; moving and sorting run at
 * once.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Display;
using Rhino.Runtime;
using Rhino.UI;
using Rhino.UI.Controls;
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace Commands.Commands.Layouts
{
  /// <summary>
  /// The GuidAttribute becomes the type's GUID, which PanelId reads back, so this value identifies
  /// the panel.
  /// </summary>
  [Guid("562BDA2A-184F-4B22-9607-79D992F28557")]
  public class LayoutsPanel : Panel, IPanel, IHelp
  {
    SearchBox m_search_box;
    GridView m_grid;
    ContextMenu m_gear_menu;

    /// <summary>
    /// Distance the pointer must travel from the mouse-down point before a drag starts: 3 on macOS,
    /// 4 elsewhere.
    /// </summary>
    static int m_drag_offset = HostUtils.RunningOnOSX ? 3 : 4;
    /// <summary>
    /// Drag format key and payload in one; the drag handlers accept only data carrying this key, so
    /// only drags started by this panel are taken.
    /// </summary>
    static readonly string g_drag_type = typeof(LayoutsPanel).FullName;
    /// <summary>
    /// True only while SetActiveView runs, so OnSetActiveView can tell a view change this panel
    /// asked for from any other.
    /// </summary>
    bool m_panel_event;
    /// <summary>
    /// Where the last button press happened; null when no press is pending, which blocks drag
    /// starts after mouse-up.
    /// </summary>
    System.Nullable<PointF> m_mousedown_point;
    bool m_is_dragging;
    /// <summary>
    /// Set while the grid's context menu is open so mouse moves under the menu cannot start a drag.
    /// </summary>
    bool m_context_menu_open;
    /// <summary>
    /// Set from CellEditing to CellEdited so mouse moves while renaming do not start a drag.
    /// </summary>
    bool m_cell_editing;
    /// <summary>
    /// Set by a double-click and consumed on the following mouse-up, which performs the page
    /// activation.
    /// </summary>
    bool m_set_active_view;

    public LayoutsPanel(uint documentSerialNumber)
    {
      // If the serial number no longer maps to a document, the view model stays null and the
      // constructor builds nothing; PanelShown can try again later.
      var rhino_doc = RhinoDoc.FromRuntimeSerialNumber(documentSerialNumber);
      // GetValue looks up the view model stored on the document and creates one with the factory
      // when none is stored.
      ViewModel = rhino_doc?.RuntimeData.GetValue(typeof(LayoutsPanelViewModel), rhinoDoc => new LayoutsPanelViewModel(rhinoDoc.RuntimeSerialNumber));
      if (ViewModel == null)
        return;

      // Must come before Content is built, because the BindDataContext calls in the builders
      // resolve against this DataContext.
      DataContext = ViewModel;

      Content = HostUtils.RunningOnWindows ? CreatePanelLayoutWin() : CreatePanelLayoutMac();

      RhinoView.SetActive += OnSetActiveView;
    }

    /// <summary>
    /// Returns keyboard focus to the grid when the panel itself changed the active view, so the
    /// user keeps working in the list.
    /// </summary>
    void OnSetActiveView(object sender, ViewEventArgs e)
    {
      if (m_panel_event && m_grid != null)
      {
        m_grid.Focus();
      }
    }


    #region member variables

    public static Guid PanelId => typeof(LayoutsPanel).GUID;

    LayoutsPanelViewModel ViewModel { get; set; }

    #endregion


    #region window

    /// <summary>
    /// Windows order: button row on top, then search box, then the grid row, which is the one row
    /// that scales in height.
    /// </summary>
    TableLayout CreatePanelLayoutWin() 
    {
      var button_layout = CreateButtonLayoutWin();
      m_search_box = CreateSearchBox();
      var grid_row = CreateGridTableRow();

      var layout = new RhinoPanelTableLayout();
      layout.Rows.Add(new TableRow(new TableCell(button_layout, true)));
      layout.Rows.Add(m_search_box);
      layout.Rows.Add(grid_row);

      return layout;
    }

    /// <summary>
    /// Mac order puts the search box first and the add/remove and gear controls at the bottom.
    /// </summary>
    TableLayout CreatePanelLayoutMac()
    {
      var button_layout = CreateButtonLayoutMac();
      m_search_box = CreateSearchBox();
      var grid_row = CreateGridTableRow();

      var layout = new Rhino.UI.Controls.RhinoPanelTableLayout
      {
        Rows = { m_search_box, grid_row, button_layout }
      };

      return layout;
    }

    /// <summary>
    /// Returns null without a view model. Buttons that need a selection bind Enabled to
    /// OneItemSelected (copy, properties) or ItemsSelected (delete, move up, move down).
    /// </summary>
    StackLayout CreateButtonLayoutWin()
    {
      var vm = ViewModel;
      if (vm == null)
        return null;

      var row = new RhinoButtonRow();
      var new_button = row.AddButton(vm.NewImage, vm.NewTooltip);
      // AsyncInvoke runs the command after the click handler returns, not inside it.
      new_button.Click += (sender, e) => Application.Instance.AsyncInvoke(() => vm.CreatePageLayout());

      var copy_button = row.AddButton(vm.CopyTooltip);
      copy_button.BindDataContext(c => c.Enabled, (LayoutsPanelViewModel m) => m.OneItemSelected);
      copy_button.BindDataContext(c => c.Image, (LayoutsPanelViewModel m) => m.CopyImage);
      copy_button.Click += (sender, e) => Application.Instance.AsyncInvoke(() => vm.CopyPageLayout());

      var delete_button = row.AddButton(vm.DeleteTooltip);
      delete_button.BindDataContext(c => c.Enabled, (LayoutsPanelViewModel m) => m.ItemsSelected);
      delete_button.BindDataContext(c => c.Image, (LayoutsPanelViewModel m) => m.DeleteImage);
      delete_button.Click += (sender, e) => Application.Instance.AsyncInvoke(() => vm.DeletePageViews());

      var move_up_button = row.AddButton(vm.MoveUpTooltip);
      move_up_button.BindDataContext(c => c.Enabled, (LayoutsPanelViewModel m) => m.ItemsSelected);
      move_up_button.BindDataContext(c => c.Image, (LayoutsPanelViewModel m) => m.MoveUpImage);
      // Moving pages runs synchronously inside the click, unlike the document commands.
      move_up_button.Click += (sender, e) => vm.MovePagesUp();

      var move_down_button = row.AddButton(vm.MoveDownTooltip);
      move_down_button.BindDataContext(c => c.Enabled, (LayoutsPanelViewModel m) => m.ItemsSelected);
      move_down_button.BindDataContext(c => c.Image, (LayoutsPanelViewModel m) => m.MoveDownImage);
      move_down_button.Click += (sender, e) => vm.MovePagesDown();

      var properties_button = row.AddButton(vm.PropertiesTooltip);
      properties_button.BindDataContext(c => c.Enabled, (LayoutsPanelViewModel m) => m.OneItemSelected);
      properties_button.BindDataContext(c => c.Image, (LayoutsPanelViewModel m) => m.PropertiesImage);
      properties_button.Click += (sender, e) => Application.Instance.AsyncInvoke(() => vm.PageViewProperties());

      var print_button = row.AddButton(vm.PrintImage, vm.PrintTooltip);
      print_button.Click += (sender, e) => Application.Instance.AsyncInvoke(() => vm.Print());

      var import_button = row.AddButton(vm.ImportImage, vm.ImportTooltip);
      import_button.Click += (sender, e) => Application.Instance.AsyncInvoke(() => vm.ImportPageViews());

      var help_button = row.AddButton(vm.HelpImage, vm.HelpTooltip);
      help_button.Click += (sender, e) => Application.Instance.AsyncInvoke(() => vm.Help());

      return row;
    }

    /// <summary>
    /// Mac controls: an add/remove pair for create and delete, a gear button that pops up the rest
    /// of the commands, and a help button, with an empty cell between gear and help.
    /// </summary>
    TableLayout CreateButtonLayoutMac()
    {
      var vm = ViewModel;
      if (vm == null)
        return null;

      var add_remove_btn = new AddRemoveButton();
      add_remove_btn.AddEnabled = true;
      add_remove_btn.AddCommand = new Command((sender, e) => Application.Instance.AsyncInvoke(() => vm.CreatePageLayout()));
      add_remove_btn.BindDataContext(c => c.RemoveEnabled, (LayoutsPanelViewModel m) => m.ItemsSelected);
      add_remove_btn.RemoveCommand = new Command((sender, e) => Application.Instance.AsyncInvoke(() => vm.DeletePageViews()));

      var gear = new Button { Style = "mac-popup-gear" };
      // Built once and kept in a field, so each gear click shows the same menu instance.
      m_gear_menu = CreateGearContextMenu();
      gear.Click += (sender, args) =>
      {
        m_gear_menu.Show(gear);
      };

      var help = new Button { Style = "mac-help", ToolTip = vm.HelpTooltip };
      help.Click += (sender, e) => Application.Instance.AsyncInvoke(() => vm.Help());

      var layout = new TableLayout
      {
        Spacing = new Size(8, 8),
        Rows = {
            new TableRow
            {
              Cells = {add_remove_btn, gear, null, help }
            }
          },
      };

      return layout;
    }

    /// <summary>
    /// The box's text is bound to FilterText, and Filter runs after every key release so the list
    /// narrows while typing.
    /// </summary>
    SearchBox CreateSearchBox()
    {
      var vm = ViewModel;
      if (vm == null)
        return null;

      var search_box = new SearchBox { PlaceholderText = vm.SearchPlaceholder };
      search_box.TextBinding.BindDataContext((LayoutsPanelViewModel m) => m.FilterText);
      search_box.KeyUp += (sender, e) => vm.Filter();
      return search_box;
    }

    /// <summary>
    /// The grid shows the view model's Layouts collection directly and binds its selected rows to
    /// the view model, so the buttons and menus always see the current selection.
    /// </summary>
    TableRow CreateGridTableRow()
    {
      var vm = ViewModel;
      if (vm == null)
        return null;

      m_grid = new GridView
      {
        AllowColumnReordering = false,
        AllowDrop = true,
        AllowMultipleSelection = true,
        DataStore = ViewModel?.Layouts
      };

      // Columns must exist before the grid is returned; list mode is the starting view.
      SetGridViewToList();

      m_grid.ContextMenu = CreateGridContextMenu();
      m_grid.BindDataContext(c => c.SelectedRows, (LayoutsPanelViewModel m) => m.SelectedRows);
      m_grid.CellEditing += OnGridCellCellEditing;
      m_grid.CellEdited += OnGridCellEdited;
      m_grid.CellFormatting += OnGridCellFormatting;
      m_grid.MouseDoubleClick += OnGridMouseDoubleClick;
      m_grid.MouseDown += OnGridViewMouseDown;
      m_grid.MouseMove += OnGridViewMouseMove;
      m_grid.MouseUp += OnGridViewMouseUp;
      m_grid.DragEnter += OnGridViewDragEnter;
      m_grid.DragOver += OnGridViewDragOver;
      m_grid.DragDrop += OnGridViewDragDrop;
      m_grid.KeyDown += OnGridViewKeyDown;

      return new TableRow(m_grid) { ScaleHeight = true };
    }

    /// <summary>
    /// OnKeyDown still raises the panel's own KeyDown. The event is only marked handled outside of
    /// editing, so the cell editor keeps its keys.
    /// </summary>
    void OnGridViewKeyDown(object sender, KeyEventArgs e)
    {
      // Prevent key short cut commands from passing from the grid while typing
      OnKeyDown(e);
      if (!m_grid.IsEditing)
        e.Handled = true;
    }

    /// <summary>
    /// The double-click only sets a flag; the page is activated on the following mouse-up in
    /// OnGridViewMouseUp. CancelEdit drops any rename the click started on the editable name
    /// column.
    /// </summary>
    void OnGridMouseDoubleClick(object sender, MouseEventArgs e)
    {
      // Stay in the grid and set the page without focus change
      OnMouseDoubleClick(e);
      m_grid.CancelEdit();
      e.Handled = true;
      m_set_active_view = true;
    }

    #endregion


    #region grid

    /// <summary>
    /// List mode: an editable name column with icon and a read-only page size column, headers
    /// shown, sorting off so row order matches the document's page order. The edit is cancelled
    /// before the columns are cleared, and Suspend/ResumeLayout batches the rebuild.
    /// </summary>
    void SetGridViewToList()
    {
      var vm = ViewModel;
      if (vm == null || m_grid == null)
        return;

      m_grid.CancelEdit();
      m_grid.SuspendLayout();
      m_grid.ShowHeader = true;
      m_grid.Columns.Clear();

      m_grid.Columns.Add(new GridColumn
      {
        DataCell = new ImageTextCell
        {
          ImageBinding = Binding.Property<Layout, Image>(s => s.Icon),
          TextBinding = Binding.Property<Layout, string>(s => s.Text)
        },
        AutoSize = true,
        Editable = true,
        HeaderText = vm.NameColumnHeaderText,
        Sortable = false
      });

      m_grid.Columns.Add(new GridColumn
      {
        DataCell = new TextBoxCell
        {
          Binding = Binding.Property<Layout, string>(s => s.PageSize)
        },
        AutoSize = true,
        Editable = false,
        HeaderText = vm.SizeColumnHeaderText,
        Resizable = true,
        Sortable = false
      });

      m_grid.ResumeLayout();
      // Keeps the view model's idea of the display mode in step with the columns.
      vm.ThumbnailView = false;
    }

    /// <summary>
    /// Thumbnail mode: one headerless ThumbnailCell column, same cancel-then-rebuild order as list
    /// mode.
    /// </summary>
    void SetGridViewToThumbnail()
    {
      var vm = ViewModel;
      if (vm == null || m_grid == null)
        return;

      m_grid.CancelEdit();
      m_grid.SuspendLayout();
      m_grid.ShowHeader = false;
      m_grid.Columns.Clear();
      m_grid.Columns.Add(new GridColumn
      {
        DataCell = new ThumbnailCell()
      });

      m_grid.ResumeLayout();
      vm.ThumbnailView = true;
    }

    /// <summary>
    /// Any non-primary button cancels a rename in progress. The press point is stored as the start
    /// point for measuring a drag.
    /// </summary>
    void OnGridViewMouseDown(object sender, MouseEventArgs e)
    {
      OnMouseDown(e);

      if (e.Buttons != MouseButtons.Primary)
        m_grid.CancelEdit();

      m_mousedown_point = e.Location;
      m_is_dragging = false;
    }

    /// <summary>
    /// A drag starts only with the primary button held, a press recorded, and travel of at least
    /// m_drag_offset. Example: press at (10,10) and move to (13,10) gives a distance of 3, which
    /// starts a drag on macOS but not on Windows.
    /// </summary>
    void OnGridViewMouseMove(object sender, MouseEventArgs e)
    {
      if (m_context_menu_open || m_cell_editing)
        return;

      OnMouseMove(e);

      if (!m_is_dragging && e.Buttons == MouseButtons.Primary && m_mousedown_point.HasValue)
      {
        if (m_mousedown_point.Value.Distance(e.Location) >= m_drag_offset)
        {
          var cell = m_grid.GetCellAt(e.Location);
          // Dragging from empty space below the last row does nothing.
          if (cell.Item != null)
          {
            // Standard GridView drag and drop requires inserting into the data sorce. Do not use with a DataStore.
            var data = new DataObject();
            // The data holds only the marker, no row data; the drop handler passes just an insert
            // index to the view model.
            data.SetString(g_drag_type, g_drag_type);
            m_grid.DoDragDrop(data, DragEffects.Move);

            m_is_dragging = true;
            e.Handled = true;
          }
        }
      }
    }

    /// <summary>
    /// Finishes a pending double-click activation, then clears the press point and drag flag so the
    /// next move cannot start a drag without a new press.
    /// </summary>
    void OnGridViewMouseUp(object sender, MouseEventArgs e)
    {
      OnMouseUp(e);
      if (m_set_active_view)
      {
        m_set_active_view = false;
        SetActiveView();
        e.Handled = true;
      }
      m_mousedown_point = null;
      m_is_dragging = false;
    }

    /// <summary>
    /// Offers a move effect only for this panel's own drag data; anything else keeps the default
    /// effect.
    /// </summary>
    void OnGridViewDragEnter(object sender, DragEventArgs e)
    {
      OnDragEnter(e);
      if (e.Data.Contains(g_drag_type))
      {
        e.Effects = DragEffects.Move;
        return;
      }
    }

    void OnGridViewDragOver(object sender, DragEventArgs e)
    {
      OnDragOver(e);

      var info = m_grid.GetDragInfo(e);
      if (info != null && e.Data.Contains(g_drag_type))
      {
        // Limits the drop target to gaps between rows, so InsertIndex is always meaningful on
        // drop.
        info.RestrictToInsert(); // prevent reordering columns
        e.Effects = DragEffects.Move;
        return;
      }
    }

    void OnGridViewDragDrop(object sender, DragEventArgs e)
    {
      OnDragDrop(e);

      var info = m_grid.GetDragInfo(e);
      if (info != null && e.Data.Contains(g_drag_type))
      {
        // The view model moves the pages to the row gap under the pointer; which pages move is up
        // to MovePagesToIndex.
        ViewModel?.MovePagesToIndex(info.InsertIndex);
        return;
      }
    }

    /// <summary>
    /// Brackets the activation with m_panel_event so a SetActive event raised during
    /// SetActivePageView refocuses the grid; activations at any other time leave focus alone.
    /// </summary>
    void SetActiveView()
    {
      m_panel_event = true;
      ViewModel?.SetActivePageView();
      m_panel_event = false;
    }

    #endregion


    #region grid context menus

    /// <summary>
    /// Right-click menu for the grid. Its enabled states are refreshed on every Opening from the
    /// current selection, and Opening and Closing set and clear m_context_menu_open.
    /// </summary>
    ContextMenu CreateGridContextMenu()
    {
      m_grid.CancelEdit();

      var vm = ViewModel;
      if (vm == null)
        return null;

      var grid_context_menu = new ContextMenu();

      var set_current = new ButtonMenuItem { Text = vm.SetCurrentMenu };
      set_current.Click += (sender, e) =>
      {
        m_grid.CancelEdit();
        SetActiveView();
      };

      var create_layout = new ButtonMenuItem() { Text = vm.CreateMenu };
      create_layout.Click += (sender, e) => Application.Instance.AsyncInvoke(() => vm.CreatePageLayout());

      var copy_layout = new ButtonMenuItem() { Text = vm.CopyMenu };
      copy_layout.Click += (sender, e) => Application.Instance.AsyncInvoke(() => vm.CopyPageLayout());

      var delete_layout = new ButtonMenuItem() { Text = vm.DeleteMenu };
      delete_layout.Click += (sender, e) => Application.Instance.AsyncInvoke(() => vm.DeletePageViews());

      var rename_layout = new ButtonMenuItem() { Text = vm.RenameMenu };
      rename_layout.Click += (sender, e) =>
      {
        m_grid.Focus();
        // Rename is enabled only with exactly one row selected, so the first selected row is that
        // row; column 0 is the name column in list mode.
        m_grid.BeginEdit(m_grid.SelectedRows.FirstOrDefault(), 0);
      };

      var properties_layout = new ButtonMenuItem() { Text = vm.PropertiesMenu };
      properties_layout.Click += (sender, e) => Application.Instance.AsyncInvoke(() => vm.PageViewProperties());

      var sort_ascending = new ButtonMenuItem() { Text = vm.SortAscendingMenu };
      sort_ascending.Click += (sender, e) => vm.SortAscending();

      var sort_descending = new ButtonMenuItem() { Text = vm.SortDecendingMenu };
      sort_descending.Click += (sender, e) => vm.SortDescending();

      grid_context_menu.Items.Add(set_current);
      grid_context_menu.Items.AddSeparator();
      grid_context_menu.Items.Add(create_layout);
      grid_context_menu.Items.Add(copy_layout);
      grid_context_menu.Items.Add(delete_layout);
      grid_context_menu.Items.Add(rename_layout);
      grid_context_menu.Items.AddSeparator();
      grid_context_menu.Items.Add(properties_layout);
      grid_context_menu.Items.AddSeparator();
      // GetSubmenu adds a submenu titled with SortMenu to hold both sort items.
      var submenu = grid_context_menu.Items.GetSubmenu(vm.SortMenu);
      submenu.Items.Add(sort_ascending);
      submenu.Items.Add(sort_descending);

      grid_context_menu.Opening += (sender, e) =>
      {
        set_current.Enabled = vm.OneItemSelected;
        copy_layout.Enabled = vm.OneItemSelected;
        delete_layout.Enabled = vm.ItemsSelected;
        rename_layout.Enabled = vm.OneItemSelected;
        properties_layout.Enabled = vm.OneItemSelected;

        // Sorting one layout or none changes nothing, so both sort items need at least two
        // layouts.
        sort_ascending.Enabled = vm.Layouts.Count > 1;
        sort_descending.Enabled = vm.Layouts.Count > 1;
        m_context_menu_open = true;
      };

      grid_context_menu.Closing += (sender, e) =>
      {
        m_context_menu_open = false;
      };

      return grid_context_menu;
    }

    /// <summary>
    /// Mac gear menu. Compared with the grid menu it adds move up/down, print and import and has no
    /// sort items. It does not touch m_context_menu_open.
    /// </summary>
    ContextMenu CreateGearContextMenu()
    {
      var vm = ViewModel;
      if (vm == null)
        return null;

      var gear_context_menu = new ContextMenu();

      var set_current = new ButtonMenuItem { Text = vm.SetCurrentMenu };
      set_current.Click += (sender, e) =>
      {
        m_grid.CancelEdit();
        SetActiveView();
      };

      var create_layout = new ButtonMenuItem() { Text = vm.NewTooltip };
      create_layout.Click += (sender, e) => Application.Instance.AsyncInvoke(() => vm.CreatePageLayout());

      var copy = new ButtonMenuItem() { Text = vm.CopyMenu };
      copy.Click += (sender, e) => Application.Instance.AsyncInvoke(() => vm.CopyPageLayout());

      var delete = new ButtonMenuItem() { Text = vm.DeleteMenu };
      delete.Click += (sender, e) => Application.Instance.AsyncInvoke(() => vm.DeletePageViews());

      var rename = new ButtonMenuItem() { Text = vm.RenameMenu };
      rename.Click += (sender, e) =>
      {
        m_grid.Focus();
        m_grid.BeginEdit(m_grid.SelectedRows.FirstOrDefault(), 0);
      };

      var import = new ButtonMenuItem() { Text = vm.ImportTooltip };
      import.Click += (sender, e) => Application.Instance.AsyncInvoke(() => vm.ImportPageViews());

      var move_up = new ButtonMenuItem() { Text = vm.MoveUpTooltip };
      move_up.Click += (sender, e) => vm.MovePagesUp();

      var move_down = new ButtonMenuItem() { Text = vm.MoveDownTooltip };
      move_down.Click += (sender, e) => vm.MovePagesDown();

      var print = new ButtonMenuItem() { Text = vm.PrintTooltip };
      print.Click += (sender, e) => Application.Instance.AsyncInvoke(() => vm.Print());

      var properties = new ButtonMenuItem() { Text = vm.PropertiesMenu };
      properties.Click += (sender, e) => Application.Instance.AsyncInvoke(() => vm.PageViewProperties());

      gear_context_menu.Items.Add(set_current);
      gear_context_menu.Items.Add(new SeparatorMenuItem());
      gear_context_menu.Items.Add(create_layout);
      gear_context_menu.Items.Add(copy);
      gear_context_menu.Items.Add(delete);
      gear_context_menu.Items.Add(rename);
      gear_context_menu.Items.Add(new SeparatorMenuItem());
      gear_context_menu.Items.Add(move_up);
      gear_context_menu.Items.Add(move_down);
      gear_context_menu.Items.Add(new SeparatorMenuItem());
      gear_context_menu.Items.Add(print);
      gear_context_menu.Items.Add(import);
      gear_context_menu.Items.Add(new SeparatorMenuItem());
      gear_context_menu.Items.Add(properties);

      gear_context_menu.Opening += (sender, e) =>
      {
        set_current.Enabled = vm.OneItemSelected;
        copy.Enabled = vm.OneItemSelected;
        delete.Enabled = vm.ItemsSelected;
        move_up.Enabled = vm.ItemsSelected;
        move_down.Enabled = vm.ItemsSelected;
        rename.Enabled = vm.OneItemSelected;
        properties.Enabled = vm.OneItemSelected;
      };

      return gear_context_menu;
    }

    /// <summary>
    /// Draws the active layout in bold and every other row in the default font. The bounds check
    /// keeps the handler from indexing past Layouts when the grid asks for a row the collection
    /// does not have.
    /// </summary>
    void OnGridCellFormatting(object sender, GridCellFormatEventArgs e)
    {
      var vm = ViewModel;
      if (ViewModel != null && e.Row >= 0 && e.Row < vm.Layouts.Count && vm.Layouts[e.Row].IsActiveLayout)
        e.Font = SystemFonts.Bold();
      else
        e.Font = SystemFonts.Default();
    }

    /// <summary>
    /// Marks the edit as running so OnGridViewMouseMove ignores drags until CellEdited.
    /// </summary>
    void OnGridCellCellEditing(object sender, GridViewCellEventArgs e)
    {
      m_cell_editing = true; 
    }

    /// <summary>
    /// The new text is trimmed and compared to PageName ignoring case. For example, "Page 1 "
    /// against "page 1" counts as unchanged and nothing is renamed. Otherwise RenamePageView
    /// returns the row index on success, which is reselected, or a negative value and a message,
    /// which is shown as a warning if not empty.
    /// </summary>
    void OnGridCellEdited(object sender, GridViewCellEventArgs e)
    {
      m_cell_editing = false;

      var vm = ViewModel;
      if (ViewModel != null)
      {
        if (e.Item is Layout page_view_row)
        {
          string new_name = page_view_row.Text.Trim();
          if (!string.Equals(page_view_row.PageName, new_name, StringComparison.OrdinalIgnoreCase))
          {
            var row = vm.RenamePageView(page_view_row.PageViewSerialNumber, new_name, out var msg);

            m_grid.Focus();

            if (row >= 0)
            {
              m_grid.SelectedRows = new int[] { row };
            }
            else if (!string.IsNullOrEmpty(msg))
            {
              MessageBox.Show(RhinoEtoApp.MainWindow, msg, vm.Title, MessageBoxType.Warning);
            }
          }
        }
      }
    }

    #endregion


    #region IPanel

    /// <summary>
    /// Help path relative to the host's help site.
    /// </summary>
    public string HelpUrl => "commands/layouts.htm";

    public void PanelClosing(uint documentSerialNumber, bool onCloseDocument)
    { }

    public void PanelHidden(uint documentSerialNumber, ShowPanelReason reason)
    { }

    /// <summary>
    /// If the constructor found no view model, this tries again with the shown document's serial
    /// number and then sets the DataContext.
    /// </summary>
    public void PanelShown(uint documentSerialNumber, ShowPanelReason reason)
    {
      // 2023-09-25: For the active panel when a new instance is created a the main app to the serial number is captured.
      // However, the serial number can change when the panel is active and a new instance is opened. This shows the panel after 
      // the new instance is current and the serial number has been updated.

      if (ViewModel == null)
      {
        var rhino_doc = RhinoDoc.FromRuntimeSerialNumber(documentSerialNumber);
        ViewModel = rhino_doc?.RuntimeData.GetValue(typeof(LayoutsPanelViewModel), rhinoDoc => new LayoutsPanelViewModel(rhinoDoc.RuntimeSerialNumber));
        if (ViewModel == null)
          return;
      }

      DataContext = ViewModel;
    }

    #endregion


    #region dispose

    /// <summary>
    /// Detaches the grid from the view model's Layouts collection before the base class disposes
    /// the controls.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (m_grid != null)
        m_grid.DataStore = null;

			base.Dispose(disposing);
		}

    #endregion
  }
}
