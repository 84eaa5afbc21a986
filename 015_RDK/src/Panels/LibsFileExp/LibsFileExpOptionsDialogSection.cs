/*
 * Builds and drives an options panel that edits a LibraryPanelSettings object for the file
 * explorer: which folders to show, the library location, the initial folder, and an ordered grid
 * of custom folders. The constructor creates the widgets, lays them out and sets their enabled
 * state; LoadComplete attaches the event handlers and copies the settings into the controls
 * through DisplayData, and UnLoad detaches the handlers. Value-changing handlers call
 * OnChangeAnything, which writes everything back through Commit at once on macOS; on other hosts
 * the write happens when OnApply is called. Handlers that set other controls in code detach all
 * events first, so those assignments do not re-enter the handlers. The custom folder list is
 * stored in the settings as a single semicolon-joined string.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Eto.Forms;
using Eto.Drawing;

using Rhino;
using Rhino.Render;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.Resources;
using static Rhino.Resources.Assets.Rhino.Eto;

using RDK.Utilities;
using Rhino.Runtime;

namespace RDK.Panels.LibsFileExp
{
  #region LibsFileExpOptionsDialogSection class

  /// <summary>
  /// Implements a section of a options dialog page for custom options for the file explorer panel.
  /// </summary>

  internal class LibsFileExpOptionsDialogSection : Panel
  {
    private CheckBox m_show_render_content_check;
    /// <summary>
    /// True while the handlers are attached. RegisterControlEvents and UnRegisterControlEvents
    /// check it, so calling either twice neither subscribes a handler twice nor fails.
    /// </summary>
    private bool m_control_hook;

    private Divider m_folder_line;       // For the mac, we need to lay it out like this since the label is not vertically centered correctly

    private Label m_folder_label;
    private RadioButton m_use_default_location_radio;
    private RadioButton m_custom_radio;
    private CheckBox m_show_documents_folder_check;
    private CheckBox m_show_custom_folders_check;

    private Divider m_initial_folder_line;   // For the mac, we need to lay it out like this since the label is not vertically centered correctly

    private Label m_initial_folder_label;
    private RadioButton m_last_opened_folder_radio;
    private RadioButton m_render_content_folder_radio;
    private RadioButton m_custom_folder_radio;
    private TextBox m_custom_render_content_edit;
    private Button m_custom_edit_browse_btn;
    private TextBox m_initial_custom_folder_edit;
    private Button m_custom_folder_edit_browse_btn;
    /// <summary>
    /// Shows one FolderElement per row, and each row's Name is a folder path; the rows live in
    /// m_grid_collection, which is the grid's DataStore.
    /// </summary>
    private TreeGridView m_folder_grid;
    private TreeGridItemCollection m_grid_collection;
    private Button m_add_btn;
    private Button m_delete_btn;
    private Button m_move_up_btn;
    private Button m_move_down_btn;

    private GridColumn m_name_column;
    /// <summary>
    /// Its ID "image" is how CellClick recognises a click on the browse cell rather than on the
    /// name cell.
    /// </summary>
    private GridColumn m_image_column;

    private const int SIZE_CHANGE_THRESHOLD = 2; // Basically it is for the autosizing of the name column for the mac

    /// <summary>
    /// Set while CellClick's folder dialog is open; OnActivate skips DisplayData while it is true,
    /// so a reload from the settings cannot overwrite the grid row being edited.
    /// </summary>
    private bool m_do_not_update;

    /// <summary>
    /// Supplied by the caller; DisplayData reads it into the controls and Commit writes the
    /// controls back into it.
    /// </summary>
    private readonly LibraryPanelSettings m_settings;

    /// <summary>
    /// Constructor.
    /// </summary>
    public LibsFileExpOptionsDialogSection(LibraryPanelSettings settings)
    {
      m_settings = settings;
      m_do_not_update = false;

      if(HostUtils.RunningOnOSX)
        Padding = RhinoLayout.Padding(RhinoLayout.PaddingType.DialogCenter);

      // The order matters: the layout and EnableDisableControls both read the widgets created by
      // InitializeComponents.
      InitializeComponents();
      InitializeLayout();
      // Nothing is checked or selected yet, so the edit boxes, browse buttons and grid buttons
      // start disabled, with grey icons.
      EnableDisableControls();

      // Handlers are attached and settings are shown only at load time, not here; until then the
      // controls hold their defaults.
      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;
    }

    /// <summary>
    /// These paddings are used both in the layout and in the name-column width calculation in
    /// OnSizeChanged, so the two stay consistent only if the values are used in both places.
    /// </summary>
    private readonly int m_main_table_padding = 2;
    private readonly int m_grid_left_padding = 15;
    private readonly int m_column_padding = 4;

    private void InitializeComponents()
    {
      // widget initialization
      m_show_render_content_check = new CheckBox { Text = m_settings.ShowContentFolderText, ThreeState = false };

      m_folder_line = new Divider { ForceHorizontalLine = true, Size = new Size(600, 20) };
      m_folder_label = new Label { Text = Localization.LocalizeString("Folders", 969), TextAlignment = TextAlignment.Left, VerticalAlignment = VerticalAlignment.Center };

      m_initial_folder_line = new Divider { ForceHorizontalLine = true, Size = new Size(600, 20) };
      m_initial_folder_label = new Label { Text = Localization.LocalizeString("Initial folder", 970), TextAlignment = TextAlignment.Left, VerticalAlignment = VerticalAlignment.Center };

      m_show_documents_folder_check = new CheckBox { Text = Localization.LocalizeString("Show \"Documents\" folder", 971), ThreeState = false };
      m_show_custom_folders_check = new CheckBox { Text = Localization.LocalizeString("Show custom folders", 972), ThreeState = false };

      m_use_default_location_radio = new RadioButton { Text = Localization.LocalizeString("Use default library location", 973) };
      m_custom_radio = new RadioButton { Text = Localization.LocalizeString("Custom", 974) };
      m_last_opened_folder_radio = new RadioButton { Text = Localization.LocalizeString("Last opened folder", 975) };
      m_render_content_folder_radio = new RadioButton { Text = m_settings.ContentFolderRadioText };
      m_custom_folder_radio = new RadioButton { Text = Localization.LocalizeString("Custom folder", 977) };
      m_custom_render_content_edit = new TextBox();
      m_custom_edit_browse_btn = new Button { Text = Localization.LocalizeString("Browse", 978) };
      m_initial_custom_folder_edit = new TextBox();
      m_custom_folder_edit_browse_btn = new Button { Text = Localization.LocalizeString("Browse", 979) };

      m_folder_grid = new TreeGridView
      {
        AllowMultipleSelection = false,
        ShowHeader = true,
        GridLines = GridLines.Both,
        RowHeight = 22,
      };
      // Sizes the grid to show six rows: 6 × 22 = 132 pixels.
      m_folder_grid.Height = 6 * m_folder_grid.RowHeight;

      // The name cell is bound to FolderElement.Name and is editable, so a path can be typed
      // directly as well as chosen with the browse cell.
      m_name_column = new GridColumn
      {
        DataCell = new TextBoxCell { Binding = Binding.Property<FolderElement, string>(r => r.Name) },
        HeaderText = Localization.LocalizeString("Folder", 980),
        Editable = true,
        Sortable = false,

        // We use this as a marker for the mac grid autosizing
        ID = ""
      };

      // A fixed 50 pixel column; OnSizeChanged subtracts this width when sizing the name column.
      m_image_column = new GridColumn
      {
        DataCell = new FolderBrowseButton(),
        Width = 50,
        AutoSize = false,
        Editable = false,
        Sortable = false,
        ID = "image"
      };

      m_folder_grid.Columns.Add(m_name_column);
      m_folder_grid.Columns.Add(m_image_column);

      // All four grid buttons share a 25×25 size. Only the add button gets its image here; the
      // other three get normal or grey images from EnableDisableControls, depending on the
      // selection.
      var size = new Size(25, 25);
      m_add_btn = new Button { Size = size };
      m_delete_btn = new Button { Size = size };
      m_move_up_btn = new Button { Size = size };
      m_move_down_btn = new Button { Size = size };

      m_add_btn.Image = Icons.TryGet(ResourceIds.AddSvg, new Size(20, 20));

      m_grid_collection = new TreeGridItemCollection();
      // The handlers change this collection directly and then call ReloadData so the grid shows
      // the change.
      m_folder_grid.DataStore = m_grid_collection;
    }

    private void InitializeLayout()
    {
      // Each sub-table ends with a null row, which takes up spare vertical space and keeps the
      // real rows at the top. The label cell keeps its size while the divider cell stretches to
      // fill the width.
      var folder_layout = new TableLayout
      {
        Spacing = new Size(5, 5),
        Rows = { new TableRow(new TableCell(m_folder_label, false), new TableCell(m_folder_line, true)), null}
      };

      var initial_folder_layout = new TableLayout
      {
        Spacing = new Size(5, 5),
        Rows = { new TableRow(new TableCell(m_initial_folder_label, false), new TableCell(m_initial_folder_line, true)), null }
      };

      var show_render_content_layout = new TableLayout
      {
        Padding = new Padding(m_grid_left_padding, 0, 0, 0),
        Spacing = new Size(5, 5),
        Rows = { new TableRow(m_show_render_content_check, null), null }
      };

      // These two radios are indented 25 pixels, deeper than the 15 used by the other groups, and
      // the render content path row below is indented 35, so each nested option sits under its
      // parent.
      var default_location_layout = new TableLayout
      {
        Padding = new Padding(25, 0, 0, 0),
        Spacing = new Size(5, 5),
        Rows =
        {
          new TableRow(m_use_default_location_radio, null),
          new TableRow(m_custom_radio, null),
          null
        }
      };

      // The empty scaled cell between the checkbox and the four buttons pushes the buttons to the
      // right edge.
      var folder_path_layout = new TableLayout
      {
        Padding = new Padding(m_grid_left_padding, 0, 0, 0),
        Spacing = new Size(5, 5),
        Rows = { new TableRow(new TableCell(m_show_custom_folders_check, false), new TableCell(null, true), new TableCell(m_add_btn, false), new TableCell(m_delete_btn, false), new TableCell(m_move_up_btn, false), new TableCell(m_move_down_btn, false)), null }
      };

      var documents_layout = new TableLayout
      {
        Padding = new Padding(m_grid_left_padding, 0, 0, 0),
        Spacing = new Size(5, 5),
        Rows = { new TableRow(m_show_documents_folder_check, null), null }
      };

      var initial_location_layout = new TableLayout
      {
        Padding = new Padding(m_grid_left_padding, 0, 0, 0),
        Spacing = new Size(5, 5),
        Rows =
        {
          new TableRow(m_last_opened_folder_radio, null),
          new TableRow(m_render_content_folder_radio, null),
          new TableRow(m_custom_folder_radio, null),
          null
        }
      };

      var custom_render_file_layout = new TableLayout
      {
        Padding = new Padding(35, 0, 0, 0),
        Spacing = new Size(5, 5),
        Rows = { new TableRow(new TableCell(m_custom_render_content_edit, true), new TableCell(m_custom_edit_browse_btn, false)), null}
      };

      var initial_folder_browse_layout = new TableLayout
      {
        Padding = new Padding(m_grid_left_padding, 0, 0, 0),
        Spacing = new Size(5, 5),
        Rows = { new TableRow(new TableCell(m_initial_custom_folder_edit, true), new TableCell(m_custom_folder_edit_browse_btn, false)), null}
      };

      var grid_layout = new TableLayout
      {
        Padding = new Padding(m_grid_left_padding, 0, 0, 0),
        Spacing = new Size(5, 5),
        Rows = { new TableRow(m_folder_grid), null }
      };

      var outer_layout = new TableLayout
      {
        Padding = m_main_table_padding,
        Spacing = new Size(5, 5),
        Rows =
        {
          new TableRow(new TableCell(folder_layout)),
          new TableRow(new TableCell(show_render_content_layout)),
          new TableRow(new TableCell(default_location_layout)),
          new TableRow(new TableCell(custom_render_file_layout)),
          new TableRow(new TableCell(documents_layout)),
          new TableRow(new TableCell(folder_path_layout)),
          new TableRow(new TableCell(grid_layout)),

          new TableRow(new TableCell(initial_folder_layout)),
          new TableRow(new TableCell(initial_location_layout)),
          new TableRow(new TableCell(initial_folder_browse_layout)),
          null
        }
      };

      Content = outer_layout;
    }

    // This method is a workaround for it not being possible to autosize Eto.Grid columns on the Mac.
    // This means raising it whenever the panel is resized
    protected override void OnSizeChanged(EventArgs e)
    {
      // Guards against size changes that arrive before InitializeComponents has created the
      // columns.
      if(m_name_column != null)
      {
        // For a 600 pixel wide panel: 600 − 50 − 2 − 15 − 4 = 529; on macOS, another 32 is taken
        // off for the scrollbar, giving 497.
        var width = Width - m_image_column.Width - m_main_table_padding - m_grid_left_padding - m_column_padding;
        if (Rhino.Runtime.HostUtils.RunningOnOSX)
          width -= 32;   // A vertical scrollbar will always be there, for now
        // A non-positive width on a very narrow panel is ignored. Changes of 2 pixels or less are
        // also ignored, so small size changes do not keep resetting the column.
        if (width > 0 && Math.Abs(m_name_column.Width - width) > SIZE_CHANGE_THRESHOLD)
          m_name_column.Width = width;
      }

      base.OnSizeChanged(e);
    }

    private void OnLoadComplete(object sender, EventArgs e)
    {
      // DisplayData detaches and then re-attaches the handlers itself, so attaching them first
      // does not let loading the values trigger commits.
      RegisterControlEvents();
      DisplayData();
    }

    private void OnUnLoad(object sender, EventArgs e)
    {
      UnRegisterControlEvents();
    }

    #region registration stuff

    /// <summary>
    /// Every handler must appear both here and in UnRegisterControlEvents, or the in-code updates
    /// made with events detached would still fire it.
    /// </summary>
    private void RegisterControlEvents()
    {
      if (!m_control_hook)
      {
        m_show_render_content_check.CheckedChanged += OnShowRenderContentChanged;
        m_show_documents_folder_check.CheckedChanged += OnShowDocumentsFolderChanged;
        m_show_custom_folders_check.CheckedChanged += OnShowCustomFoldersChanged;
        m_use_default_location_radio.CheckedChanged += OnUseDefaultLibraryLocationChanged;
        m_custom_radio.CheckedChanged += OnCustomRadioChanged;
        m_last_opened_folder_radio.CheckedChanged += OnLastOpenedFolderChanged;
        m_render_content_folder_radio.CheckedChanged += OnRenderContentFolderChanged;
        m_custom_folder_radio.CheckedChanged += OnCustomFolderRadioChanged;
        m_custom_render_content_edit.TextChanged += OnCustomRenderContentEditChanged;
        m_initial_custom_folder_edit.TextChanged += OnInitialCustomFolderEditChanged;
        m_custom_edit_browse_btn.Click += OnCustomRenderContentBrowseClick;
        m_custom_folder_edit_browse_btn.Click += OnInitialCustomFolderBrowseClick;
        m_add_btn.Click += OnAddClick;
        m_delete_btn.Click += OnRemoveClick;
        m_move_up_btn.Click += OnMoveUpClick;
        m_move_down_btn.Click += OnMoveDownClick;
        m_folder_grid.CellClick += CellClick;
        m_folder_grid.SelectedItemsChanged += OnSelectionChanged;

        m_control_hook = true;
      }
    }

    private void UnRegisterControlEvents()
    {
      if (m_control_hook)
      {
        m_show_render_content_check.CheckedChanged -= OnShowRenderContentChanged;
        m_show_documents_folder_check.CheckedChanged -= OnShowDocumentsFolderChanged;
        m_show_custom_folders_check.CheckedChanged -= OnShowCustomFoldersChanged;
        m_use_default_location_radio.CheckedChanged -= OnUseDefaultLibraryLocationChanged;
        m_custom_radio.CheckedChanged -= OnCustomRadioChanged;
        m_last_opened_folder_radio.CheckedChanged -= OnLastOpenedFolderChanged;
        m_render_content_folder_radio.CheckedChanged -= OnRenderContentFolderChanged;
        m_custom_folder_radio.CheckedChanged -= OnCustomFolderRadioChanged;
        m_custom_render_content_edit.TextChanged -= OnCustomRenderContentEditChanged;
        m_initial_custom_folder_edit.TextChanged -= OnInitialCustomFolderEditChanged;
        m_custom_edit_browse_btn.Click -= OnCustomRenderContentBrowseClick;
        m_custom_folder_edit_browse_btn.Click -= OnInitialCustomFolderBrowseClick;
        m_add_btn.Click -= OnAddClick;
        m_delete_btn.Click -= OnRemoveClick;
        m_move_up_btn.Click -= OnMoveUpClick;
        m_move_down_btn.Click -= OnMoveDownClick;
        m_folder_grid.CellClick -= CellClick;
        m_folder_grid.SelectedItemsChanged -= OnSelectionChanged;

        m_control_hook = false;
      }
    }

    #endregion

    private void OnSelectionChanged(object sender, EventArgs e)
    {
      // A selection change alters which of the delete, move up and move down buttons can be used.
      EnableDisableControls();
    }

    private void CellClick(object sender, GridCellMouseEventArgs e)
    {
      var col = e.GridColumn;
      // Only clicks on the browse column open a dialog; clicks on the name column fall through to
      // normal cell editing.
      if (col != null && col.ID == "image")
      {
        // The finally block clears this flag on every exit, including the early return when no
        // cell is found.
        m_do_not_update = true;

        try
        {
          var cell = m_folder_grid.GetCellAt(e.Location);
          if (cell == null)
            return;

          var dlg = new SelectFolderDialog { Title = Localization.LocalizeString("Select folder", 981) };
          var element = cell.Item as FolderElement;

          // When the row already has a path, the dialog starts at that folder.
          if (RdkUtilities.IsNotEmpty(element.Name))
          {
            dlg.Directory = element.Name;
          }

          var result = dlg.ShowDialog(null);
          // Both Ok and Yes count as confirmation; any other result leaves the row unchanged.
          if (result == DialogResult.Ok || result == DialogResult.Yes)
          {
            element.Name = dlg.Directory;

            m_folder_grid.ReloadData();
            OnChangeAnything();
          }
        }
        finally
        {
          m_do_not_update = false;
        }
      }
    }

    private void OnAddClick(object sender, EventArgs e)
    {
      // Appends an empty row without committing. SaveCustomPaths drops rows with empty names, so
      // the stored list stays the same until the row is filled in.
      m_grid_collection.Add(new FolderElement());
      m_folder_grid.ReloadData();

      EnableDisableControls();
    }

    private void OnRemoveClick(object sender, EventArgs e)
    {
      // The delete button is enabled only when SelectedRow is at least 0, so a row is selected
      // here.
      var selected_element = m_folder_grid.SelectedItem;
      m_grid_collection.Remove(selected_element);
      m_folder_grid.ReloadData();
      OnChangeAnything();

      EnableDisableControls();
    }

    private void OnMoveUpClick(object sender, EventArgs e)
    {
      // The move up button is enabled only when SelectedRow > 0, so the target index is never
      // negative: row 2 moves to index 1, and row 0 cannot move.
      m_grid_collection.Move(m_folder_grid.SelectedRow, m_folder_grid.SelectedRow - 1);
      m_folder_grid.ReloadData();
      m_folder_grid.Focus();
      OnChangeAnything();

      EnableDisableControls();
    }

    private void OnMoveDownClick(object sender, EventArgs e)
    {
      // The move down button is enabled only for rows with another row below. With 3 rows, row 1
      // moves to index 2, and row 2 cannot move.
      m_grid_collection.Move(m_folder_grid.SelectedRow, m_folder_grid.SelectedRow + 1);
      m_folder_grid.ReloadData();
      m_folder_grid.Focus();
      OnChangeAnything();

      EnableDisableControls();
    }

    private void OnInitialCustomFolderBrowseClick(object sender, EventArgs e)
    {
      SelectFolderDialog t = new SelectFolderDialog {
        Title = Localization.LocalizeString("Select initial custom library folder", 982)
      };

      // The dialog starts in the typed folder only if that directory exists; otherwise the
      // dialog's own default is used.
      if (Directory.Exists(m_initial_custom_folder_edit.Text))
        t.Directory = m_initial_custom_folder_edit.Text;

      DialogResult out_dr = t.ShowDialog(null);
      if (out_dr == DialogResult.Ok || out_dr == DialogResult.Yes)
      {
        // Handlers are detached so that setting Text does not fire
        // OnInitialCustomFolderEditChanged; the single OnChangeAnything call below stands in for
        // it.
        UnRegisterControlEvents();
        m_initial_custom_folder_edit.Text = t.Directory;
        RegisterControlEvents();
        OnChangeAnything();
      }
    }

    private void OnCustomRenderContentBrowseClick(object sender, EventArgs e)
    {
      SelectFolderDialog t = new SelectFolderDialog
      {
        Title = Localization.LocalizeString("Select custom Render Content folder", 1061)
      };

      if (Directory.Exists(m_custom_render_content_edit.Text))
        t.Directory = m_custom_render_content_edit.Text;

      DialogResult out_dr = t.ShowDialog(null);
      if (out_dr == DialogResult.Ok || out_dr == DialogResult.Yes)
      {
        // Same pattern as the initial folder browse: set the text without firing its handler, then
        // commit once.
        UnRegisterControlEvents();
        m_custom_render_content_edit.Text = t.Directory;
        RegisterControlEvents();
        OnChangeAnything();
      }
    }

    /// <summary>
    /// The three initial-location radios are kept mutually exclusive by hand. When one becomes
    /// checked, the other two are cleared with events detached, so clearing them does not run their
    /// handlers in turn.
    /// </summary>
    private void OnLastOpenedFolderChanged(object sender, EventArgs e)
    {
      UnRegisterControlEvents();

      if (m_last_opened_folder_radio.Checked)
      {
        m_render_content_folder_radio.Checked = false;
        m_custom_folder_radio.Checked = false;
      }

      OnChangeAnything();
      EnableDisableControls();
      RegisterControlEvents();
    }

    private void OnRenderContentFolderChanged(object sender, EventArgs e)
    {
      UnRegisterControlEvents();

      if (m_render_content_folder_radio.Checked)
      {
        m_last_opened_folder_radio.Checked = false;
        m_custom_folder_radio.Checked = false;
      }

      OnChangeAnything();
      EnableDisableControls();
      RegisterControlEvents();
    }

    private void OnInitialCustomFolderEditChanged(object sender, EventArgs e)
    {
      OnChangeAnything();
    }

    private void OnCustomRenderContentEditChanged(object sender, EventArgs e)
    {
      OnChangeAnything();
    }

    private void OnCustomFolderRadioChanged(object sender, EventArgs e)
    {
      UnRegisterControlEvents();

      if (m_custom_folder_radio.Checked)
      {
        m_render_content_folder_radio.Checked = false;
        m_last_opened_folder_radio.Checked = false;
      }

      OnChangeAnything();
      EnableDisableControls();
      RegisterControlEvents();
    }

    /// <summary>
    /// The default-location and custom radios form a second hand-managed pair; checking one clears
    /// the other.
    /// </summary>
    private void OnUseDefaultLibraryLocationChanged(object sender, EventArgs e)
    {
      UnRegisterControlEvents();

      if (m_use_default_location_radio.Checked)
       m_custom_radio.Checked = false;

      OnChangeAnything();
      EnableDisableControls();
      RegisterControlEvents();
    }

    private void OnCustomRadioChanged(object sender, EventArgs e)
    {
      UnRegisterControlEvents();

      if (m_custom_radio.Checked)
        m_use_default_location_radio.Checked = false;

      OnChangeAnything();
      EnableDisableControls();
      RegisterControlEvents();
    }

    /// <summary>
    /// The three checkbox handlers only persist the change; none of them affects which controls are
    /// enabled.
    /// </summary>
    private void OnShowDocumentsFolderChanged(object sender, EventArgs e)
    {
      OnChangeAnything();
    }

    private void OnShowCustomFoldersChanged(object sender, EventArgs e)
    {
      OnChangeAnything();
    }

    private void OnShowRenderContentChanged(object sender, EventArgs e)
    {
      OnChangeAnything();
    }

    private void DisplayData()
    {
      // Events are detached while the values are loaded. Otherwise each assignment would, on
      // macOS, run Commit and write a half-loaded set of controls back into the settings.
      UnRegisterControlEvents();

      m_show_render_content_check.Checked = m_settings.ShowContentFolder;
      m_show_documents_folder_check.Checked = m_settings.ShowDocuments;
      m_show_custom_folders_check.Checked = m_settings.ShowCustom;
      m_use_default_location_radio.Checked = m_settings.UseDefaultLocation;
      m_custom_render_content_edit.Text = m_settings.CustomPath;
      m_initial_custom_folder_edit.Text = m_settings.InitialLocationCustomFolder;

      // All three are cleared first, so an InitialLocation value outside the three cases below
      // leaves no initial-location radio checked.
      m_last_opened_folder_radio.Checked = m_render_content_folder_radio.Checked = m_custom_folder_radio.Checked = false;

      switch (m_settings.InitialLocation)
      {
        case SupportOptions.RdkInitialLocation.LastOpenedFolder:
          m_last_opened_folder_radio.Checked = true;
          break;

        case SupportOptions.RdkInitialLocation.RenderContentFolder:
          m_render_content_folder_radio.Checked = true;
          break;

        case SupportOptions.RdkInitialLocation.CustomFolder:
          m_custom_folder_radio.Checked = true;
          break;
      }

      // Rebuilds the grid from the semicolon-separated list: "A;B" gives two rows, A and B. An
      // empty segment, as in "A;;B", becomes an empty row, which SaveCustomPaths later drops.
      m_grid_collection.Clear();
      var list = m_settings.CustomPathList;
      if (RdkUtilities.IsNotEmpty(list))
      {
        var custs = list.Split(';');
        foreach (var cust in custs)
        {
          var el = new FolderElement { Name = cust };
          m_grid_collection.Add(el);
        }
      }

      m_folder_grid.ReloadData();

      // The settings store only UseDefaultLocation, so the custom radio is set to its opposite.
      m_custom_radio.Checked = !m_use_default_location_radio.Checked;

      EnableDisableControls();
      RegisterControlEvents();
    }

    /// <summary>
    /// Rows with empty names are left out, and the rest are joined with ";" in grid order, with no
    /// trailing separator: rows "A", "", "B" give "A;B", and an empty grid gives "".
    /// </summary>
    private void SaveCustomPaths()
    {
      var l = new List<FolderElement>();

      foreach (FolderElement element in m_grid_collection)
      {
        if (RdkUtilities.IsNotEmpty(element.Name))
          l.Add(element);
      }

      int i = 0;
      string custom = "";

      foreach (var el in l)
      {
        custom += el.Name;
        // Adds a separator after every kept element except the last one.
        if (i++ < (l.Count - 1)) custom += ";";
      }

      m_settings.CustomPathList = custom;      
    }

    /// <summary>
    /// The render content path box follows the custom library radio, while the initial custom
    /// folder box follows the custom initial-folder radio.
    /// </summary>
    private void EnableDisableControls()
    {
      m_custom_render_content_edit.Enabled = m_custom_radio.Checked;
      m_custom_edit_browse_btn.Enabled = m_custom_radio.Checked;
      m_initial_custom_folder_edit.Enabled = m_custom_folder_radio.Checked;
      m_custom_folder_edit_browse_btn.Enabled = m_custom_folder_radio.Checked;

      // SelectedRow is negative when nothing is selected, which disables delete and switches it to
      // the grey icon.
      if (m_folder_grid.SelectedRow >= 0)
      {
        m_delete_btn.Enabled = true;
        m_delete_btn.Image = Icons.TryGet(ResourceIds.Svg_namedItemDeleteHotSvg, new Size(20, 20));
      }
      else
      {
        m_delete_btn.Enabled = false;
        m_delete_btn.Image = Icons.TryGet(ResourceIds.Svg_namedItemDeleteGraySvg, new Size(20, 20));
      }

      if (m_folder_grid.SelectedRow > 0)
      {
        m_move_up_btn.Enabled = true;
        m_move_up_btn.Image = Icons.TryGet(ResourceIds.UpSvg, new Size(20, 20));
      }
      else
      {
        m_move_up_btn.Enabled = false;
        m_move_up_btn.Image = Icons.TryGet(ResourceIds.UpGraySvg, new Size(20, 20));
      }

      // Move down needs a selected row that has at least one row below it.
      if (m_folder_grid.SelectedRow >= 0 && m_folder_grid.SelectedRow < (m_grid_collection.Count - 1))
      {
        m_move_down_btn.Enabled = true;
        m_move_down_btn.Image = Icons.TryGet(ResourceIds.DownSvg, new Size(20, 20));
      }
      else
      {
        m_move_down_btn.Enabled = false;
        m_move_down_btn.Image = Icons.TryGet(ResourceIds.DownGraySvg, new Size(20, 20));
      }
    }

    /// <summary>
    /// This method has been dumbed down to only be called in situations where you need to immediately persist changes, 
    /// or on OSX where OnApply() is not called when you choose a value from a combo box.
    /// </summary>
    private void OnChangeAnything()
    {
      if (HostUtils.RunningOnOSX)
        Commit();
    }

    /// <summary>
    /// Copies every control back into the settings at once, whichever control changed.
    /// </summary>
    private void Commit()
    {
      m_settings.CustomPath = m_custom_render_content_edit.Text;
      m_settings.InitialLocationCustomFolder = m_initial_custom_folder_edit.Text;

      // The checkboxes are created with ThreeState false, and Commit reads their Checked values as
      // plain booleans.
      m_settings.ShowDocuments = m_show_documents_folder_check.Checked.Value;
      m_settings.ShowCustom = m_show_custom_folders_check.Checked.Value;
      m_settings.ShowContentFolder = m_show_render_content_check.Checked.Value;
      m_settings.UseDefaultLocation = m_use_default_location_radio.Checked;
      // LastOpenedFolder is the result whenever neither of the other two radios is checked,
      // including when no radio is checked at all. If both were checked, CustomFolder would win
      // because it is tested first.
      var location = SupportOptions.RdkInitialLocation.LastOpenedFolder;

      if (m_custom_folder_radio.Checked)
      {
        location = SupportOptions.RdkInitialLocation.CustomFolder;
      }
      else if (m_render_content_folder_radio.Checked)
      {
        location = SupportOptions.RdkInitialLocation.RenderContentFolder;
      }

      m_settings.InitialLocation = location;

      // The grid's folder list is written last, after the scalar settings.
      SaveCustomPaths();
    }

    /// <summary>
    /// Complete implementation of ILayoutSheet.OnApply()
    /// </summary>
    public void OnApply()
    {
      // On hosts other than macOS, this is the only place the settings are written.
      Commit();
    }

    /// <summary>
    /// Complete implementation of ILayoutSheet.OnActivate()
    /// </summary>
    public void OnActivate(bool activate)
    {
      // Reloads the controls from the settings each time the page is activated, unless a grid
      // folder dialog is open. Deactivation neither reloads nor commits.
      if (activate && !m_do_not_update)
      {
        DisplayData();
      }
    }
  }

  #endregion
}
