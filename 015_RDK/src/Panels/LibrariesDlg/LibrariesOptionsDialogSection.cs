/*
 * Shows and edits the render-content library settings kept in Rhino.Render.SupportOptions, as an
 * Eto panel used as one section of an options dialog. The constructor creates the controls, lays
 * them out and sets enabled states; when the panel loads, its event handlers are attached and
 * DisplayData copies the current settings into the controls, with the handlers detached meanwhile
 * so that filling the controls writes nothing back. Most handlers write their setting the moment a
 * control changes. The custom folder list in the grid is the exception: it is only written, as one
 * semicolon-joined string, by SaveCustomPaths, which OnApply and a finished grid browse call.
 * Radio buttons sit in separate sub-layouts, and each handler unchecks its sibling radios itself.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino.ApplicationSettings;
using Rhino.Render;
using Rhino.Runtime.InteropWrappers;
using Rhino.UI;
using Rhino.UI.Controls;
using RdkUtils = RDK.Utilities.RdkUtilities;
using System;
using System.Collections.Generic;
using System.IO;

namespace RDK.Panels.LibrariesDlg
{
    /// <summary>
    /// Panel whose controls mirror the library options; it holds no copy of the settings other than
    /// the folder rows in the grid.
    /// </summary>
    class LibrariesOptionsDialogSection : Panel
    {
        private CheckBox m_show_render_content_check;
        /// <summary>
        /// True while the handlers are attached. RegisterControlEvents and UnRegisterControlEvents
        /// both check it, so repeated calls never subscribe a handler twice or unsubscribe one that
        /// is not attached.
        /// </summary>
        private bool m_control_hook;
        /// <summary>
        /// Outer padding of the main table; OnSizeChanged also subtracts it when sizing the name
        /// column.
        /// </summary>
        private readonly int m_main_table_padding = 2;
        /// <summary>
        /// Left indent for most sub-tables, including the grid; OnSizeChanged subtracts it as well.
        /// </summary>
        private readonly int m_grid_left_padding = 15;
        /// <summary>
        /// Extra width held back from the name column so the two columns fit inside the grid.
        /// </summary>
        private readonly int m_column_padding = 4;
        private Divider m_folder_line;
        private Label m_folder_lb;
        private RadioButton m_use_default_library_location_radio;
        private RadioButton m_custom_radio;
        private CheckBox m_show_documents_folder_check;
        private CheckBox m_show_custom_folders_check;
        private Divider m_initial_folder_line;
        private Label m_initial_folder_lb;
        private RadioButton m_last_opened_folder_rb;
        private RadioButton m_render_content_folder_radio;
        private RadioButton m_custom_folder_radio;
        private TextBox m_custom_render_content_edit;
        private Button m_custom_edit_browse_btn;
        private TextBox m_initial_custom_folder_edit;
        private Button m_custom_folder_edit_browse_btn;
        private TreeGridView m_folder_grid;
        private TreeGridItemCollection m_grid_collection;
        private Button m_add_btn;
        private Button m_delete_btn;
        private Button m_move_up_btn;
        private Button m_move_down_btn;
        private GridColumn m_name_column;
        private GridColumn m_image_column;
        /// <summary>
        /// Set only while CellClick has a folder dialog open, so that OnActivate does not call
        /// DisplayData then. DisplayData clears the grid collection and builds new rows, so the row
        /// being edited would drop out of the list and its new path would be lost when
        /// SaveCustomPaths runs.
        /// </summary>
        private bool m_do_not_update;
        
        public LibrariesOptionsDialogSection()
        {
            m_do_not_update = false;

            // The extra section padding is applied only on macOS.
            if (Rhino.Runtime.HostUtils.RunningOnOSX)
                this.Padding = RhinoLayout.Padding(RhinoLayout.PaddingType.OptionsDialogSectionV);

            // Controls must exist before the layout places them, and EnableDisableControls reads
            // radio states and the grid selection, so these three calls must stay in this order.
            // Handlers stay detached until LoadComplete.
            InitializeComponents();
            InitializeLayout();
            EnableDisableControls();
            LoadComplete += OnLoadComplete;
            UnLoad += OnUnLoad;
        }

        /// <summary>
        /// Only the grid's folder list is written here; every other option has already been written
        /// by its handler.
        /// </summary>
        public void OnApply()
        {
            SaveCustomPaths();
        }

        /// <summary>
        /// Refills the controls from the settings each time the section is activated, except while
        /// a grid browse dialog is open. Deactivation does nothing.
        /// </summary>
        public void OnActivate(bool activate)
        {
            if (!m_do_not_update)
            {
                if(activate)
                {
                    DisplayData();
                }
            }
        }

        private void InitializeComponents()
        {
            // The check boxes are two-state because their handlers read Checked.Value, which needs
            // the box to hold true or false.
            m_show_render_content_check = new CheckBox { Text = Localization.LocalizeString("Show \"Render Content\" folder", 1763), ThreeState = false };
            m_folder_line = new Divider() { ForceHorizontalLine = true, Size = new Size(600, 20) };
            m_folder_lb = new Label { Text = Localization.LocalizeString("Folders", 969), TextAlignment = TextAlignment.Left, VerticalAlignment = VerticalAlignment.Center };
            m_initial_folder_line = new Divider() { ForceHorizontalLine = true, Size = new Size(600, 20) };
            m_initial_folder_lb = new Label { Text = Localization.LocalizeString("Initial folder", 970), TextAlignment = TextAlignment.Left, VerticalAlignment = VerticalAlignment.Center };
            m_show_documents_folder_check = new CheckBox { Text = Localization.LocalizeString("Show \"Documents\" folder", 971), ThreeState = false };
            m_show_custom_folders_check = new CheckBox { Text = Localization.LocalizeString("Show custom folders", 972), ThreeState = false };
            m_use_default_library_location_radio = new RadioButton { Text = Localization.LocalizeString("Use default library location", 973) };
            m_custom_radio = new RadioButton { Text = Localization.LocalizeString("Custom", 974) };
            m_last_opened_folder_rb = new RadioButton { Text = Localization.LocalizeString("Last opened folder", 975) };
            m_render_content_folder_radio = new RadioButton { Text = Localization.LocalizeString("Render Content folder", 1764) };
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
                RowHeight = 22
            };
            // The grid is sized to six rows: 6 × 22 = 132.
            m_folder_grid.Height = 6 * m_folder_grid.RowHeight;
            // Name column bound to FolderElement.Name and editable, so a path can be typed in. Its
            // empty ID keeps CellClick from opening a dialog for this column.
            m_name_column = new GridColumn
            {
                DataCell = new TextBoxCell { Binding = Binding.Property((FolderElement r) => r.Name) },
                HeaderText = Localization.LocalizeString("Folder", 980),
                Width = 150,
                Editable = true,
                Sortable = false,
                ID = ""
            };
            // CellClick matches the ID "image" to open a folder dialog for the row that was
            // clicked.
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
            // All four tool buttons are 25×25 with 20×20 icons. Only the add button gets its image
            // here; the other three get theirs in EnableDisableControls, which picks a grey icon
            // when the button is disabled.
            Size small_size = new Size(25, 25);
            m_add_btn = new Button { Size = small_size };
            m_delete_btn = new Button { Size = small_size };
            m_move_up_btn = new Button { Size = small_size };
            m_move_down_btn = new Button { Size = small_size };
            m_add_btn.Image = Icon.FromResource("RDK.Resources.item_new.ico").WithSize(20, 20);
            // The grid shows this collection directly. Every change to it below is followed by
            // ReloadData so the grid redraws.
            m_grid_collection = new TreeGridItemCollection();
            m_folder_grid.DataStore = m_grid_collection;
        }

        private void InitializeLayout()
        {
            // Header row: a label beside a divider that stretches across the rest of the width.
            // The trailing null row takes the spare height in each sub-table.
            TableLayout folder_tl = new TableLayout
            {
                Spacing = new Size(5, 5),
                Rows =
                {
                    new TableRow(new TableCell(m_folder_lb, false), new TableCell(m_folder_line, true)),
                    null
                }
            };

            TableLayout initial_folder_tl = new TableLayout
            {
                Spacing = new Size(5, 5),
                Rows =
                {
                    new TableRow(new TableCell(m_initial_folder_lb, false), new TableCell(m_initial_folder_line, true)),
                    null
                }
            };

            TableLayout content_check_tl = new TableLayout
            {
                Padding = new Padding(m_grid_left_padding, 0, 0, 0),
                Spacing = new Size(5, 5),
                Rows =
                {
                    new TableRow(m_show_render_content_check, null),
                    null
                }
            };

            // The library location radios are indented 25, a little more than the other rows at
            // 15.
            TableLayout radio_tl = new TableLayout
            {
                Padding = new Padding(25, 0, 0, 0),
                Spacing = new Size(5, 5),
                Rows =
                {
                    new TableRow(m_use_default_library_location_radio, null),
                    new TableRow(m_custom_radio, null),
                    null
                }
            };

            // The null cell between the check box and the buttons takes the spare width, pushing
            // the add, delete, up and down buttons to the right edge.
            TableLayout custom_folder_tl = new TableLayout
            {
                Padding = new Padding(m_grid_left_padding, 0, 0, 0),
                Spacing = new Size(5, 5),
                Rows =
                {
                    new TableRow(
                        new TableCell(m_show_custom_folders_check),
                        null,
                        new TableCell(m_add_btn),
                        new TableCell(m_delete_btn),
                        new TableCell(m_move_up_btn),
                        new TableCell(m_move_down_btn)),
                    null
                }
            };

            TableLayout show_tl = new TableLayout
            {
                Padding = new Padding(m_grid_left_padding, 0, 0, 0),
                Spacing = new Size(5, 5),
                Rows =
                {
                    new TableRow(m_show_documents_folder_check, null),
                    null
                }
            };

            TableLayout initial_folder_radio_tl = new TableLayout
            {
                Padding = new Padding(m_grid_left_padding, 0, 0, 0),
                Spacing = new Size(5, 5),
                Rows =
                {
                    new TableRow(m_last_opened_folder_rb, null),
                    new TableRow(m_render_content_folder_radio, null),
                    new TableRow(m_custom_folder_radio, null),
                    null
                }
            };

            // Indented 35 so the path box and its Browse button sit under the Custom radio.
            TableLayout render_content_folder_tl = new TableLayout
            {
                Padding = new Padding(35, 0, 0, 0),
                Spacing = new Size(5, 5),
                Rows =
                {
                    new TableRow(
                        new TableCell(m_custom_render_content_edit, true),
                        new TableCell(m_custom_edit_browse_btn)),
                    null
                }
            };

            TableLayout custom_folder_edit_tl = new TableLayout
            {
                Padding = new Padding(m_grid_left_padding, 0, 0, 0),
                Spacing = new Size(5, 5),
                Rows =
                {
                    new TableRow(
                        new TableCell(m_initial_custom_folder_edit, true),
                        new TableCell(m_custom_folder_edit_browse_btn)),
                    null
                }
            };

            TableLayout tg_view_tl = new TableLayout
            {
                Padding = new Padding(m_grid_left_padding, 0, 0, 0),
                Spacing = new Size(5, 5),
                Rows =
                {
                    new TableRow(m_folder_grid),
                    null
                }
            };

            // Top to bottom: render content header, show check, default/custom radios, custom
            // library path, documents check, custom folders row with tool buttons, the grid, then
            // the initial folder header, its three radios and its path box.
            TableLayout tl = new TableLayout
            {
                Padding = m_main_table_padding,
                Spacing = new Size(5, 5),
                Rows =
                {
                    new TableRow(folder_tl),
                    new TableRow(content_check_tl),
                    new TableRow(radio_tl),
                    new TableRow(render_content_folder_tl),
                    new TableRow(show_tl),
                    new TableRow(custom_folder_tl),
                    new TableRow(tg_view_tl),
                    new TableRow(initial_folder_tl),
                    new TableRow(initial_folder_radio_tl),
                    new TableRow(custom_folder_edit_tl),
                    null
                }
            };

            Content = tl;
        }

        /// <summary>
        /// Sizes the name column to fill the width the image column leaves. For a panel 600 wide:
        /// 600 − 50 − 2 − 15 − 4 = 529. The null check skips this while the columns have not been
        /// created yet.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            if (m_name_column != null)
            {
                m_name_column.Width = Width - m_image_column.Width - m_main_table_padding - m_grid_left_padding - m_column_padding;
            }

            base.OnSizeChanged(e);
        }

        /// <summary>
        /// Handlers are attached only once the panel has loaded; DisplayData then fills the
        /// controls with them detached and attaches them again at its end.
        /// </summary>
        private void OnLoadComplete(object sender, EventArgs e)
        {
            RegisterControlEvents();
            DisplayData();
        }

        /// <summary>
        /// Detaching on unload stops hidden controls from writing settings.
        /// </summary>
        private void OnUnLoad(object sender, EventArgs e)
        {
            UnRegisterControlEvents();
        }

        /// <summary>
        /// Every control handler is attached here, and all of them are removed in
        /// UnRegisterControlEvents. Code that sets control values calls these two around the change
        /// so that the change does not run a handler.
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
                m_last_opened_folder_rb.CheckedChanged += OnLastOpenedFolderChanged;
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
                m_last_opened_folder_rb.CheckedChanged -= OnLastOpenedFolderChanged;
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
        /// Changing the selected row changes which of delete, up and down can be used.
        /// </summary>
        private void OnSelectionChanged(object sender, EventArgs e)
        {
            EnableDisableControls();
        }

        /// <summary>
        /// Only a click in the image column does anything. It opens a folder dialog for that row,
        /// writes the chosen folder into the row, saves the whole list at once, and redraws the
        /// grid.
        /// </summary>
        private void CellClick(object sender, GridCellMouseEventArgs e)
        {
            GridColumn column = e.GridColumn;
            if (column!=null && column.ID.Equals("image"))
            {
                m_do_not_update = true;
                try
                {
                    TreeGridCell cell = m_folder_grid.GetCellAt(e.Location);
                    // The click may be on no row, for example in empty grid space; the finally
                    // block still clears the flag.
                    if (cell == null) return;
                    FolderElement folder = (FolderElement)cell.Item;
                    SelectFolderDialog sfd = new SelectFolderDialog();
                    // On Windows the dialog always starts at the row's path. On macOS the path is
                    // passed only when the row is not empty.
                    if (Rhino.Runtime.HostUtils.RunningOnWindows)
                    {
                        sfd.Directory = folder.Name;
                    }
                    if (Rhino.Runtime.HostUtils.RunningOnOSX)
                    {
                        if(!folder.Name.Equals(""))
                            sfd.Directory = folder.Name;
                    }
                    sfd.Title = Localization.LocalizeString("Select folder", 981);
                    DialogResult result = sfd.ShowDialog(null);
                    // Both Ok and Yes count as a confirmed choice; any other result leaves the row
                    // unchanged.
                    if (result == DialogResult.Ok || result == DialogResult.Yes)
                    {
                        folder.Name = sfd.Directory;
                        SaveCustomPaths();
                        m_folder_grid.ReloadData();
                    }
                }
                finally
                {
                    m_do_not_update = false;
                }
            }
        }

        /// <summary>
        /// The new row is blank. SaveCustomPaths skips blank names, so nothing is stored until a
        /// path is typed or browsed into the row.
        /// </summary>
        private void OnAddClick(object sender, EventArgs e)
        {
            FolderElement fe = new FolderElement();
            m_grid_collection.Add(fe);
            m_folder_grid.ReloadData();
            EnableDisableControls();
        }

        /// <summary>
        /// Only the selected row is removed, and nothing is saved here; the shorter list is stored
        /// on OnApply or on the next grid browse.
        /// </summary>
        private void OnRemoveClick(object sender, EventArgs e)
        {
            FolderElement fe = m_folder_grid.SelectedItem as FolderElement;
            if(fe!=null)
            {
                m_grid_collection.Remove(fe);
                m_folder_grid.ReloadData();
                EnableDisableControls();
            }
        }

        /// <summary>
        /// EnableDisableControls enables this button only when SelectedRow &gt; 0, so the target
        /// index is at least 0. For example, the row at index 2 moves to index 1.
        /// </summary>
        private void OnMoveUpClick(object sender, EventArgs e)
        {
            m_grid_collection.Move(m_folder_grid.SelectedRow, m_folder_grid.SelectedRow - 1);
            m_folder_grid.ReloadData();
            EnableDisableControls();
        }

        /// <summary>
        /// This button is enabled only when SelectedRow &lt; Count − 1. With 4 rows and row 1
        /// selected, the row moves to index 2.
        /// </summary>
        private void OnMoveDownClick(object sender, EventArgs e)
        {
            m_grid_collection.Move(m_folder_grid.SelectedRow, m_folder_grid.SelectedRow + 1);
            m_folder_grid.ReloadData();
            EnableDisableControls();
        }

        /// <summary>
        /// The dialog starts in the current text only if that folder exists.
        /// </summary>
        private void OnInitialCustomFolderBrowseClick(object sender, EventArgs e)
        {
            SelectFolderDialog sfd = new SelectFolderDialog {Title = Localization.LocalizeString("Select initial custom library folder", 982)};
            if (Directory.Exists(m_initial_custom_folder_edit.Text))
            {
                sfd.Directory = m_initial_custom_folder_edit.Text;
            }
            DialogResult result = sfd.ShowDialog(null);
            if (result == DialogResult.Ok || result == DialogResult.Yes)
            {
                // The text is set with the handlers detached, so OnInitialCustomFolderEditChanged
                // does not fire; the setting is then written directly with the chosen folder.
                UnRegisterControlEvents();
                m_initial_custom_folder_edit.Text = sfd.Directory;
                RegisterControlEvents();
                Rhino.Render.SupportOptions.SetLibrariesInitialLocationCustomFolder(sfd.Directory);
                // Recolour both path boxes now that the text has changed.
                UpdateEditBoxColors();
            }
        }

        /// <summary>
        /// Same steps as the initial folder browse, but for the custom library path.
        /// </summary>
        private void OnCustomRenderContentBrowseClick(object sender, EventArgs e)
        {
            SelectFolderDialog sfd = new SelectFolderDialog {Title = Localization.LocalizeString("Select custom library folder", 983)};
            if (Directory.Exists(m_custom_render_content_edit.Text))
            {
                sfd.Directory = m_custom_render_content_edit.Text;
            }
            DialogResult result = sfd.ShowDialog(null);
            if (result == DialogResult.Ok || result == DialogResult.Yes)
            {
                UnRegisterControlEvents();
                m_custom_render_content_edit.Text = sfd.Directory;
                RegisterControlEvents();
                Rhino.Render.SupportOptions.SetCustomLibraryPath(sfd.Directory);
                UpdateEditBoxColors();
            }
        }

        /// <summary>
        /// Handlers are detached first, so unchecking the sibling radios does not run their
        /// handlers. The location is written only when this radio becomes checked; when it is
        /// unchecked, only the enabled states are refreshed.
        /// </summary>
        private void OnLastOpenedFolderChanged(object sender, EventArgs e)
        {
            UnRegisterControlEvents();
            if (m_last_opened_folder_rb.Checked)
            {
                m_render_content_folder_radio.Checked = false;
                m_custom_folder_radio.Checked = false;
                Rhino.Render.SupportOptions.SetLibrariesInitialLocation(SupportOptions.RdkInitialLocation.LastOpenedFolder);
            }
            EnableDisableControls();
            RegisterControlEvents();
        }

        /// <summary>
        /// Same pattern, for the Render Content folder as the starting location.
        /// </summary>
        private void OnRenderContentFolderChanged(object sender, EventArgs e)
        {
            UnRegisterControlEvents();
            if (m_render_content_folder_radio.Checked)
            {
                m_last_opened_folder_rb.Checked = false;
                m_custom_folder_radio.Checked = false;
                Rhino.Render.SupportOptions.SetLibrariesInitialLocation(SupportOptions.RdkInitialLocation.RenderContent);
            }
            EnableDisableControls();
            RegisterControlEvents();
        }

        private void UpdateEditBoxColors()
        {
            UpdateEditBoxColor(m_custom_render_content_edit);
            UpdateEditBoxColor(m_initial_custom_folder_edit);
        }

        /// <summary>
        /// Sets the box's background to the window background paint colour, or to the system
        /// control background on macOS. A box whose text is not empty but names no existing folder
        /// is blended 30% toward red. Empty text keeps the normal colour.
        /// </summary>
        private void UpdateEditBoxColor(TextBox e)
        {
            Color colour = Rhino.UI.EtoExtensions.ToEto(AppearanceSettings.GetPaintColor(PaintColor.WindowBackground));
            if (Rhino.Runtime.HostUtils.RunningOnOSX)
                colour = SystemColors.ControlBackground;

            if (RdkUtils.IsNotEmpty(e.Text) && !Directory.Exists(e.Text))
            {
                colour = Color.Blend(colour, Colors.Red, 0.3f);
            }
            e.BackgroundColor = colour;
        }

        /// <summary>
        /// Each text change writes the text straight to the setting, whether or not the folder
        /// exists; only the red tint shows that it does not.
        /// </summary>
        private void OnInitialCustomFolderEditChanged(object sender, EventArgs e)
        {
            UnRegisterControlEvents();
            Rhino.Render.SupportOptions.SetLibrariesInitialLocationCustomFolder(m_initial_custom_folder_edit.Text);
            RegisterControlEvents();
            UpdateEditBoxColors();
        }

        /// <summary>
        /// Same as above, for the custom library path.
        /// </summary>
        private void OnCustomRenderContentEditChanged(object sender, EventArgs e)
        {
            UnRegisterControlEvents();
            Rhino.Render.SupportOptions.SetCustomLibraryPath(m_custom_render_content_edit.Text);
            RegisterControlEvents();
            UpdateEditBoxColors();
        }

        /// <summary>
        /// Same pattern as the other initial location radios, for Custom folder; checking it also
        /// enables the initial folder path box and its Browse button.
        /// </summary>
        private void OnCustomFolderRadioChanged(object sender, EventArgs e)
        {
            UnRegisterControlEvents();
            if (m_custom_folder_radio.Checked)
            {
                m_render_content_folder_radio.Checked = false;
                m_last_opened_folder_rb.Checked = false;
                Rhino.Render.SupportOptions.SetLibrariesInitialLocation(SupportOptions.RdkInitialLocation.CustomFolder);
            }
            EnableDisableControls();
            RegisterControlEvents();
        }

        /// <summary>
        /// The default and custom radios form a pair stored as one flag. Checking either one sets
        /// the flag, and EnableDisableControls turns the custom path box on or off to match.
        /// </summary>
        private void OnUseDefaultLibraryLocationChanged(object sender, EventArgs e)
        {
            UnRegisterControlEvents();
            if (m_use_default_library_location_radio.Checked)
            {
                m_custom_radio.Checked = false;
                Rhino.Render.SupportOptions.SetUseDefaultLibraryPath(true);
            }
            EnableDisableControls();
            RegisterControlEvents();
        }

        private void OnCustomRadioChanged(object sender, EventArgs e)
        {
            UnRegisterControlEvents();
            if (m_custom_radio.Checked)
            {
                m_use_default_library_location_radio.Checked = false;
                Rhino.Render.SupportOptions.SetUseDefaultLibraryPath(false);

            }
            EnableDisableControls();
            RegisterControlEvents();
        }

        /// <summary>
        /// The three show check boxes write their setting the moment they change.
        /// </summary>
        private void OnShowDocumentsFolderChanged(object sender, EventArgs e)
        {
            Rhino.Render.SupportOptions.SetShowDocuments(m_show_documents_folder_check.Checked.Value);
        }

        private void OnShowCustomFoldersChanged(object sender, EventArgs e)
        {
            Rhino.Render.SupportOptions.SetShowCustom(m_show_custom_folders_check.Checked.Value);
        }

        private void OnShowRenderContentChanged(object sender, EventArgs e)
        {
            Rhino.Render.SupportOptions.SetShowRenderContent(m_show_render_content_check.Checked.Value);
        }

        /// <summary>
        /// Copies every setting into the controls with the handlers detached, so nothing is written
        /// back while the controls are filled. The handlers are attached again at the end.
        /// </summary>
        private void DisplayData()
        {
            UnRegisterControlEvents();

            m_show_render_content_check.Checked = Rhino.Render.SupportOptions.ShowRenderContent();
            m_show_documents_folder_check.Checked = Rhino.Render.SupportOptions.ShowDocuments();
            m_show_custom_folders_check.Checked = Rhino.Render.SupportOptions.ShowCustom();
            m_use_default_library_location_radio.Checked = Rhino.Render.SupportOptions.UseDefaultLibraryPath();
            // Both radios come from the same flag, so exactly one of them is checked.
            m_custom_radio.Checked = !Rhino.Render.SupportOptions.UseDefaultLibraryPath();


            // If the stored location is none of the three handled values, the radios keep whatever
            // state they had.
            SupportOptions.RdkInitialLocation location = Rhino.Render.SupportOptions.LibrariesInitialLocation();
            if (location == SupportOptions.RdkInitialLocation.LastOpenedFolder)
            {
                m_last_opened_folder_rb.Checked = true;
                m_render_content_folder_radio.Checked = false;
                m_custom_folder_radio.Checked = false;
            }
            if (location == SupportOptions.RdkInitialLocation.RenderContent)
            {
                m_last_opened_folder_rb.Checked = false;
                m_render_content_folder_radio.Checked = true;
                m_custom_folder_radio.Checked = false;
            }
            if (location == SupportOptions.RdkInitialLocation.CustomFolder)
            {
                m_last_opened_folder_rb.Checked = false;
                m_render_content_folder_radio.Checked = false;
                m_custom_folder_radio.Checked = true;
            }

            string custom_library_path = Rhino.Render.SupportOptions.CustomLibraryPath();
            // When no custom library path is stored, the box shows the libraries root folder. A
            // native call fills a StringHolder with that folder, and the using block disposes the
            // holder.
            if (custom_library_path == null)
            {
                using (StringHolder sh = new StringHolder())
                {
                    IntPtr ptr_string = sh.NonConstPointer();
                    UnsafeNativeMethods.Rdk_Globals_RhRdkLibrariesRootFolder(ptr_string);
                    m_custom_render_content_edit.Text = sh.ToString();
                }
            }
            else
            {
                m_custom_render_content_edit.Text = custom_library_path;
            }
            m_initial_custom_folder_edit.Text = Rhino.Render.SupportOptions.LibrariesInitialLocationCustomFolder();

            // The list is stored as one string with ';' between entries. For "C:\A;D:\B" the grid
            // gets two rows. Splitting "A;;B" gives an empty middle row, which SaveCustomPaths
            // later drops.
            string paths = Rhino.Render.SupportOptions.CustomPaths();
            // Rows are rebuilt from scratch, so unsaved grid edits are discarded here.
            m_grid_collection.Clear();
            if (RdkUtils.IsNotEmpty(paths))
            {
                string[] array = paths.Split(new[] { ';' });
                foreach (string path in array)
                {
                    FolderElement fe = new FolderElement { Name = path };
                    m_grid_collection.Add(fe);
                }
            }
            m_folder_grid.ReloadData();
            EnableDisableControls();
            UpdateEditBoxColors();
            RegisterControlEvents();
        }

        /// <summary>
        /// Joins the non-empty row names with ';' and stores the result. For example, rows "A", "",
        /// "B" are saved as "A;B". No separator follows the last name, and with no non-empty rows
        /// an empty string is stored.
        /// </summary>
        private void SaveCustomPaths()
        {
            string paths = "";
            int i = 0;
            List<FolderElement> temp_list = new List<FolderElement>();
            foreach (FolderElement fe in m_grid_collection)
            {
                if (!fe.Name.Equals(string.Empty))
                {
                    temp_list.Add(fe);
                }
            }
            foreach (FolderElement fe in temp_list)
            {
                paths += fe.Name;
                if (i != temp_list.Count - 1) { paths += ";"; }
                i++;
            }
            SupportOptions.SetCustomPaths(paths);
        }

        /// <summary>
        /// Refreshes enabled states and button icons from the current radios and grid selection.
        /// SelectedRow is below 0 when no row is selected.
        /// </summary>
        private void EnableDisableControls()
        {
            // The custom library path box and its Browse button follow the Custom radio; the
            // initial folder path box and its Browse button follow the Custom folder radio.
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

            // Up needs a row above the selection, so it is disabled for index 0.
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

            // Down needs a row below the selection. With 3 rows and index 2 selected, delete and
            // up are enabled and down is disabled.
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
    }
}
