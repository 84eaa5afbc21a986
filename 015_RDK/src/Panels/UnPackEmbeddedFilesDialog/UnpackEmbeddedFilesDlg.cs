/*
 * Lists Rhino's file search paths in a one-column grid so the user can pick a folder for unpacking
 * embedded support files, add a folder at the top of the list, or delete the selected one. Add and
 * delete write straight to the application search-path settings and then rebuild the grid from
 * them. When the dialog closes, the search paths are replaced by the list saved at construction.
 * OK stores the selected row's name in Path and, if "Remember my choice" is checked, saves it as
 * the preferred unpack folder. The OK and Cancel click handlers are attached on load complete and
 * removed on unload.
 */
#pragma warning disable 1591
using System;
using System.Collections.Generic;
using Eto.Forms;
using Eto.Drawing;
using Rhino.UI;
using Rhino;

namespace RDK.Panels.UnPackEmbeddedFilesDialog
{
  [System.Runtime.InteropServices.Guid("6c6190b8-9d66-11ed-a8fc-0242ac120002")]
  internal class UnpackEmbeddedFilesDlg : RdkDialog
  {
    #region members
    /// <summary>
    /// True while the OK and Cancel click handlers are attached, so registering or unregistering
    /// twice in a row does nothing the second time.
    /// </summary>
    bool m_hook = false;
    Button m_help_button = null;
    Label m_text_lb = null;
    TreeGridView m_grid = null;

    CheckBox m_check = null;
    /// <summary>
    /// Rebuilt on every FillTable call and set as the grid's data store; each item's Name holds one
    /// search path.
    /// </summary>
    TreeGridItemCollection pathsItems;
    Button m_add_btn = null;
    Button m_delete_btn = null;
    #endregion

    public string HelpUrl => "User_Interface/Drag_and_Drop_File.htm";

    /// <summary>
    /// Search paths saved at construction; OnClosing restores the settings to exactly this list and
    /// order.
    /// </summary>
    List<string> m_initial_paths = new List<string>();
    /// <summary>
    /// The dialog's answer; stays empty unless OK is clicked with an item selected.
    /// </summary>
    public string Path = string.Empty;
    /// <summary>
    /// Ctor
    /// </summary>
    public UnpackEmbeddedFilesDlg()
	  {
      InitializeComponents();
		  InitializeLayout();
      EnableDisableControls();

      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;

      // The snapshot must be taken before any add or delete changes the settings. FillTable relies
      // on m_grid and m_delete_btn, which InitializeComponents created above.
      GetInitialFolders();
      FillTable();
    }

    /// <summary>
    /// Desktop components initialization
    /// </summary>
    private void InitializeComponents()
    {
      WindowState = WindowState.Normal;
      Title = Rhino.UI.Localization.LocalizeString("Choose folder for support files", 1857);
      MinimumSize = new Size(450, 300);
      Resizable = true;
      // Starts false; only OnOkClick closes the dialog with true.
      Result = false;

      DefaultButton = new Button { Text = Rhino.Runtime.HostUtils.RunningOnWindows ? Rhino.UI.Localization.LocalizeString("OK", 222) : Rhino.UI.Localization.LocalizeString("Apply", 223) };
      AbortButton = new Button { Text = Rhino.UI.Localization.LocalizeString("Cancel", 224) };
      m_help_button = new Button() { Text = Rhino.UI.Localization.LocalizeString("Help", 1470) };
      m_help_button.Click += (s, e) => { CallForHelp(); };
      if (Rhino.Runtime.HostUtils.RunningOnOSX)
        m_help_button.Style = "mac-help";

      m_text_lb = new Label() { Text = Rhino.UI.Localization.LocalizeString("The library file contains embedded support files. Please choose a folder to unpack these files into. The following folders are on Rhino's search path.", 1858) };
      m_grid = new TreeGridView();
      m_grid.Columns.Add(new GridColumn
      {
        ID = "folder",
        Expand = true,
        Editable = false,
        Sortable = false,
        Resizable = false,
        DataCell = new TextBoxCell { Binding = Binding.Property<TreeGridItem, string>(r => r.Name) },
        HeaderText = Rhino.UI.Localization.LocalizeString("Available folders", 1859)
      });

      m_grid.SelectedRowsChanged += OnSelectedRowsChanged;

      m_check = new CheckBox();
      m_check.ThreeState = false;
      m_check.Text = Rhino.UI.Localization.LocalizeString("Remember my choice", 1860);

      var buttonSize = new Size(25, 25);
      m_add_btn = new Button { Size = buttonSize };
      m_delete_btn = new Button { Size = buttonSize };
      // The add icon is set once here, while the delete icon is swapped between coloured and grey
      // wherever the selection is checked.
      m_add_btn.Image = Icon.FromResource("RDK.Resources.tool_new.ico").WithSize(20, 20);
      m_add_btn.Click += OnAddClick;
      m_delete_btn.Click += OnRemoveClick;
    }

