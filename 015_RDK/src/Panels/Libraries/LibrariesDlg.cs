/*
 * Runs a document panel for browsing render-content library folders, with a folder tree and a
 * thumbnail grid side by side in a splitter, plus navigation, kind-filter, search, quick-search
 * and menu controls. The constructor builds the controls and the native back end around a view
 * model, picks the starting folder, and calls DisplayData, which copies the view model's state
 * into every control. Most user handlers write to the view model (current folder, filter, search
 * text, selection) and leave the refresh to OnDataChanged, which runs when the view model raises
 * DataChanged. Two guard pairs stop feedback loops. Control events are detached while code sets
 * control values itself, and DataChanged is detached while the panel pushes values into the view
 * model. Thumbnails are built asynchronously, and their images arrive later through
 * OnItemImageUpdate. The splitter position and the slider's visibility are kept in plug-in
 * settings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Eto.Drawing;
using Eto.Forms;
using RDK.Controls;
using RDK.DataSources;
using RDK.DragDrop;
using RDK.Utilities;
using Rhino;
using Rhino.PlugIns;
using Rhino.Render;
using Rhino.Render.DataSources;
using Rhino.Runtime;
using Rhino.UI;
using Rhino.UI.Controls;
using static Rhino.UI.Controls.DataSource;
using EventArgs = System.EventArgs;
using Command = Eto.Forms.Command;
using Color = Eto.Drawing.Color;

namespace RDK.Panels.Libraries
{
  using Definitions = RDK.Controls.Definitions;
  /// <summary>
  /// This user control contains the entire Libraries interface.
  /// </summary>
  [System.Runtime.InteropServices.Guid("b70a4973-99ca-40c0-b2b2-f03417a5ff1d")]
  public class LibrariesDlg : Panel, IRhinoDocObserver, IPanel
  {
    /// <summary>
    /// Also passed to the native back-end initializer and compared with the closing document in
    /// RhinoDocClosed.
    /// </summary>
    readonly uint                m_doc_serial;                        // Serial number of document this panel is to be shown in.
    /// <summary>
    /// Source of all folder, filter, search, size and selection state; the back end is created from
    /// its CppPointer, so it must exist first.
    /// </summary>
    LibrariesViewModel           m_view_model;
    /// <summary>
    /// Wraps the native libraries back end; DisposeEditor sets it to null, and PanelShown uses that
    /// null to know the components must be rebuilt.
    /// </summary>
    RdkBackEnd                   m_back_end;
    /// <summary>
    /// True while OnDataChanged is attached to m_view_model.DataChanged; HookViewModel and
    /// UnHookViewModel check it so the handler is never attached twice.
    /// </summary>
    bool                         m_hook;
    /// <summary>
    /// True while the control handlers are attached; RegisterControlEvents and
    /// UnRegisterControlEvents check it so repeated calls are harmless.
    /// </summary>
    bool                         m_ControlEventsRegistered;

    PointF                       m_startLocation = PointF.Empty;      // Used for drag and drop.
    /// <summary>
    /// Swapped into the splitter's second pane in place of the thumb grid when a rebuilt thumbnail
    /// list is empty.
    /// </summary>
    NoItemsPanel                 m_no_items_panel;
    
    TextBox                      m_search_edit;
    TreeGridView                 m_tree_grid;
    ThumbView                    m_thumb_grid;
    CustomSplitter               m_splitter;
    NavigationButtonDrawable     m_forward_button;
    NavigationButtonDrawable     m_back_button;
    SegmentedButton              m_filter_buttons;
    ButtonSegmentedItem          m_filter_button_mat;
    ButtonSegmentedItem          m_filter_button_env;
    ButtonSegmentedItem          m_filter_button_tex;
    SegmentedButton              m_search_buttons;
    ButtonSegmentedItem          m_search_button_regexp;
    /// <summary>
    /// Matches strings made only of ASCII letters, and also the empty string; quick search uses it
    /// to drop words with digits or punctuation.
    /// </summary>
    static readonly Regex        Alphabetic = new Regex("^[a-zA-Z]*$");
    QuickSearchCtrl              m_quick_search_ctrl;
    HamburgerCtrl                m_hamburger_ctrl;
    CloseCtrl                    m_cancel_search_button;
    /// <summary>
    /// Search edit text with leading whitespace removed; PerformSearch copies it into the view
    /// model.
    /// </summary>
    string                       m_SearchText;
    /// <summary>
    /// Root folder last seen by RebuildThumbGrid_Async; when the view model's root differs, the
    /// tree and image loading are reset.
    /// </summary>
    string                       m_RootFolder;
    /// <summary>
    /// Keeps PanelShown and PanelHidden paired, so each runs its work only once per transition.
    /// </summary>
    bool                         m_IsShown;
    /// <summary>
    /// Starts true so the first DisplayData builds the tree; back, forward and filter changes set
    /// it again, and RebuildThumbGrid_Async clears it at the end.
    /// </summary>
    bool                         m_WantRebuildTree = true;
    Rhino.UI.Controls.Slider     m_thumb_size_slider;
    
    /// <summary>
    /// Pixel width below which thumbnails switch to Flow mode with spacing 1; for example a width
    /// of 32 gives Flow, while 50 gives Grid with spacing 4.
    /// </summary>
    int m_list_mode_size = 35;
    
    /// <summary>
    /// LibrariesDlg constructor.
    /// </summary>
    /// <param name="doc_serial">A serial number associated with an Rhino document.</param>
    public LibrariesDlg(uint doc_serial)
    {
      // A fresh GUID per instance, separate from the class GUID that PanelId returns.
      ID           = Guid.NewGuid().ToString();
      m_doc_serial = doc_serial;

      // Components must exist before the layout places them and before drag and drop is wired to
      // the thumb grid.
      InitializeComponents();
      InitializeLayout();

      InitializeDragDrop(m_thumb_grid);

      // The folder is set before DisplayData so that the first display already shows it.
      SetInitialFolder();
      
      // Removed again in OnUnLoad.
      m_view_model.OnItemImageUpdate += OnImageUpdate;

      // DisplayData below already registers the control events, so the LoadComplete call is
      // normally a no-op thanks to m_ControlEventsRegistered.
      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;

      DisplayData();
    }
    
    /// <summary>
    /// LibrariesDlg destructor.
    /// </summary>
    ~LibrariesDlg()
    {
      // With disposing false, Dispose skips DisposeEditor and only the base class runs.
      Dispose(false);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Set on the first Dispose(true) so this path calls DisposeEditor only once.
    /// </summary>
    bool _dispose;
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (_dispose) return;
        _dispose = true;
        DisposeEditor();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// UUID for LibrariesDlg
    /// </summary>
    public static Guid PanelId => typeof(LibrariesDlg).GUID;

    void InitializeComponents()
    {
      // Created before the back end, because the native initializer takes the view model's
      // CppPointer.
      m_view_model = new LibrariesViewModel();
      m_back_end   = new RdkBackEnd(UnsafeNativeMethods.RhRdkInitializeLibrariesBackEnd(m_doc_serial, m_view_model.CppPointer));

      // The 50 by 50 size is only a starting value; RebuildThumbGrid_Async replaces it with the
      // view model's pixel size.
      m_thumb_grid = new ThumbView { AllowNameEdit = true, ThumbSize = new Size(50, 50), Spacing = 10, Padding = 10, ShowThumbnailBorders = false };
      m_tree_grid = new TreeGridView { ShowHeader = false, GridLines = GridLines.Horizontal, AllowMultipleSelection = false, AllowColumnReordering = false, AllowDrop = false };
      var textCell = new ImageTextCell();
      // Both bindings read TreeGridItem, so every tree node must be a TreeGridItem; placeholder
      // children show an empty name until OnTreeItemExpanding fills it.
      textCell.ImageBinding = Binding.Property<TreeGridItem, Image>(r => r.Image);
      textCell.TextBinding = Binding.Property<TreeGridItem, string>(r => r.Name);
      ((Grid)m_tree_grid).Columns.Add(new GridColumn
      {
        DataCell = textCell,
        ID = "folder",
        Expand = true,
        Editable = false,
        Resizable = false,
        Sortable = false
      });
      
      m_no_items_panel = new NoItemsPanel();
      m_thumb_size_slider = new Rhino.UI.Controls.Slider(null, autoLanguageChange: true);

      bool bShowSlider = false;
      // LoadShowThumbSizeSlider leaves bShowSlider false when the plug-in, its settings or the
      // stored key is missing, so the slider starts hidden.
      LoadShowThumbSizeSlider("ShowThumbSize", out bShowSlider);
      ((Control)m_thumb_size_slider).Visible = bShowSlider;

      // The tree goes in Panel1 and the thumbnails in Panel2; RebuildThumbGrid_Async later
      // switches Panel2 between the grid and the no-items panel.
      m_splitter = new CustomSplitter
      {
        Orientation = Orientation.Vertical,
        SplitterWidth = RhinoLayout.SplitterWidth,
        FixedPanel = SplitterFixedPanel.None,
        Panel1 = m_tree_grid,
        Panel2 = m_thumb_grid,
        Panel1MinimumSize = 50,
        Panel2MinimumSize = 50
      };

      const int COMMON_CTRL_SIZE = 28;
      
      int iNavButtonWidth  = COMMON_CTRL_SIZE;
      int iNavButtonHeight = iNavButtonWidth;
      
      m_back_button    = new NavigationButtonDrawable(NavigationButtonType.Left)  { Width = iNavButtonWidth, Height = iNavButtonHeight, ToolTip = LOC.STR("Go back") };
      m_forward_button = new NavigationButtonDrawable(NavigationButtonType.Right) { Width = iNavButtonWidth, Height = iNavButtonHeight, ToolTip = LOC.STR("Go forward") };

      // Icon edge length: 28 pixels on Windows and 14 elsewhere.
      int v = HostUtils.RunningOnWindows ? iNavButtonHeight : iNavButtonHeight / 2;
      m_filter_button_mat = new ButtonSegmentedItem { Width = COMMON_CTRL_SIZE - 1, ToolTip = LOC.STR("Show materials"), Image = Icon.FromResource("RDK.Resources.material.ico").WithSize(v, v) };
      m_filter_button_env = new ButtonSegmentedItem { Width = COMMON_CTRL_SIZE - 1, ToolTip = LOC.STR("Show environments"), Image = Icon.FromResource("RDK.Resources.environment.ico").WithSize(v, v) };
      m_filter_button_tex = new ButtonSegmentedItem { Width = COMMON_CTRL_SIZE - 1, ToolTip = LOC.STR("Show textures"), Image = Icon.FromResource("RDK.Resources.texture.ico").WithSize(v, v) };
      
      // Multiple selection lets kinds combine; item order 0 material, 1 environment, 2 texture
      // must match UpdateFilterControl and OnFilterButtonsSelChange.
      m_filter_buttons = new SegmentedButton{Height = COMMON_CTRL_SIZE, Style = "nofocusnoborder", SelectionMode = SegmentedSelectionMode.Multiple};
      m_filter_buttons.Items.Add(m_filter_button_mat);
      m_filter_buttons.Items.Add(m_filter_button_env);
      m_filter_buttons.Items.Add(m_filter_button_tex);

      // Holds one toggle at index 0, which OnSearchButtonsSelChange reads as the
      // regular-expression switch.
      m_search_buttons = new SegmentedButton{Height = 20, Style = "nofocusnoborder", SelectionMode = SegmentedSelectionMode.Multiple};
      m_search_button_regexp = new ButtonSegmentedItem { Width = 20, ToolTip = LOC.STR("Use regular expressions"), Image = Icon.FromResource("RDK.Resources.regexp.ico").WithSize(v, v) };
      m_search_buttons.Items.Add(m_search_button_regexp);

      m_search_edit = new TextBox { Height = 22 };
      ((CommonControl)m_search_edit).Font = new Font("Courier New", 8.0f);
      // Hidden until the search edit holds text; OnSearchTextChanged toggles it.
      m_cancel_search_button = new CloseCtrl { Visible = false, Width = 15, Height = 22, ToolTip = LOC.STR("Cancel search") };
      m_quick_search_ctrl = new QuickSearchCtrl { Width = 22, Height = 22, ToolTip = LOC.STR("Quick search") };
      m_hamburger_ctrl = new HamburgerCtrl { Width = COMMON_CTRL_SIZE, Height = COMMON_CTRL_SIZE, ToolTip = LOC.STR("Libraries menu") };
    }
    
    void InitializeLayout()
    {
      TableLayout navigation_layout = new TableLayout
      {
        Rows =
        {
          new TableRow(
            new TableCell(m_back_button, false),
            new TableCell(m_forward_button, false)
          )
        }
      };
      // The null rows above and below center the edit vertically; the cancel and quick-search
      // layouts below do the same.
      TableLayout search_layout = new TableLayout
      {
        Rows =
        {
          null,
          m_search_edit,
          null
        }
      };
      TableLayout search_cancel_layout = new TableLayout
      {
        Rows =
        {
          null,
          m_cancel_search_button,
          null
        }
      };
      TableLayout search_ctrl_layout = new TableLayout 
      {
        Rows =
        {
          null,
          m_quick_search_ctrl,
          null
        }
      };
      TableLayout search_layout2 = new TableLayout
      {
        Padding = 0,
        Spacing = new Size(0, 0),
        Rows =
        {
          new TableRow(
            new TableCell(search_layout, true),
            new TableCell(search_cancel_layout, false),
            new TableCell(m_search_buttons, false),
            new TableCell(search_ctrl_layout, false)
          ),
        }
      };
      // Top toolbar: navigation, filters, the search group (the only cell that stretches), then
      // the menu button.
      TableLayout sub_panel_layout = new TableLayout
      {
        Padding = 1,
        Spacing = new Size(5, 0),
        Rows =
        {
          new TableRow(
            new TableCell(navigation_layout, false),
            new TableCell(m_filter_buttons, false),
            new TableCell(search_layout2, true),
            new TableCell(m_hamburger_ctrl, false)
          )
        }
      };

      // Three rows: the toolbar, the splitter that takes all spare height, and the optional size
      // slider.
      RhinoPanelTableLayout panel_layout = new RhinoPanelTableLayout();
      panel_layout.Rows.Add(sub_panel_layout);
      panel_layout.Rows.Add(new TableRow(new TableCell(m_splitter)) { ScaleHeight = true });
      panel_layout.Rows.Add(new TableRow { ScaleHeight = false, Cells =  { m_thumb_size_slider } });
      Content = panel_layout;
    }

    /// <summary>
    /// Picks the message from whether a filter and search text are set; for example, with a
    /// Materials filter and search text it says no items match the search text and filter, then
    /// adds a blank line and GetFilterText's sentence.
    /// </summary>
    void SetNoItemsPanelText()
    {
      string f = GetFilterText();
      string s = LOC.STR("There are no items to display.");

      if (f.IsNotEmpty())
        s = LOC.STR("There are no items to display that match the filter.");

      if (m_view_model.SearchText.IsNotEmpty())
      {
        s = LOC.STR("There are no items to display that match the search text.");

        if (f.IsNotEmpty())
          s = LOC.STR("There are no items to display that match the search text and filter.");
      }

      if (f.IsNotEmpty()) 
        s += "\n\n" + f;

      m_no_items_panel.Text = s;
    }
    
    /// <summary>
    /// Lists the active kinds in a fixed order; Material with Texture gives "The filter is set to
    /// show only Materials, Textures.", and no flags give an empty string.
    /// </summary>
    string GetFilterText()
    {
      LibrariesData.KindFilterFlags f = m_view_model.KindFilterFlags;

      if (f == 0)
        return "";
      
      string s = "";
      
      if ((f & LibrariesData.KindFilterFlags.Material) != 0) 
        s = LOC.STR("Materials");
        
      if ((f & LibrariesData.KindFilterFlags.Environment) != 0)
      {
        if (s.IsNotEmpty()) 
          s += ", ";
        s += LOC.STR("Environments");
      }

      if ((f & LibrariesData.KindFilterFlags.Texture) != 0)
      {
        if (s.IsNotEmpty()) 
          s += ", ";
        s += LOC.STR("Textures");
      }

      return LOC.STR("The filter is set to show only ") + s + ".";
    }

    /// <summary>
    /// Control events are detached so that setting the splitter, filter buttons and tree selection
    /// from the view model does not fire handlers that write back into it.
    /// </summary>
    void DisplayData()
    {
      UnRegisterControlEvents();

      UpdateSplitterPosition();
      UpdateSearchEditHint();
      UpdateFilterControl();
      // The tree is updated before the thumbnails; RebuildThumbGrid_Async then records the root
      // folder and may request an image-loading reset.
      UpdateTreeControl();
      // The method runs synchronously only until its first await, so the thumbnails may be
      // replaced after DisplayData has already returned.
      RebuildThumbGrid_Async(m_thumb_grid.Items);
      EnableDisableControls();

      RegisterControlEvents();
    }

    void UpdateSearchEditHint()
    {
      bool is_regular_expression = m_view_model.UseRegularExpressions;
      m_search_edit.PlaceholderText = is_regular_expression ? LOC.STR("Regex search") : LOC.STR("Search");
    }

    /// <summary>
    /// A stored value is clamped to 0..1, so 1.3 becomes 1.0; when nothing is stored the tree gets
    /// 20 percent of the width.
    /// </summary>
    void UpdateSplitterPosition()
    {
      double pos = 0.5;
      if (LoadSplitterPosition("splitter", out pos))
      {
        m_splitter.RelativePosition = Math.Max(0.0, Math.Min(1.0, pos));
      }
      else
      {
        m_splitter.RelativePosition = 0.2;
      }
    }
    
    /// <summary>
    /// Converts the flags into button indexes; Material with Texture gives indexes 0 and 2.
    /// </summary>
    void UpdateFilterControl()
    {
      List<int> newIndices = new List<int>();
      if ((m_view_model.KindFilterFlags & LibrariesData.KindFilterFlags.Material) != 0)
        newIndices.Add(0);

      if ((m_view_model.KindFilterFlags & LibrariesData.KindFilterFlags.Environment) != 0)
        newIndices.Add(1);

      if ((m_view_model.KindFilterFlags & LibrariesData.KindFilterFlags.Texture) != 0)
        newIndices.Add(2);

      m_filter_buttons.SelectedIndexes = newIndices;
    }
    
    /// <summary>
    /// The tree is rebuilt only on request or when the root changed; otherwise only the selection
    /// moves to the current folder.
    /// </summary>
    void UpdateTreeControl()
    {
      if (m_RootFolder != m_view_model.RootFolder)
        m_WantRebuildTree = true;

      if (m_WantRebuildTree)
      {
        RebuildTreeGrid();
        m_WantRebuildTree = false;
      }
      
      SelectTreeItemForFolder(m_view_model.CurrentFolder);
    }

    /// <summary>
    /// Applies size and mode, asks the view model for thumbnails of the current folder, and then
    /// shows the grid or the no-items panel.
    /// </summary>
    async void RebuildThumbGrid_Async(ArrayList list)
    {
      if (m_RootFolder != m_view_model.RootFolder)
      {
        m_RootFolder = m_view_model.RootFolder;
        m_WantRebuildTree = true;
      }

      m_thumb_grid.ScrollToRow = 0;

      System.Drawing.Size size = m_view_model.GetPixelSize();
      m_thumb_grid.ThumbSize = new Size(size.Width, size.Height);

      // The slider is set without firing ThumbSizeChanged, which would otherwise push the same
      // value back to the view model.
      UnRegisterControlEvents();
      m_thumb_size_slider.Value1 = m_view_model.GetSizePercentage();
      RegisterControlEvents();

      if (size.Width < m_list_mode_size)
      {
        m_thumb_grid.Spacing = 1;
        m_thumb_grid.Mode = ThumbView.ViewMode.Flow;
      }
      else
      {
        m_thumb_grid.Spacing = 4;
        m_thumb_grid.Mode = ThumbView.ViewMode.Grid;
      }

      // After a root change or navigation, null is passed instead of the current items, so the
      // earlier thumbnails are not handed back to the view model.
      ArrayList _list = m_WantRebuildTree ? null : list;
      var thumbList = await m_view_model.CreateThumbnailsFromFilesInCurrentFolderRecursive(_list);
      
      // A null result leaves the grid as it is and keeps m_WantRebuildTree unchanged.
      if (thumbList == null)
        return;

      if (thumbList.Count > 0)
      {
        m_splitter.Panel2 = m_thumb_grid;
      }
      else
      {
        SetNoItemsPanelText();
        m_splitter.Panel2 = m_no_items_panel;
      }

      // Image loading state is reset only when the folder context changed, before the new items
      // are shown.
      if (m_WantRebuildTree)
        m_view_model.ResetIamgeLoadingParameters();

      m_thumb_grid.Items = thumbList;
      // Images are filled in later through OnImageUpdate.
      m_view_model.GetImages();
      m_WantRebuildTree = false;
    }

    /// <summary>
    /// Does nothing if the wanted folder is already selected; otherwise it clears the selection and
    /// searches the whole tree, and leaves no selection if no node has that path.
    /// </summary>
    void SelectTreeItemForFolder(string fullPath)
    {
      if ((m_tree_grid.SelectedItem is TreeGridItem t1) && t1.FullPath == fullPath)
        return;
     
      // Clearing may fire OnTreeSelectionChanged, which ignores an empty selection, so the current
      // folder is not changed.
      m_tree_grid.SelectedItem = null;

      if (!(m_tree_grid.DataStore is TreeGridItemCollection items1))
        return;

      SelectTreeItemForFolderRecursive(items1, fullPath);
    }

    /// <summary>
    /// Depth-first search in which the first node whose FullPath equals the path wins; it returns
    /// true once found so the callers stop.
    /// </summary>
    bool SelectTreeItemForFolderRecursive(TreeGridItemCollection collection, string fullPath)
    {
      foreach (TreeGridItem t in collection)
      {
        if (t.FullPath == fullPath)
        {
          // The tree handler is detached around the assignment so that a selection made by code
          // does not write CurrentFolder back to the view model.
          if (m_ControlEventsRegistered)
          {
            m_tree_grid.SelectedItemsChanged -= OnTreeSelectionChanged;
            m_tree_grid.SelectedItem = t;
            m_tree_grid.SelectedItemsChanged += OnTreeSelectionChanged;
          }
          else
          {
            m_tree_grid.SelectedItem = t;
          }
          return true;
        }

        if (SelectTreeItemForFolderRecursive(t.Children, fullPath))
          return true;
      }
      return false;
    }

    /// <summary>
    /// Replaces the tree's whole data store with one expanded root node, its named children and
    /// their unnamed placeholders.
    /// </summary>
    void RebuildTreeGrid()
    {
      string rootPath = m_view_model.RootFolder;
      FileObject fo = m_view_model.NewFileObject(rootPath);
      TreeGridItem rootItem = new TreeGridItem {Expanded = true, FullPath = rootPath, Name = fo.DisplayName() };
      // Each FileObject is released once its display name has been read.
      fo.DeleteThis();
 
      BuildTreeGridOneLevelBelow(rootItem, rootPath);

      var items = new TreeGridItemCollection { rootItem };
      m_tree_grid.DataStore = items;
    }

    /// <summary>
    /// Adds the folder's subfolders with names, plus their own subfolders as unnamed placeholders
    /// so expand arrows appear; OnTreeItemExpanding names the placeholders when they are opened.
    /// </summary>
    void BuildTreeGridOneLevelBelow(TreeGridItem parent, string folder)
    {
      List<FileData> items = new List<FileData>();
      ArrayList list = new ArrayList();

      m_view_model.EnumerateFiles(folder, LibrariesViewModel.EnumerateFilesFor.folders, ref items, list);

      foreach (FileData file in items)
      {
        var fileObject = m_view_model.NewFileObject(file.FullPath);

        TreeGridItem item = new TreeGridItem { FullPath = file.FullPath, Name = fileObject.DisplayName() };
        List<FileData> items2 = new List<FileData>();
        ArrayList list2 = new ArrayList();

        m_view_model.EnumerateFiles(file.FullPath, LibrariesViewModel.EnumerateFilesFor.folders, ref items2, list2);
        foreach (FileData file2 in items2)
        {
          var fo = m_view_model.NewFileObject(file2.FullPath);
          TreeGridItem item2 = new TreeGridItem { FullPath = file2.FullPath };
          // Each FileObject from NewFileObject is released with DeleteThis.
          fo.DeleteThis();
          item.Children.Add(item2);
        }
        
        fileObject.DeleteThis();
        parent.Children.Add(item);
      }
    }

    /// <summary>
    /// Fills in lazily: each unnamed child gets its display name and its own subfolders as new
    /// unnamed placeholders, and children that already have a name are skipped, so expanding again
    /// adds nothing twice.
    /// </summary>
    void OnTreeItemExpanding(object sender, TreeGridViewItemCancelEventArgs e)
    {
      if (e.Item is TreeGridItem item)
      {
        foreach (TreeGridItem item2 in item.Children)
        {
          if (item2.Name.IsEmpty())
          {
            var fo = m_view_model.NewFileObject(item2.FullPath);
            item2.Name = fo.DisplayName();

            List<FileData> items2 = new List<FileData>();
            ArrayList list2 = new ArrayList();

            m_view_model.EnumerateFiles(item2.FullPath, LibrariesViewModel.EnumerateFilesFor.folders, ref items2, list2);
            foreach (FileData file2 in items2)
            {
              item2.Children.Add(new TreeGridItem { FullPath = file2.FullPath });
            }
            fo.DeleteThis();
          }
        }
      }
    }

    /// <summary>
    /// Returns the first selected thumb in item order, or null when none is selected.
    /// </summary>
    Thumb GetSelectedThumb()
    {
      foreach (Thumb t in m_thumb_grid.Items)
      {
        if (t.Selected)
          return t;
      }
      return null;
    }

    void EnableDisableControls()
    {
      m_back_button.Enabled    = m_view_model.CanGoBackwards();
      m_forward_button.Enabled = m_view_model.CanGoForwards();
    }

    /// <summary>
    /// An empty result from any option, including an unmatched option, falls back to the libraries
    /// root; the current folder and the root start out equal.
    /// </summary>
    void SetInitialFolder()
    {
      string initialFolder = "";
      switch (SupportOptions.LibrariesInitialLocation())
      {
        case SupportOptions.RdkInitialLocation.RENDER_CONTENT:
          initialFolder = m_view_model.RenderContentFolder();
          break;
        case SupportOptions.RdkInitialLocation.LAST_USED_FOLDER:
          initialFolder = SupportOptions.LastNavigatedLocation();
          break;
        case SupportOptions.RdkInitialLocation.CUSTOM_FOLDER:
          initialFolder = SupportOptions.LibrariesInitialLocationCustomFolder();
          break;
      }

      if (initialFolder == "")
        initialFolder = m_view_model.RdkLibrariesRootFolder();

      m_view_model.CurrentFolder = initialFolder;
      m_view_model.RootFolder = initialFolder;
    }

    /// <summary>
    /// True only for a LibrariesThumbnail whose FileData has exactly this path.
    /// </summary>
    bool ThumbMatch(Thumb twl, string fullPath)
    {
      if (twl is LibrariesThumbnail lt)
      {
        if (lt.Data is FileData fd)
          return fd.FullPath == fullPath;
      }
      return false;
    }

    /// <summary>
    /// Scans every thumb, and when several match, the last match is updated.
    /// </summary>
    void OnImageUpdate(object sender, ImageUpdateEventArgs e, string displayName)
    {
      Thumb thumbTemp = null;

      foreach (Thumb t in m_thumb_grid.Items)
      {
        if (ThumbMatch(t, e.FileData.FullPath))
          thumbTemp = t;
      }

      if (thumbTemp is LibrariesThumbnail thumb)
      {
        // The change is posted with AsyncInvoke, so the thumb is updated after this handler
        // returns.
        Application.Instance.AsyncInvoke(() =>
        {
          thumb.Title = displayName;
          thumb.Image = e.FileData.Image;
          m_thumb_grid.UpdateThumb(thumb);
        });
      }
    }

    void OnTreeSelectionChanged(object sender, EventArgs e)
    {
      // An empty selection, as made when SelectTreeItemForFolder clears it, leaves the current
      // folder unchanged.
      if (((Grid) m_tree_grid).SelectedItems.Count() == 0)
        return;
      
      if (((Grid)m_tree_grid).SelectedItems.First() is TreeGridItem item)
        m_view_model.CurrentFolder = item.FullPath;
    }

    void OnCancelSearchClick(object sender, EventArgs e)
    {
      m_search_edit.Text = "";
      PerformSearch();
    }
    
    void OnSearchTextChanged(object sender, EventArgs e)
    {
      // Only the start is trimmed, so "  wood " becomes "wood "; the cancel button follows the
      // untrimmed text, so whitespace alone still shows it.
      m_SearchText = m_search_edit.Text.TrimStart();
      m_cancel_search_button.Visible = m_search_edit.Text.IsNotEmpty();
      PerformSearch();
    }

    /// <summary>
    /// The search text is set and the selection cleared while DataChanged is detached, so no full
    /// DisplayData follows; the thumb grid is rebuilt directly instead.
    /// </summary>
    void PerformSearch()
    {
      UnHookViewModel();
      m_view_model.SearchText = m_SearchText;
      m_view_model.SetSelection(new FileNameCollection());
      HookViewModel();
      RebuildThumbGrid_Async(m_thumb_grid.Items);
    }
    
    /// <summary>
    /// Collects the full paths of selected thumbs that carry FileData and passes them to the view
    /// model without setting off a redisplay.
    /// </summary>
    void HandleThumbSelectionChanged()
    {
      FileNameCollection col = new FileNameCollection();

      foreach (Thumb t in m_thumb_grid.Items)
      {
        if (t.Selected)
        {
          if (t.Data is FileData d)
            col.Add(d.FullPath);
        }
      }

      UnHookViewModel();
      m_view_model.SetSelection(col);
      HookViewModel();
    }
    
    void OnThumbSelectionChanged(object sender, EventArgs e)
    {
      HandleThumbSelectionChanged();
    }

    void OnContextMenu(object sender, EventArgs e)
    {
      CreateContextMenu();
    }

    void OnLoadComplete(object sender, EventArgs e)
    {
      RegisterControlEvents();
    }

    /// <summary>
    /// Only the image handler and control events are removed here; the DataChanged hook is managed
    /// by PanelShown, PanelHidden and DisposeEditor.
    /// </summary>
    void OnUnLoad(object sender, EventArgs e)
    {
      m_view_model.OnItemImageUpdate -= OnImageUpdate;
      UnRegisterControlEvents();
    }

    /// <summary>
    /// Every handler attached here has a matching detach in UnRegisterControlEvents; a handler
    /// added to one list must be added to the other.
    /// </summary>
    void RegisterControlEvents()
    {
      if (m_ControlEventsRegistered)
        return;

      m_cancel_search_button.MouseUp                += OnCancelSearchClick;
      m_search_edit.TextChanged                     += OnSearchTextChanged;
      m_search_buttons.SelectedIndexChanged         += OnSearchButtonsSelChange;
      m_thumb_grid.OnSelectionChangedEvent          += OnThumbSelectionChanged;
      m_thumb_grid.OnThumbClickEvent                += OnThumbEvent;
      m_thumb_grid.OnContextMenuEvent               += OnContextMenu;
      m_thumb_grid.OnThumbContextMenuEvent          += OnContextMenu;
      m_thumb_grid.OnItemRenamedEvent               += OnItemRenamed;
      m_tree_grid.SelectedItemsChanged              += OnTreeSelectionChanged;
      m_tree_grid.Expanding                         += OnTreeItemExpanding;
      m_back_button.MouseUp                         += OnBackButtonClick;
      m_forward_button.MouseUp                      += OnForwardButtonClick;
      m_filter_buttons.SelectedIndexChanged         += OnFilterButtonsSelChange;
      m_quick_search_ctrl.MouseUp                   += OnSearchCtrlClick;
      m_hamburger_ctrl.MouseUp                      += OnHamburgerCtrlClick;
      m_splitter.PositionChanged                    += OnSplitterPositionChanged;
      m_thumb_size_slider.PropertyChanged           += ThumbSizeChanged;
      m_ControlEventsRegistered = true;
    }

    void UnRegisterControlEvents()
    {
      if (!m_ControlEventsRegistered)
        return;

      m_cancel_search_button.MouseUp                -= OnCancelSearchClick;
      m_search_edit.TextChanged                     -= OnSearchTextChanged;
      m_search_buttons.SelectedIndexChanged         -= OnSearchButtonsSelChange;
      m_thumb_grid.OnSelectionChangedEvent          -= OnThumbSelectionChanged;
      m_thumb_grid.OnThumbClickEvent                -= OnThumbEvent;
      m_thumb_grid.OnContextMenuEvent               -= OnContextMenu;
      m_thumb_grid.OnThumbContextMenuEvent          -= OnContextMenu;
      m_thumb_grid.OnItemRenamedEvent               -= OnItemRenamed;
      m_tree_grid.SelectedItemsChanged              -= OnTreeSelectionChanged;
      m_tree_grid.Expanding                         -= OnTreeItemExpanding;
      m_back_button.MouseUp                         -= OnBackButtonClick;
      m_forward_button.MouseUp                      -= OnForwardButtonClick;
      m_filter_buttons.SelectedIndexChanged         -= OnFilterButtonsSelChange;
      m_quick_search_ctrl.MouseUp                   -= OnSearchCtrlClick;
      m_hamburger_ctrl.MouseUp                      -= OnHamburgerCtrlClick;
      m_splitter.PositionChanged                    -= OnSplitterPositionChanged;
      m_thumb_size_slider.PropertyChanged           -= ThumbSizeChanged;
      m_ControlEventsRegistered = false;
    }

    /// <summary>
    /// Pushes the slider percentage to the view model without a redisplay, then applies the
    /// resulting pixel size and the same Flow/Grid rule used elsewhere.
    /// </summary>
    void ThumbSizeChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      UnHookViewModel();
      m_view_model.SetSizePercentage((int)m_thumb_size_slider.Value1.Value);
      HookViewModel();
      System.Drawing.Size size = m_view_model.GetPixelSize();
      m_thumb_grid.ThumbSize = new Size(size.Width, size.Height);
      
      if (size.Width < m_list_mode_size)
      {
        m_thumb_grid.Spacing = 1;
        m_thumb_grid.Mode = ThumbView.ViewMode.Flow;
      }
      else
      {
        m_thumb_grid.Spacing = 4;
        m_thumb_grid.Mode = ThumbView.ViewMode.Grid;
      }
    }

    /// <summary>
    /// Renames inside the same directory; for example, a library file named Wood renamed to Oak
    /// becomes Oak in that folder. It does nothing when the view model offers no renamer.
    /// </summary>
    void OnItemRenamed(object sender, ThumbView.ItemRenamedEventArgs e)
    {
      FileRename ren = m_view_model.GetRename();
      if (ren == null)
        return;
      if (e.thumb is LibrariesThumbnail lt)
      {
        if (lt.Data is FileData fd)
        {
          string path = System.IO.Path.GetDirectoryName(fd.FullPath);

          string newName = e.new_name;

          string newFullPath = System.IO.Path.Combine(path, newName);

          // FileData takes the new name and path only when Execute reports success.
          if (ren.Execute(fd.FullPath, newFullPath))
          {
            fd.Name = newName;
            fd.FullPath = newFullPath;
          }
          
          lt.Title = newName;
        }
      }
    }

    void OnSplitterPositionChanged(object sender, EventArgs e)
    {
      // Saved on every position change, so the next DisplayData restores the same split.
      SaveSplitterPosition("splitter", m_splitter.RelativePosition);
    }

    void OnSearchCtrlClick(object sender, EventArgs e)
    {
      CreateQuickSearchMenu();
    }

    void OnHamburgerCtrlClick(object sender, EventArgs e)
    {
      CreateHamburgerMenu();
    }

    void OnBackButtonClick(object sender, EventArgs e)
    {
      // Set before navigating, so that the next thumbnail rebuild also rebuilds the tree and
      // resets image loading.
      m_WantRebuildTree = true;
      m_view_model.GoBackwards();
    }

    void OnForwardButtonClick(object sender, EventArgs e)
    {
      m_WantRebuildTree = true;
      m_view_model.GoForwards();
    }

    /// <summary>
    /// The regular-expression flag is true only when the toggle at index 0 is selected.
    /// </summary>
    void OnSearchButtonsSelChange(object sender, EventArgs e)
    {
      bool re = false;

      foreach (int i in m_search_buttons.SelectedIndexes)
      {
        if (i == 0)
          re = true;
      }

      m_view_model.UseRegularExpressions = re;
    }

    /// <summary>
    /// ORs the flags of the selected buttons together; no selection gives NoFilter, and indexes
    /// outside 0 to 2 add nothing.
    /// </summary>
    void OnFilterButtonsSelChange(object sender, EventArgs e)
    {
      LibrariesData.KindFilterFlags f = LibrariesData.KindFilterFlags.NoFilter;

      foreach (int i in m_filter_buttons.SelectedIndexes)
      {
        switch (i)
        {
          case 0: f |= LibrariesData.KindFilterFlags.Material;    break;
          case 1: f |= LibrariesData.KindFilterFlags.Environment; break;
          case 2: f |= LibrariesData.KindFilterFlags.Texture;     break;
        }
      }

      m_WantRebuildTree = true;
      m_view_model.KindFilterFlags = f;
    }

    /// <summary>
    /// Only a double-click on a folder navigates; double-clicks on files are ignored here.
    /// </summary>
    void OnThumbEvent(object sender, ThumbView.ThumbEventArgs e)
    {
      if (e.ClickTypeValue == ThumbView.ThumbClickType.DoubleClick)
      {
        Thumb t = e.Thumb;

        if (t.Data is FileData fd)
        {
          if (fd.IsFolder)
            m_view_model.CurrentFolder = fd.FullPath;
        }
      }
    }

    /// <summary>
    /// Returns null for a null object, a non-folder, or a folder with no image.
    /// </summary>
    Bitmap GetFolderImage(string folder)
    {
      var fo = m_view_model.NewFileObject(folder);
      
      if (fo != null && fo.IsFolder())
      {
        var bmp = fo.GetImage();
        fo.DeleteThis();
        if (bmp != null)
          return bmp.ToEto();
      }
      return null;
    }

    /// <summary>
    /// The menu is assigned to ContextMenu first, so OnContextMenuClosed can detach it later; with
    /// no commands it is never shown.
    /// </summary>
    void CreateContextMenu()
    {
      ContextMenu m = new ContextMenu();
      ContextMenu = m;
      UserInterfaceCommandArray list = m_view_model.GetCommands(true);
      int count = list.Count();

      if (count == 0)
        return;

      for (int i = 0; i < count; i++)
      {
        UserInterfaceCommand uic = list.At(i);
        m.Items.Add(new FileCommand(uic), 0);

        if (uic.MenuSeparatorAfter)
          m.Items.AddSeparator();
      }

      m.Closed += OnContextMenuClosed;

      m.Show();
    }

    /// <summary>
    /// Builds suggestions from the words in the selected file names, followed by the search history
    /// and a clear command, with one inert item when there is nothing to offer.
    /// </summary>
    void CreateQuickSearchMenu()
    {
      ContextMenu m = new ContextMenu();
      ContextMenu = m;

      List<string> recent = new List<string>();
      m_view_model.GetSearchHistory(out recent);

      FileNameCollection f = new FileNameCollection();
      m_view_model.GetSelection(ref f);
      bool anything_added = false;
      string s = "";

      if (f.GetFirst(ref s))
      {
        anything_added = true;
        List<string> terms = new List<string>();
        
        do
        {
          // Directory and extension are removed, so "Red Brick 2" with any extension yields the
          // words Red, Brick and 2, and 2 fails the Alphabetic test.
          string t = System.IO.Path.GetFileName(s);
          t = System.IO.Path.GetFileNameWithoutExtension(t);

          string w = BiteOffWord(ref t);
          while (w.IsNotEmpty())
          {
            if (Alphabetic.IsMatch(w))
            {
              string lower = w.ToLower();
              string in_new = terms.Find((string e) => lower == e.ToLower());
              string in_old = recent.Find((string e) => lower == e.ToLower());

              // A word is kept only if no case-insensitive match exists among the collected terms
              // or the history, so "brick" is skipped when "Brick" is already listed.
              if (in_new.IsEmpty() && in_old.IsEmpty())
              {
                // The first letter is capitalized, so "oak" is stored as "Oak".
                string v = w.Substring(0, 1).ToUpper();
                v += w.Substring(1);
                terms.Add(v);
              }
            }
            w = BiteOffWord(ref t);
          }
        }
        while (f.GetNext(ref s));

        terms.Sort();

        foreach (string w in terms)
        {
          AutoSearchHelper(m, w, false);
        }
      }

      if (recent.Count > 0)
      {
        m.Items.AddSeparator();
        anything_added = true;
        // History entries are listed in the reverse of the order GetSearchHistory returns.
        recent.Reverse();

        foreach (string r in recent)
        {
          AutoSearchHelper(m, r, true);
        }
        
        m.Items.AddSeparator();
        
        Command clear = new Command((sender, e) =>
        {
          ClearSearchHistory();
        });
        clear.MenuText = LOC.STR("Clear search history");
        clear.Image = Icon.FromResource("RDK.Resources.TrashBin.ico").WithSize(16, 16);
        m.Items.Add(clear, 0);
      }
      
      if (!anything_added)
      {
        // Does nothing when chosen; it only tells the user why the menu is otherwise empty.
        Command none = new Command((sender, e) =>
        {
        });
        none.MenuText = LOC.STR("Select some files to see quick-search options");
        m.Items.Add(none, 0);
      }

      m.Closed += OnContextMenuClosed;

      m.Show();
    }

    /// <summary>
    /// Capitalizes the first letter for both the label and the search itself, so "wood" becomes
    /// "Search for 'Wood'" and searches for "Wood"; empty text adds nothing.
    /// </summary>
    void AutoSearchHelper(ContextMenu menu, string text, bool recent)
    {
      if (text.IsEmpty())
        return;

      string Term = text.Substring(0, 1).ToUpper();
      Term += text.Substring(1);
      string menu_text = string.Format(LOC.STR("Search for '{0}'"), Term);
      string icon = recent ? "RDK.Resources.search_recent.ico" : "RDK.Resources.search.ico";
      Command cmd = new Command((sender, e) => AutoSearch(Term));
      cmd.MenuText = menu_text;
      cmd.Image = Icon.FromResource(icon).WithSize(16, 16);
      menu.Items.Add(cmd, 0);
    }

    /// <summary>
    /// Removes and returns the first space-separated word. The added space makes IndexOf find a
    /// match. For "Red  Brick", "Red" is returned and "Brick" is left; then "Brick" is returned and
    /// "" is left; then "" is returned, which ends the caller's loop.
    /// </summary>
    string BiteOffWord(ref string s)
    {
      s = s.Trim();
      s = s + " ";
      int index = s.IndexOf(" ");
      if (index < 0)
        return s;
      string word = s.Substring(0, index);
      s = s.Substring(index + 1);
      s = s.Trim();
      return word;
    }
    
    /// <summary>
    /// sep records whether any location item was added, so one separator divides the locations from
    /// the settings and download commands.
    /// </summary>
    void CreateHamburgerMenu()
    {
      ContextMenu m = new ContextMenu();
      ContextMenu = m;
      bool sep = false;

      if (CreateHamburgerMenu_RenderContent(m))
        sep = true;

      if (CreateHamburgerMenu_Documents(m))
        sep = true;

      if (CreateHamburgerMenu_CustomFolderList(m, sep))
        sep = true;

      if (CreateHamburgerMenu_AddCurrentFolder(m))
        sep = true;

      if (sep)
        m.Items.AddSeparator();

      CreateHamburgerMenu_Settings(m);
      CreateHamburgerMenu_Download(m);

      m.Items.AddSeparator();
      CreateHamburgerMenu_ThumbSize(m);

      m.Closed += OnContextMenuClosed;
      m.Show();
    }

    /// <summary>
    /// Detaches the handler and clears ContextMenu, so each menu builder starts from a fresh menu.
    /// </summary>
    void OnContextMenuClosed(object sender, EventArgs e)
    {
      if (ContextMenu != null)
      {
        ContextMenu.Closed -= OnContextMenuClosed;
        ContextMenu = null;
      }
    }

    /// <summary>
    /// The label gets "(Custom)" when the folder exists but the default library path is not in use,
    /// and a missing-folder note when the folder does not exist.
    /// </summary>
    bool CreateHamburgerMenu_RenderContent(ContextMenu menu)
    {
      if (!SupportOptions.ShowRenderContent())
        return false;

      Command rc = new Command((sender, e) =>
      {
        m_view_model.SetRootToRenderContentFolder();
      });
      rc.MenuText = Rhino.UI.Localization.LocalizeString("Render Content", 961);
      rc.Image    = Icon.FromResource("RDK.Resources.render_content.ico").WithSize(16, 16);

      string folder = m_view_model.RenderContentFolder();
      if (System.IO.Directory.Exists(folder))
      {
        if (!SupportOptions.UseDefaultLibraryPath())
        {
          rc.MenuText += " (";
          rc.MenuText += LOC.STR("Custom");
          rc.MenuText += ")"; 
        }
      }
      else
      {
        rc.MenuText += " (";
        rc.MenuText += LOC.STR("Custom folder does not exist");
        rc.MenuText += ")";
      }
      
      menu.Items.Add(rc, 0);
      return true;
    }

    bool CreateHamburgerMenu_Documents(ContextMenu menu)
    {
      if (!SupportOptions.ShowDocuments())
        return false;

      Command doc = new Command((sender, e) =>
      {
        m_view_model.SetRootToDocumentsFolder();
      });
      
      doc.MenuText = Rhino.UI.Localization.LocalizeString("Documents", 962);
      doc.Image    = Icon.FromResource("RDK.Resources.documents_folder.ico").WithSize(16, 16);
      menu.Items.Add(doc, 0);
      return true;
    }

    /// <summary>
    /// Returns true only if at least one folder produced an item; folders whose FileObject is null
    /// are skipped.
    /// </summary>
    bool CreateHamburgerMenu_CustomFolderList(ContextMenu menu, bool sep)
    {
      if (!SupportOptions.ShowCustom())
        return false;

      List<string> folders = GetCustomFolders();
      if (folders.Count() == 0)
        return false;

      if (sep)
        menu.Items.AddSeparator();
      
      bool added = false;

      foreach (string folder in folders)
      {
        var fo = m_view_model.NewFileObject(folder);
        if (fo != null)
        {
          FolderCommand cmd = new FolderCommand(folder, fo.DisplayName(), m_view_model);
          cmd.Image = GetFolderImage(folder);
          menu.Items.Add(cmd, 0);
          fo.DeleteThis();
          added = true;
        }
      }
      return added;
    }

    /// <summary>
    /// The label is chosen when the menu is built. The command syncs the slider value without
    /// firing ThumbSizeChanged, then toggles and saves its visibility.
    /// </summary>
    bool CreateHamburgerMenu_ThumbSize(ContextMenu menu)
    {
      Command cmd = new Command((sender, e) =>
      {
        UnRegisterControlEvents();
        m_thumb_size_slider.Value1 = m_view_model.GetSizePercentage();
        RegisterControlEvents();
        ((Control)m_thumb_size_slider).Visible = !((Control)m_thumb_size_slider).Visible;
        SaveShowThumbSizeSlider("ShowThumbSize", ((Control)m_thumb_size_slider).Visible);
      })
      {MenuText = ((Control)m_thumb_size_slider).Visible ? LOC.STR("Hide thumb size slider") : LOC.STR("Show thumb size slider")};
      menu.Items.Add(cmd, 0);
      return true;
    }

    bool CreateHamburgerMenu_AddCurrentFolder(ContextMenu menu)
    {
      if (!SupportOptions.ShowCustom())
        return false;

      // Exact string comparison, so the same folder written with different case or a trailing
      // separator still offers the item.
      if (FolderIsInCustomFolderList(m_view_model.CurrentFolder))
        return false;

      Command custom = new Command((sender, e) =>
      {
        AddCurrentFolder();
      });
      custom.MenuText = Rhino.UI.Localization.LocalizeString("Add current folder", 963);
      custom.Image    = Icon.FromResource("RDK.Resources.add_current_folder.ico").WithSize(16, 16);
      menu.Items.Add(custom, 0);
      return true;
    }
    
    void CreateHamburgerMenu_Settings(ContextMenu menu)
    {
      Command settings = new Command((sender, e) =>
      {
        OpenSettings();
      });
      settings.MenuText = Rhino.UI.Localization.LocalizeString("Settings", 964);
      settings.Image    = Icon.FromResource("RDK.Resources.libraries_settings.ico").WithSize(16, 16);
      menu.Items.Add(settings, 0);
    }

    void CreateHamburgerMenu_Download(ContextMenu menu)
    {
      Command download = new Command((sender, e) =>
      {
        DownloadAllLibraryTextures();
      });
      download.MenuText = Rhino.UI.Localization.LocalizeString("Download all library textures", 965);
      download.Image    = Icon.FromResource("RDK.Resources.download_all_library_textures.ico").WithSize(16, 16);
      menu.Items.Add(download, 0);
    }

    void DownloadAllLibraryTextures()
    {
      RhinoApp.RunScript("_DownloadLibraryTextures", false);
    }
    
    void ClearSearchHistory()
    {
      m_view_model.ClearSearchHistory();
    }

    void AutoSearch(string s)
    {
      m_search_edit.Text = s;
      PerformSearch();
    }

    /// <summary>
    /// Picks the options page command by platform, and on Windows also by the UI framework.
    /// </summary>
    void OpenSettings()
    {
      var cmd = "_PreferencesPage R";
      if (HostUtils.RunningOnWindows)
      {
        if (Rhino.Render.Utilities.UiFramework == Rhino.Render.Utilities.UiFrameworks.OriginalUi) cmd = "_OptionsPage _Libraries";
        else cmd = "_OptionsPage _RenderLibraries";
      }

      RhinoApp.RunScript(cmd, false);
    }

    /// <summary>
    /// Appends the current folder and joins with semicolons; for example, "A;B" plus C is saved as
    /// "A;B;C".
    /// </summary>
    void AddCurrentFolder()
    {
      List<string> folders = GetCustomFolders();
      folders.Add(m_view_model.CurrentFolder);

      int count = 0;
      string allFolders = "";

      foreach (string f in folders)
      {
        allFolders += f;
        if (count != folders.Count - 1)
          allFolders += ";";
        count++;
      }
      
      SupportOptions.SetCustomPaths(allFolders);
    }

    /// <summary>
    /// An empty setting gives an empty list; empty segments are kept, so "A;;B" gives three
    /// entries, one of them empty.
    /// </summary>
    List<string> GetCustomFolders()
    {
      List<string> folders = new List<string>();
      string docSettings = SupportOptions.CustomPaths();
      if (docSettings.IsNotEmpty())
      {
        var parts = docSettings.Split(';');

        for (int c=0; c<parts.Length; c++)
        {
          folders.Add(parts[c]);
        }
      }
      return folders;
    }

    bool FolderIsInCustomFolderList(string folder)
    {
      List<string> folders = GetCustomFolders();
      foreach (string f in folders)
      {
        if (f == folder)
          return true; 
      }
      return false;
    }

    void HookViewModel()
    {
      if (!m_hook)
      {
        m_view_model.DataChanged += OnDataChanged;
        m_hook = true;
      }
    }

    void UnHookViewModel()
    {
      if (m_hook)
      {
        m_view_model.DataChanged -= OnDataChanged;
        m_hook = false;
      }
    }

    /// <summary>
    /// Ignores other providers. A zero event pointer means a full redisplay; otherwise one of three
    /// operations is handled and any other operation does nothing.
    /// </summary>
    void OnDataChanged(object sender, EventInfoArgs args)
    {
      if (args.DataType != ProviderIds.Libraries)
        return;

      if (args.EventInfoPtr == IntPtr.Zero)
      {
        DisplayData();
      }
      else
      {
        LibrariesEventInfo info = new LibrariesEventInfo(args.EventInfoPtr);
        if (info != null)
        {
          // Applies the new size and mode, and mirrors the percentage into the slider without
          // firing ThumbSizeChanged.
          if (info.Operation() == LibrariesEventInfo.Operations.UpdateToSize)
          {
            System.Drawing.Size size = m_view_model.GetPixelSize();
            m_thumb_grid.ThumbSize = new Size(size.Width, size.Height);
            
            if (size.Width < m_list_mode_size)
            {
              m_thumb_grid.Spacing = 1;
              m_thumb_grid.Mode = ThumbView.ViewMode.Flow;
            }
            else
            {
              m_thumb_grid.Spacing = 4;
              m_thumb_grid.Mode = ThumbView.ViewMode.Grid;
            }

            UnRegisterControlEvents();
            m_thumb_size_slider.Value1 = m_view_model.GetSizePercentage();
            RegisterControlEvents();
          }
          else if (info.Operation() == LibrariesEventInfo.Operations.SelectAll)
          {
            foreach (Thumb thumb in m_thumb_grid.Items)
            {
              thumb.Selected = true;
            }
          }
          else if (info.Operation() == LibrariesEventInfo.Operations.RenameStart)
          {
            FileRename fren = m_view_model.GetRename();
            // When rename mode is on, inline editing starts on the first selected thumb and the
            // mode is switched off so the same event does not start a second edit.
            if (fren != null && fren.On())
            {
              // Get first selected file to edit.
              Thumb Truth = GetSelectedThumb();
              if (Truth != null)
                m_thumb_grid.Edit(Truth);
              fren.SetOn(false);
            }
          }
        }
        else
        {
          DisplayData();
        }
      }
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

    #region IRhinoDocObserver members
    public void RhinoDocClosed(RhinoDocObserverArgs e)
    {
      // Reacts only when the closing document is the one this panel belongs to.
      if (m_doc_serial.Equals(e.RuntimeSerialNumber))
      {
        DisposeEditor();
      }
    }

    // Not needed, but an empty implementation is needed to maintain the interface
    public void ActiveRhinoDocChanged(RhinoDocObserverArgs e)
    {
    }
    #endregion

    #region IPanel members
    void IPanel.PanelShown(uint documentSerialNumber, ShowPanelReason reason)
    {
      // When DisposeEditor has released the back end, the components and layout are built again
      // before the view model is hooked.
      if (!m_IsShown)
      {
        m_IsShown = true;

        if (m_back_end == null)
        {
          InitializeComponents();
          InitializeLayout();
        }

        HookViewModel();
      }
    }

    void IPanel.PanelHidden(uint documentSerialNumber, ShowPanelReason reason)
    {
      // The view model is unhooked so a hidden panel does not redisplay on data changes.
      if (m_IsShown)
      {
        m_IsShown = false;

        if (m_thumb_grid != null)
          m_thumb_grid.ResetToolTips();

        if (m_view_model != null)
          UnHookViewModel();
      }
    }

    void IPanel.PanelClosing(uint documentSerialNumber, bool onCloseDocument)
    {
      DisposeEditor();
    }
    #endregion

    /// <summary>
    /// Can run more than once (document close, panel close, Dispose). The content is detached
    /// first, then the view model is unhooked, the back end released and the view model after it.
    /// </summary>
    void DisposeEditor()
    {
      Content = null;
      
      if (m_thumb_grid != null)
        m_thumb_grid.ResetToolTips();

      if (m_view_model != null)
      {
        UnHookViewModel();
      }

      if (m_back_end != null)
      {
        m_back_end.Dispose();
        m_back_end = null;
      }

      if (m_view_model != null)
      {
        // m_view_model keeps its reference after Dispose, which is why PanelShown tests m_back_end
        // rather than the view model.
        m_view_model.Dispose();
      }
    }
    
    /// <summary>
    /// Drag starts from a mouse-down position once the primary button has moved at least
    /// DragOffset, and only over a thumb that carries FileData; incoming drags are offered Copy.
    /// </summary>
    void InitializeDragDrop(Control con)
    {
      con.AllowDrop = true;
      con.MouseDown += (sender, e) =>
      {
        m_startLocation = e.Location;
      };
      con.MouseMove += (sender, e) =>
      {
        if (e.Buttons == MouseButtons.Primary && m_startLocation.Distance(e.Location) >= Definitions.Drag.DragOffset)
        {
          if (m_view_model != null && m_thumb_grid.Loaded)
          {
            PointF loc     = e.Location;
            Thumb thumb = m_thumb_grid.GetThumbOnLocation(new Point(loc));
            if (thumb == null)
              return;
            if (!(thumb.Data is FileData fd))
              return;
            // The payload comes from the view model's DragDropDataCollection, not from the thumb
            // under the cursor.
            DataObject data = CreateDragDropData();
            if (data == null)
              return;

            DoDragDrop(data, DragEffects.All);
            e.Handled = true;
          }
        }
      };
      con.DragEnter += (sender, e) =>
      {
        e.Effects = DragEffects.Copy;
      };
      con.DragLeave += (sender, e) =>
      {
        e.Effects = DragEffects.Copy;
      };
      con.DragOver += (sender, e) =>
      {
        e.Effects = DragEffects.Copy;
      };
      con.DragDrop += (sender, e) =>
      {
      };
    }

    /// <summary>
    /// Adds each entry's buffer under its own data id; returns null when the view model or its
    /// collection is missing.
    /// </summary>
    DataObject CreateDragDropData()
    {
      if (m_view_model == null)
        return null;

      DataObject data = new DataObject();

      DragDropDataCollection col = m_view_model.DragDropDataCollection;

      if (col == null)
        return null;
      
      for (int c = 0; c < col.Count(); c++)
      {
        DragDropData g = col.At(c);
        data.SetData(g.Buffer(), g.DataId());
      }
      
      return data;
    }
    
    /// <summary>
    /// Writes to a "Libraries" child of the plug-in's settings, hidden from the user interface;
    /// returns false when the plug-in or its settings cannot be found.
    /// </summary>
    public static bool SaveSplitterPosition(string key, double pos)
    {
      PlugIn plugIn = PlugIn.Find(typeof(RDK_EtoUI.RDK_EtoUIPlugIn).Assembly);

      if (plugIn == null)
        return false;
      
      var settings = PersistentSettings.FromPlugInId(plugIn.Id);
      
      if (settings == null)
        return false;
      
      settings.HiddenFromUserInterface = true;
      var child = settings.AddChild("Libraries");
      child.HiddenFromUserInterface = true;

      child.SetDouble(key, pos);

      return true;
    }

    /// <summary>
    /// Returns false with 0 when no "Libraries" child exists, in which case UpdateSplitterPosition
    /// uses 0.2; when the child exists but the key does not, it returns true with 0.5.
    /// </summary>
    public static bool LoadSplitterPosition(string key, out double pos)
    {
      pos = 0.0;
      PlugIn plugIn = PlugIn.Find(typeof(RDK_EtoUI.RDK_EtoUIPlugIn).Assembly);

      if (plugIn == null)
        return false;
      
      var settings = PersistentSettings.FromPlugInId(plugIn.Id);
      
      if (settings == null)
        return false;

      PersistentSettings child;
      
      if (!settings.TryGetChild("Libraries", out child))
        return false;

      pos = child.GetDouble(key, 0.5);
      return true;
    }

    /// <summary>
    /// Stored beside the splitter position in the same hidden "Libraries" child.
    /// </summary>
    public static bool SaveShowThumbSizeSlider(string key, bool bShow)
    {
      PlugIn plugIn = PlugIn.Find(typeof(RDK_EtoUI.RDK_EtoUIPlugIn).Assembly);

      if (plugIn == null)
        return false;

      var settings = PersistentSettings.FromPlugInId(plugIn.Id);

      if (settings == null)
        return false;

      settings.HiddenFromUserInterface = true;
      var child = settings.AddChild("Libraries");
      child.HiddenFromUserInterface = true;

      child.SetBool(key, bShow);

      return true;
    }

    /// <summary>
    /// Returns false and leaves bShow false when the child is missing; a missing key also reads as
    /// false.
    /// </summary>
    public static bool LoadShowThumbSizeSlider(string key, out bool bShow)
    {
      bShow = false;
      PlugIn plugIn = PlugIn.Find(typeof(RDK_EtoUI.RDK_EtoUIPlugIn).Assembly);

      if (plugIn == null)
        return false;

      var settings = PersistentSettings.FromPlugInId(plugIn.Id);

      if (settings == null)
        return false;

      PersistentSettings child;

      if (!settings.TryGetChild("Libraries", out child))
        return false;

      bShow = child.GetBool(key, false);
      return true;
    }
  }
}
