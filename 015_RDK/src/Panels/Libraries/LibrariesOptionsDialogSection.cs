/*
 * Shows and edits the library folder settings of the render content libraries in an Eto.Forms
 * panel. It has check boxes, two radio groups, two folder text boxes and a grid of custom folders.
 * DisplayData reads every value from SupportOptions into the controls, and Commit writes them all
 * back. Control events are attached only after LoadComplete, and they are detached around any
 * change the code makes itself, so that loading values never runs the change handlers. On macOS
 * every change commits at once through OnChangeAnything; on other platforms values are written
 * only when the host calls OnApply.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Render;
using Rhino.Runtime;
using Rhino.UI;
using Rhino.UI.Controls;
using RDK.Utilities;

namespace RDK.Panels.Libraries
{
  /// <summary>
  /// Options panel whose public OnApply and OnActivate are called from outside to save the settings
  /// or to reload them.
  /// </summary>
  class LibrariesOptionsDialogSection : Panel
  {
    /// <summary>
    /// Order matters: the controls must exist before the layout places them, and before
    /// EnableDisableControls reads them and sets the button icons. Event handlers are attached
    /// later, in OnLoadComplete, so none of this setup fires them.
    /// </summary>
    public LibrariesOptionsDialogSection()
    {
      m_do_not_update = false;
      // Only on macOS does the panel get extra small padding around its whole content.
      if (HostUtils.RunningOnOSX)
      {
        Padding = RhinoLayout.Padding(RhinoLayout.PaddingType.SmallSpacing);
      }
      InitializeComponents();
      InitializeLayout();
      EnableDisableControls();
      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;
    }

    /// <summary>
    /// Creates every control with a localized label. The tree grid is bound to m_grid_collection,
    /// whose rows are FolderElement items: the first column edits Name as text, and the second
    /// shows a FolderBrowseButton cell.
    /// </summary>
    void InitializeComponents()
    {
      m_show_render_content_check = new CheckBox { Text = Localization.LocalizeString("Show \"Render Content\" folder", 1763), ThreeState = false };
      m_folder_line = new Divider { ForceHorizontalLine = true, Size = new Size(600, 20) };
      m_folder_label = new Label { Text = Localization.LocalizeString("Folders", 969), TextAlignment = TextAlignment.Left, VerticalAlignment = VerticalAlignment.Center };
      m_initial_folder_line = new Divider { ForceHorizontalLine = true, Size = new Size(600, 20) };
      m_initial_folder_label = new Label { Text = Localization.LocalizeString("Initial folder", 970), TextAlignment = TextAlignment.Left, VerticalAlignment = VerticalAlignment.Center };
      m_show_documents_folder_check = new CheckBox { Text = Localization.LocalizeString("Show \"Documents\" folder", 971), ThreeState = false };
      m_show_custom_folders_check = new CheckBox { Text = Localization.LocalizeString("Show custom folders", 972), ThreeState = false };
      m_use_default_library_location_radio = new RadioButton { Text = Localization.LocalizeString("Use default library location", 973) };
      m_custom_radio = new RadioButton { Text = Localization.LocalizeString("Custom", 974) };
      m_last_opened_folder_radio = new RadioButton { Text = Localization.LocalizeString("Last opened folder", 975) };
      m_render_content_folder_radio = new RadioButton { Text = Localization.LocalizeString("Render Content folder", 1764) };
      m_custom_folder_radio = new RadioButton { Text = Localization.LocalizeString("Custom folder", 977) };
      m_custom_render_content_edit = new TextBox();
      m_custom_edit_browse_btn = new Button { Text = Localization.LocalizeString("Browse", 978) };
      m_initial_custom_folder_edit = new TextBox();
      m_custom_folder_edit_browse_btn = new Button { Text = Localization.LocalizeString("Browse", 979) };
      m_folder_grid = new TreeGridView { AllowMultipleSelection = false, ShowHeader = true, GridLines = GridLines.Both, RowHeight = 22 }; 
      // Tall enough for six rows: 6 * 22 = 132 pixels.
      m_folder_grid.Height = 6 * m_folder_grid.RowHeight;
      m_name_column = new GridColumn
      {
        DataCell = new TextBoxCell { Binding = Binding.Property<FolderElement, string>(r => r.Name) },
        HeaderText = Localization.LocalizeString("Folder", 980),
        Width = 150,
        Editable = true,
        Sortable = false,
        ID = ""
      };
      m_image_column = new GridColumn
      {
        DataCell = new FolderBrowseButton(),
        Width = 50,
        AutoSize = false,
        Editable = false,
        Sortable = false,
        ID = "image"  // This is important so that we can check for it in CellClick()
      };
      m_folder_grid.Columns.Add(m_name_column);
      m_folder_grid.Columns.Add(m_image_column);
      Size btn_size = new Size(25, 25);
      m_add_btn = new Button { Size = btn_size };
      m_delete_btn = new Button { Size = btn_size };
      m_move_up_btn = new Button { Size = btn_size };
      m_move_down_btn = new Button { Size = btn_size };
      // Only the add button gets a fixed icon. The delete, up and down icons are picked in
      // EnableDisableControls, which swaps between normal and gray images depending on the
      // selection.
      m_add_btn.Image = Icon.FromResource("RDK.Resources.tool_new.ico").WithSize(20, 20);
      // The grid shows whatever m_grid_collection holds, so the handlers change the collection and
      // then call ReloadData.
      m_grid_collection = new TreeGridItemCollection();
      m_folder_grid.DataStore = m_grid_collection;
    }

    /// <summary>
    /// Each group is its own small table, indented by m_grid_left_padding (15) or by a fixed 25 or
    /// 35 pixels. The trailing null row in each table takes up any extra vertical space.
    /// </summary>
    private void InitializeLayout()
    {
      TableLayout folder_layout = new TableLayout
      {
        Spacing = new Size(5, 5),
        Rows =
        {
          new TableRow(new TableCell(m_folder_label,false),new TableCell(m_folder_line,true)),
          null
        }
      };

      TableLayout initial_layout = new TableLayout
      {
        Spacing = new Size(5, 5),
        Rows =
        {
          new TableRow(new TableCell(m_initial_folder_label,false),new TableCell(m_initial_folder_line,true)),
          null
        }
      };

      TableLayout render_content = new TableLayout
      {
        Padding = new Padding(m_grid_left_padding, 0, 0, 0),
        Spacing = new Size(5, 5),
        Rows =
        {
          new TableRow(m_show_render_content_check,null),
          null
        }
      };

      TableLayout default_layout = new TableLayout
      {
        Padding = new Padding(25, 0, 0, 0),
        Spacing = new Size(5, 5),
        Rows =
        {
          new TableRow(m_use_default_library_location_radio,null),
          new TableRow(m_custom_radio,null),
          null
        }
      };

      TableLayout custom_folder_layout = new TableLayout
      {
        Padding = new Padding(m_grid_left_padding, 0, 0, 0),
        Spacing = new Size(5, 5),
        Rows =
        {
          new TableRow(
            new TableCell(m_show_custom_folders_check, false),
            new TableCell(null, true),
            new TableCell(m_add_btn, false),
            new TableCell(m_delete_btn, false),
            new TableCell(m_move_up_btn, false),
            new TableCell(m_move_down_btn, false)
          ),
          null
        }
      };

      TableLayout show_docs_layout = new TableLayout
      {
        Padding = new Padding(m_grid_left_padding, 0, 0, 0),
        Spacing = new Size(5, 5),
        Rows =
        {
          new TableRow(m_show_documents_folder_check,null),
          null
        }
      };

      TableLayout initial_folder = new TableLayout
      {
        Padding = new Padding(m_grid_left_padding, 0, 0, 0),
        Spacing = new Size(5, 5),
        Rows =
        {
          new TableRow(m_last_opened_folder_radio,null),
          new TableRow(m_render_content_folder_radio,null),
          new TableRow(m_custom_folder_radio,null),
          null
        }
      };     

      TableLayout custom_file_layout= new TableLayout
      {
        Padding = new Padding(35, 0, 0, 0),
        Spacing = new Size(5, 5),
        Rows =
        {
          new TableRow(new TableCell(m_custom_render_content_edit,true), new TableCell(m_custom_edit_browse_btn,false)),
          null
        }
      };

      TableLayout custom_folder = new TableLayout
      {
        Padding = new Padding(m_grid_left_padding, 0, 0, 0),
        Spacing = new Size(5, 5),
        Rows =
        {
          new TableRow(new TableCell(m_initial_custom_folder_edit,true), new TableCell(m_custom_folder_edit_browse_btn,false)),
          null
        }
      };

      TableLayout grid_layout = new TableLayout
      {
        Padding = new Padding(m_grid_left_padding, 0, 0, 0),
        Spacing = new Size(5, 5),
        Rows =
        {
          new TableRow(m_folder_grid),
          null
        }
      };

      // Stacks the groups from top to bottom: the folders header, the Render Content check box,
      // the default/custom library radios, the custom library path, the Documents check box, the
      // custom folders check box with its buttons, the grid, then the initial folder header, its
      // three radios and the initial custom folder path.
      TableLayout main_layout = new TableLayout
      {
        Padding=m_main_table_padding,
        Spacing = new Size(5, 5),
        Rows =
        {
          new TableRow(folder_layout),
          new TableRow(render_content),
          new TableRow(default_layout),
          new TableRow(custom_file_layout),
          new TableRow(show_docs_layout),
          new TableRow(custom_folder_layout),
          new TableRow(grid_layout),
          new TableRow(initial_layout),
          new TableRow(initial_folder),
          new TableRow(custom_folder),
          null
        }
      };

      Content = main_layout;
    }

    /// <summary>
    /// Stretches the name column to fill the width left over after the image column and the
    /// paddings. For example, a panel 600 wide gives 600 - 50 - 2 - 15 - 4 = 529 for the name
    /// column.
    /// </summary>
    protected override void OnSizeChanged(EventArgs e)
    {
      // Guards against a size change that arrives before InitializeComponents has created the
      // columns.
      if (m_name_column != null)
      {
        m_name_column.Width = Width - m_image_column.Width - m_main_table_padding - m_grid_left_padding - m_column_padding;
      }
      base.OnSizeChanged(e);
    }

    /// <summary>
    /// Attaches the handlers and then fills the controls from the settings. DisplayData detaches
    /// them while it loads values and attaches them again at its end.
    /// </summary>
    void OnLoadComplete(object sender, EventArgs e)
    {
      RegisterControlEvents();
      DisplayData();
    }

    /// <summary>
    /// Detaching on unload stops the panel from reacting to its controls while it is not shown.
    /// </summary>
    void OnUnLoad(object sender, EventArgs e)
    {
      UnRegisterControlEvents();
    }

    /// <summary>
    /// m_control_hook makes this idempotent: calling it twice does not attach each handler twice,
    /// which would run every handler twice per event. UnRegisterControlEvents checks the same flag
    /// the opposite way.
    /// </summary>
    private void RegisterControlEvents()
    {
      if (!m_control_hook)
      {
        m_show_render_content_check.CheckedChanged += OnShowRenderContentChanged;
        m_show_documents_folder_check.CheckedChanged += OnShowDocumentsFolderChanged;
        m_show_custom_folders_check.CheckedChanged += OnShowCustomFoldersChanged;
        m_use_default_library_location_radio.CheckedChanged += OnUseDefaultLibraryLocationChanged;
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
        m_use_default_library_location_radio.CheckedChanged -= OnUseDefaultLibraryLocationChanged;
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

    /// <summary>
    /// The enabled state of the delete and move buttons depends on which row is selected.
    /// </summary>
    void OnSelectionChanged(object sender, EventArgs e)
    {
      EnableDisableControls();
    }

    /// <summary>
    /// Reacts only to clicks in the column whose ID is "image". It opens a folder picker and writes
    /// the chosen path into that row's FolderElement.
    /// </summary>
    void CellClick(object sender, GridCellMouseEventArgs e)
    {
      if (e.GridColumn != null && e.GridColumn.ID == "image")
      {
        // OnActivate checks this flag and skips DisplayData while it is set. DisplayData would
        // clear and rebuild the grid collection under the open dialog.
        m_do_not_update = true; // Show Dialog => Loses Focus => Updates => performs this CellClick again => Crash
        try
        {
          var cell = m_folder_grid.GetCellAt(e.Location);
          if (cell == null)
          {
            return;
          }
          var folder_dialog = new SelectFolderDialog { Title = Localization.LocalizeString("Select folder", 981) };
          // The grid is filled only with FolderElement items, so the cast gives the row that was
          // clicked. The picker starts in that row's folder when the row has a name.
          FolderElement fe = cell.Item as FolderElement;
          if (fe.Name.IsNotEmpty())
          {
            folder_dialog.Directory = fe.Name;
          }
          var result = folder_dialog.ShowDialog(null);
          // Ok or Yes both count as accepting the dialog; any other result leaves the row
          // unchanged.
          if (result == DialogResult.Ok || result == DialogResult.Yes)
          {
            fe.Name = folder_dialog.Directory;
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

    /// <summary>
    /// Appends an empty row at the end of the grid. Nothing is committed here: SaveCustomPaths
    /// skips entries with empty names, so the stored path string would not change.
    /// </summary>
    void OnAddClick(object sender, EventArgs e)
    {
      FolderElement fe = new FolderElement();
      m_grid_collection.Add(fe);
      m_folder_grid.ReloadData();
      EnableDisableControls();
    }

    /// <summary>
    /// Removes the selected row. The delete button is enabled only when SelectedRow &gt;= 0, so a
    /// row is selected whenever this runs.
    /// </summary>
    void OnRemoveClick(object sender, EventArgs e)
    {
      var tgi = m_folder_grid.SelectedItem;
      m_grid_collection.Remove(tgi);
      m_folder_grid.ReloadData();
      OnChangeAnything();
      EnableDisableControls();
    }

    /// <summary>
    /// Moves the selected row one place up; for example, row 2 becomes row 1. The up button is
    /// enabled only for SelectedRow &gt; 0, so the target index is never negative. Focus goes back
    /// to the grid so the row can still be worked with.
    /// </summary>
    void OnMoveUpClick(object sender, EventArgs e)
    {
      m_grid_collection.Move(m_folder_grid.SelectedRow, m_folder_grid.SelectedRow - 1);
      m_folder_grid.ReloadData();
      m_folder_grid.Focus();
      OnChangeAnything();
      EnableDisableControls();
    }

    /// <summary>
    /// Moves the selected row one place down. With 3 rows, row 1 becomes row 2, and row 2 cannot
    /// move because the down button is disabled when SelectedRow is Count - 1.
    /// </summary>
    void OnMoveDownClick(object sender, EventArgs e)
    {
      m_grid_collection.Move(m_folder_grid.SelectedRow, m_folder_grid.SelectedRow + 1);
      m_folder_grid.ReloadData();
      m_folder_grid.Focus();
      OnChangeAnything();
      EnableDisableControls();
    }

    /// <summary>
    /// The picker starts in the typed folder only if that folder exists.
    /// </summary>
    void OnInitialCustomFolderBrowseClick(object sender, EventArgs e)
    {
      var folder_dialog = new SelectFolderDialog { Title = Localization.LocalizeString("Select initial custom library folder", 982) };

      if (Directory.Exists(m_initial_custom_folder_edit.Text))
      {
        folder_dialog.Directory = m_initial_custom_folder_edit.Text;
      }

      var result = folder_dialog.ShowDialog(null);

      // The text is set with the handlers detached so OnInitialCustomFolderEditChanged does not
      // fire. The commit and the recoloring it would have done are then called directly, once.
      if (result == DialogResult.Ok || result == DialogResult.Yes)
      {
        UnRegisterControlEvents();
        m_initial_custom_folder_edit.Text = folder_dialog.Directory;
        RegisterControlEvents();
        OnChangeAnything();
        UpdateEditBoxColors();
      }
    }

    /// <summary>
    /// Works like OnInitialCustomFolderBrowseClick, but for the custom Render Content library path.
    /// </summary>
    void OnCustomRenderContentBrowseClick(object sender, EventArgs e)
    {
      var folder_dialog = new SelectFolderDialog
      {
        Directory = m_custom_render_content_edit.Text,
        Title = LOC.STR("Select custom Render Content folder")
      };

      if (Directory.Exists(m_custom_render_content_edit.Text))
      {
        folder_dialog.Directory = m_custom_render_content_edit.Text;
      }
      
      var result = folder_dialog.ShowDialog(null);

      if (result == DialogResult.Ok || result == DialogResult.Yes)
      {
        UnRegisterControlEvents();
        m_custom_render_content_edit.Text = folder_dialog.Directory;
        RegisterControlEvents();
        OnChangeAnything();
        UpdateEditBoxColors();
      }
    }

    /// <summary>
    /// The three initial-location radios are kept exclusive by hand. Handlers are detached while
    /// the other two are cleared, so their own handlers do not cascade. Commit and enable updates
    /// run even when this radio was just unchecked.
    /// </summary>
    void OnLastOpenedFolderChanged(object sender, System.EventArgs e)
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

    /// <summary>
    /// Same exclusion pattern as OnLastOpenedFolderChanged, for the Render Content folder radio.
    /// </summary>
    void OnRenderContentFolderChanged(object sender, System.EventArgs e)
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

    /// <summary>
    /// Both path boxes are recolored together, because this is called after a change to either one.
    /// </summary>
    void UpdateEditBoxColors()
    {
      UpdateEditBoxColor(m_custom_render_content_edit);
      UpdateEditBoxColor(m_initial_custom_folder_edit);
    }

    /// <summary>
    /// Tints a box when its non-empty text names a folder that does not exist: the background is
    /// blended 30% toward red. An empty box or an existing folder keeps the normal control
    /// background.
    /// </summary>
    void UpdateEditBoxColor(TextBox e)
    {
      var col = SystemColors.ControlBackground;
      if (e.Text.IsNotEmpty() && !Directory.Exists(e.Text))
      {
        col = Color.Blend(col, Colors.Red, 0.3f);
      }
      e.BackgroundColor = col;
    }

    /// <summary>
    /// Runs on every keystroke, so on macOS each character typed is committed and the color is
    /// checked again.
    /// </summary>
    void OnInitialCustomFolderEditChanged(object sender, System.EventArgs e)
    {
      OnChangeAnything();
      UpdateEditBoxColors();
    }

    void OnCustomRenderContentEditChanged(object sender, System.EventArgs e)
    {
      OnChangeAnything();
      UpdateEditBoxColors();
    }

    /// <summary>
    /// Same exclusion pattern, for the custom initial folder radio. This radio also enables or
    /// disables the initial custom folder box and its browse button.
    /// </summary>
    void OnCustomFolderRadioChanged(object sender, System.EventArgs e)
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
    /// The default and custom library radios form an exclusive pair, kept in step by hand here and
    /// in OnCustomRadioChanged.
    /// </summary>
    void OnUseDefaultLibraryLocationChanged(object sender, System.EventArgs e)
    {
      UnRegisterControlEvents();
     
      if (m_use_default_library_location_radio.Checked)
      {
        m_custom_radio.Checked = false;
      }

      OnChangeAnything();
      EnableDisableControls();
      RegisterControlEvents();
    }

    /// <summary>
    /// Checking Custom enables the custom library path box and its browse button through
    /// EnableDisableControls.
    /// </summary>
    void OnCustomRadioChanged(object sender, System.EventArgs e)
    {
      UnRegisterControlEvents();

      if (m_custom_radio.Checked)
      {
        m_use_default_library_location_radio.Checked = false;
      }

      OnChangeAnything();
      EnableDisableControls();
      RegisterControlEvents();
    }

    /// <summary>
    /// The three check boxes need no extra logic beyond committing on macOS.
    /// </summary>
    void OnShowDocumentsFolderChanged(object sender, System.EventArgs e)
    {
      OnChangeAnything();
    }

    void OnShowCustomFoldersChanged(object sender, System.EventArgs e)
    {
      OnChangeAnything();
    }

    void OnShowRenderContentChanged(object sender, System.EventArgs e)
    {
      OnChangeAnything();
    }
 
    /// <summary>
    /// Reloads every control from SupportOptions with the handlers detached, so setting values does
    /// not trigger commits. The custom library radio is always the opposite of the default one.
    /// </summary>
    void DisplayData()
    {
      UnRegisterControlEvents();

      m_show_render_content_check.Checked = SupportOptions.ShowRenderContent();
      m_show_documents_folder_check.Checked = SupportOptions.ShowDocuments();
      m_show_custom_folders_check.Checked = SupportOptions.ShowCustom();
      m_use_default_library_location_radio.Checked = SupportOptions.UseDefaultLibraryPath();
      m_custom_radio.Checked = !m_use_default_library_location_radio.Checked;

      var init_loc = SupportOptions.LibrariesInitialLocation();

      // Each stored initial location sets one radio and clears the other two. A value that matches
      // none of the three leaves the radios as they were.
      if (init_loc == SupportOptions.RdkInitialLocation.RecentFolderLocation)
      {
        m_last_opened_folder_radio.Checked = true;
        m_render_content_folder_radio.Checked = false;
        m_custom_folder_radio.Checked = false;
      }

      if (init_loc == SupportOptions.RdkInitialLocation.RenderContentLocation)
      {
        m_last_opened_folder_radio.Checked = false;
        m_render_content_folder_radio.Checked = true;
        m_custom_folder_radio.Checked = false;
      }

      if (init_loc == SupportOptions.RdkInitialLocation.CustomFolderLocation)
      {
        m_last_opened_folder_radio.Checked = false;
        m_render_content_folder_radio.Checked = false;
        m_custom_folder_radio.Checked = true;
      }

      m_custom_render_content_edit.Text = SupportOptions.CustomLibraryPath();
      m_initial_custom_folder_edit.Text = SupportOptions.LibrariesInitialLocationCustomFolder();

      // The custom folders are stored as one semicolon-separated string. "C:\A;D:\B" becomes two
      // rows, and an empty string leaves the grid empty. Consecutive separators produce rows with
      // empty names.
      m_grid_collection.Clear();
      string paths = SupportOptions.CustomPaths();

      if (paths.IsNotEmpty())
      {
        var tokens = paths.Split(';');
        foreach (var token in tokens)
        {
          FolderElement fe = new FolderElement { Name = token };
          m_grid_collection.Add(fe);
        }
      }
      m_folder_grid.ReloadData();

      // Runs after loading, because the radio states and the grid contents decide what is enabled.
      EnableDisableControls();
      UpdateEditBoxColors();
      UpdateEditBoxColors();

      RegisterControlEvents();
    }

    /// <summary>
    /// Joins the names of all non-empty rows with ';' and no trailing separator. Rows named "A", ""
    /// and "B" are saved as "A;B".
    /// </summary>
    void SaveCustomPaths()
    {
      List<FolderElement> non_empty_elements = new List<FolderElement>();

      foreach (FolderElement element in m_grid_collection)
      {
        if (element.Name.IsNotEmpty())
        {
          non_empty_elements.Add(element);
        }
      }

      int ndx = 0;
      string path = "";

      foreach (FolderElement element in non_empty_elements)
      {
        path += element.Name;

        // Adds a separator after every entry but the last. With two entries, ndx 0 < 1 adds ';'
        // and ndx 1 < 1 does not.
        if (ndx++ < non_empty_elements.Count-1)
        {
          path += ";";
        }
      }

      SupportOptions.SetCustomPaths(path);
    }
   
    /// <summary>
    /// The path boxes follow their radios. The grid buttons follow the selection: delete needs any
    /// selected row, up needs a row after the first, and down needs a row before the last.
    /// SelectedRow is -1 when nothing is selected, which disables all three.
    /// </summary>
    void EnableDisableControls()
    {
      m_custom_render_content_edit.Enabled = m_custom_radio.Checked;
      m_custom_edit_browse_btn.Enabled = m_custom_radio.Checked;
      m_initial_custom_folder_edit.Enabled = m_custom_folder_radio.Checked;
      m_custom_folder_edit_browse_btn.Enabled = m_custom_folder_radio.Checked;

      if (m_folder_grid.SelectedRow >= 0)
      {
        m_delete_btn.Enabled = true;
        m_delete_btn.Image = Icon.FromResource("RDK.Resources.tool_delete.ico").WithSize(20, 20);
      }
      else
      {
        m_delete_btn.Enabled = false;
        m_delete_btn.Image = Icon.FromResource("RDK.Resources.tool_delete_gray.ico").WithSize(20, 20);
      }

      if (m_folder_grid.SelectedRow > 0)
      {
        m_move_up_btn.Enabled = true;
        m_move_up_btn.Image = Icon.FromResource("RDK.Resources.tool_up.ico").WithSize(20, 20);
      }
      else
      {
        m_move_up_btn.Enabled = false;
        m_move_up_btn.Image = Icon.FromResource("RDK.Resources.tool_up_gray.ico").WithSize(20, 20);
      }

      if (m_folder_grid.SelectedRow >= 0 && m_folder_grid.SelectedRow < m_grid_collection.Count - 1)
      {
        m_move_down_btn.Enabled = true;
        m_move_down_btn.Image = Icon.FromResource("RDK.Resources.tool_down.ico").WithSize(20, 20);
      }
      else
      {
        m_move_down_btn.Enabled = false;
        m_move_down_btn.Image = Icon.FromResource("RDK.Resources.tool_down_gray.ico").WithSize(20, 20);
      }
    }

    /// <summary>
    /// Every change handler calls this. Only on macOS does it commit at once; elsewhere changes
    /// stay in the controls until OnApply.
    /// </summary>
    void OnChangeAnything()
    {
      if (HostUtils.RunningOnOSX)
      {
        Commit();
      }
    }

    /// <summary>
    /// Writes the state of every control to SupportOptions, including the custom folder list.
    /// </summary>
    void Commit()
    {
      SupportOptions.SetCustomLibraryPath(m_custom_render_content_edit.Text);
      SupportOptions.SetLibrariesInitialLocationCustomFolder(m_initial_custom_folder_edit.Text);

      // CheckBox.Checked is a nullable bool in Eto, so it is cast before it is passed on.
      SupportOptions.SetShowDocuments((bool)m_show_documents_folder_check.Checked);
      SupportOptions.SetShowCustom((bool)m_show_custom_folders_check.Checked);
      SupportOptions.SetShowRenderContent((bool)m_show_render_content_check.Checked);
      SupportOptions.SetUseDefaultLibraryPath(m_use_default_library_location_radio.Checked);

      // The custom folder radio wins, then the Render Content radio. Recent folder is the
      // fallback, which also covers the case where no radio is checked.
      var init_loc = SupportOptions.RdkInitialLocation.RecentFolderLocation;

      if (m_custom_folder_radio.Checked)
      {
        init_loc = SupportOptions.RdkInitialLocation.CustomFolderLocation;
      }
      else if (m_render_content_folder_radio.Checked)
      {
        init_loc = SupportOptions.RdkInitialLocation.RenderContentLocation;
      }

      SupportOptions.SetLibrariesInitialLocation(init_loc);

      SaveCustomPaths();
    }

    /// <summary>
    /// Public entry used to save all values on platforms where changes are not committed as they
    /// happen.
    /// </summary>
    public void OnApply()
    {
      Commit();
    }

    /// <summary>
    /// Reloads the controls from the settings each time the panel is activated. The reload is
    /// skipped while a folder dialog opened from the grid is showing.
    /// </summary>
    public void OnActivate(bool activate)
    {
      if (activate && !m_do_not_update)
      {
        DisplayData();
      }
    }

    CheckBox m_show_render_content_check;
    /// <summary>
    /// True while the control handlers are attached; read and written only by RegisterControlEvents
    /// and UnRegisterControlEvents.
    /// </summary>
    bool m_control_hook;
    Divider m_folder_line;
    Label m_folder_label;
    RadioButton m_use_default_library_location_radio;
    RadioButton m_custom_radio;
    CheckBox m_show_documents_folder_check;
    CheckBox m_show_custom_folders_check;
    Divider m_initial_folder_line;
    Label m_initial_folder_label;
    RadioButton m_last_opened_folder_radio;
    RadioButton m_render_content_folder_radio;
    RadioButton m_custom_folder_radio;
    TextBox m_custom_render_content_edit;
    Button m_custom_edit_browse_btn;
    TextBox m_initial_custom_folder_edit;
    Button m_custom_folder_edit_browse_btn;
    TreeGridView m_folder_grid;
    /// <summary>
    /// Backing store of the grid. It holds one FolderElement per custom folder row, in display and
    /// save order.
    /// </summary>
    TreeGridItemCollection m_grid_collection;
    Button m_add_btn, m_delete_btn, m_move_up_btn, m_move_down_btn;
    GridColumn m_name_column;
    GridColumn m_image_column;
    /// <summary>
    /// Set only for the duration of the grid folder dialog in CellClick.
    /// </summary>
    bool m_do_not_update;

    /// <summary>
    /// These paddings feed both the layout and the name column width computed in OnSizeChanged.
    /// </summary>
    readonly int m_main_table_padding = 2;
    readonly int m_grid_left_padding = 15;
    readonly int m_column_padding = 4;
  }
}