    private void GetInitialFolders()
    {
      var paths = Rhino.ApplicationSettings.FileSettings.GetSearchPaths();
      for (int i = 0; i < paths.Length; i++)
      {
        m_initial_paths.Add(paths[i]);
      }
    }

    private void FillTable()
    {
      var paths = Rhino.ApplicationSettings.FileSettings.GetSearchPaths();
      pathsItems = new TreeGridItemCollection();
      for (int i = 0; i < paths.Length; i++)
      {
        var item = new TreeGridItem();
        item.Name = paths[i];
        pathsItems.Add(item);
      }

      m_grid.DataStore = pathsItems;
      // Reselects the first row after every rebuild, so with one or more paths the OK button is
      // enabled. With an empty list SelectedRow stays -1, which disables OK and greys the delete
      // icon.
      if (paths.Length > 0)
        m_grid.SelectedRow = 0;
      if (m_grid.SelectedRow == -1)
      {
        DefaultButton.Enabled = false;
        m_delete_btn.Image = Icon.FromResource("RDK.Resources.tool_delete_gray.ico").WithSize(20, 20);
      }
      else
      {
        DefaultButton.Enabled = true;
        m_delete_btn.Image = Icon.FromResource("RDK.Resources.tool_delete.ico").WithSize(20, 20);
      }
    }

    private void OnAddClick(object sender, EventArgs e)
    {
      var dlg = new SelectFolderDialog();
      var res =dlg.ShowDialog(this);
      string new_path = "";
      if (res == DialogResult.Ok || res == DialogResult.Yes)
      {
        new_path = dlg.Directory;
        // Index 0 inserts the folder at the front of the search list, and FillTable then reselects
        // row 0.
        Rhino.ApplicationSettings.FileSettings.AddSearchPath(new_path,0);
        FillTable();
      }
    }

    private void OnRemoveClick(object sender, EventArgs e)
    {
      var item = m_grid.SelectedItem as TreeGridItem;
      if (item != null)
      {
        // With no selection nothing is deleted, but the grid is still rebuilt. The delete button
        // is never disabled, only its icon changes.
        Rhino.ApplicationSettings.FileSettings.DeleteSearchPath(item.Name);
      }
      FillTable();

    }

    /// <summary>
    /// Keeps OK enabled only while a row is selected, using the same rule and icons as FillTable.
    /// </summary>
    private void OnSelectedRowsChanged(object sender, EventArgs e)
    {
      if (m_grid.SelectedRow == -1)
      {
        DefaultButton.Enabled = false;
        m_delete_btn.Image = Icon.FromResource("RDK.Resources.tool_delete_gray.ico").WithSize(20, 20);
      }
      else
      {
        DefaultButton.Enabled = true;
        m_delete_btn.Image = Icon.FromResource("RDK.Resources.tool_delete.ico").WithSize(20, 20);
      }
    }

    private void CallForHelp()
    {
      RhinoHelp.Show(HelpUrl);
    }

    /// <summary>
    /// Place controls withing layouts
    /// </summary>
    private void InitializeLayout()
    {
      var buttons_layout = new TableLayout();
      buttons_layout.Spacing = new Size(5, 5);
      // Windows puts the checkbox on the left and OK, Cancel, Help on the right. Other platforms
      // put Help first and end with Cancel then OK. The null scaling cell takes up the free width
      // between the two groups.
      if (Rhino.Runtime.HostUtils.RunningOnWindows)
      {
        buttons_layout.Rows.Add(new TableRow(
          new TableCell(m_check),
          new TableCell(null, true),
          new TableCell(DefaultButton),
          new TableCell(AbortButton),
          new TableCell(m_help_button)));
      }
      else
      {
        buttons_layout.Rows.Add(new TableRow(
          new TableCell(m_help_button),
          new TableCell(m_check),
          new TableCell(null, true),
          new TableCell(AbortButton),
          new TableCell(DefaultButton)));
      }

      var add_delete_buttons_layout = new TableLayout
      {
        Spacing = new Size(5, 5),
        Rows = {
          new TableRow(
            new TableCell(m_add_btn),
            new TableCell(m_delete_btn),
            null)
        }
      };
      var left_right_layout = new TableLayout
      {
        Spacing = new Size(5, 5),
        Rows = {
          new TableRow(m_text_lb),
          new TableRow(add_delete_buttons_layout),
          new TableRow(m_grid)
        }
      };
      var main_layout = new TableLayout
      {
        Padding = new Padding(10),
        Spacing = new Size(5, 5),
        Rows =
        {
          new TableRow { ScaleHeight = true, Cells = { left_right_layout } },
          new TableRow(buttons_layout)
        }
      };
      Content = main_layout;
    }


    /// <summary>
    /// Dialog's unique ID
    /// </summary>
    public static Guid PanelId
    {
      // Read from the Guid attribute on the class, so the ID changes only if that attribute does.
      get { return typeof(UnpackEmbeddedFilesDlg).GUID; }
    }

    /// <summary>
    /// Dialog has been loaded. Now hook onto events
    /// </summary>
    private void OnLoadComplete(object sender, EventArgs e)
    {
      RegisterControlEvents();
    }

    /// <summary>
    /// Dialog is being unloaded. Release event handlers
    /// </summary>
    private void OnUnLoad(object sender, EventArgs e)
    {
      UnRegisterControlEvents();
    }

    /// <summary>
    /// Hooks onto UI events
    /// </summary>
    private void RegisterControlEvents()
    {
      if(!m_hook)
      {
        AbortButton.Click += OnCancelClick;
        DefaultButton.Click += OnOkClick;
        m_hook = true;
      }
    }
    /// <summary>
    /// Unhooks from UI events
    /// </summary>
    private void UnRegisterControlEvents()
    {
      if(m_hook)
      {
        AbortButton.Click -= OnCancelClick;
        DefaultButton.Click -= OnOkClick;
        m_hook = false;
      }
    }
   

    /// <summary>
    /// Called when Ok button is clicked
    /// </summary>
    private void OnOkClick(object sender, EventArgs e)
    {
      // Guards against a click with no selection, although OK is disabled in that state.
      if (m_grid.SelectedRow == -1)
        return;
      var item = m_grid.SelectedItem as TreeGridItem;
      if (item != null)
      {
        Path = item.Name;
      }
      // ThreeState is false, so Checked always has a value here.
      if(m_check.Checked.Value)
      {
        var opt = new RDK.DataSources.RendererSupportOptions();
        opt.SetPreferredUnpackFolder(Path);
      }
      // Closing runs OnClosing, which restores the saved search paths. Folders added in the dialog
      // are therefore gone from the settings even after OK, and only Path and the remembered
      // preference keep the choice.
      Close(true);  
    }

    /// <summary>
    /// Removes every current search path, then reinserts the saved ones at index 0 in reverse. For
    /// a saved list A, B, C the reversed list C, B, A gives C, then B C, then A B C, so the
    /// original order comes back.
    /// </summary>
    private void SetInitialFoldersBack()
    {
      var paths = Rhino.ApplicationSettings.FileSettings.GetSearchPaths();
      // Copies the current paths before deleting, so the deletions work from a fixed list rather
      // than from the settings being changed.
      List<string> paths_add = new List<string>();
      for (int i = 0; i < paths.Length; i++)
      {
        paths_add.Add(paths[i]);
      }
      foreach(var p in paths_add)
      {
        Rhino.ApplicationSettings.FileSettings.DeleteSearchPath(p);
      }
      // Reverse reorders m_initial_paths itself, not a copy.
      m_initial_paths.Reverse();
      foreach(var p in m_initial_paths)
      {
        Rhino.ApplicationSettings.FileSettings.AddSearchPath(p, 0);
      }
    }
    /// <summary>
    /// Called when Cancel button is clicked
    /// </summary>
    private void OnCancelClick(object sender, EventArgs e)
    {
      Close(false);
    }
    /// <summary>
    /// Enable/Disable form controls depending on what the user has done
    /// </summary>
    private void EnableDisableControls()
    {
    }

    #region overrides
    /// <summary>
    /// Override to do additional things during dialog load
    /// </summary>
    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);
    }
    /// <summary>
    /// Override to do somethings when dialog is shown
    /// </summary>
    protected override void OnShown(EventArgs e)
    {
      base.OnShown(e);
    }
    /// <summary>
    /// Override to do additional things when dialog is about to close
    /// </summary>
    protected override void OnUnLoad(EventArgs e)
    {
      base.OnUnLoad(e);
    }

    /// <summary>
    /// Runs on every close, whether from OK, Cancel or the window frame, so the settings always end
    /// up as they were when the dialog opened.
    /// </summary>
    protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
    {
      SetInitialFoldersBack();
      base.OnClosing(e);
    }
    #endregion
  }
}
#pragma warning restore 1591
