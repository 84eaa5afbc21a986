/*
 * Implements an Eto panel that browses library folders on disk: a folder tree beside a thumbnail
 * or list view of the current folder's files, under a top bar with back/forward history, search,
 * kind filters, a menu and help. A LibrariesViewModel holds the browsing state (root and current
 * folder, search text, filter flags, selection, view mode, thumb size), and a native back end is
 * created from its pointer. The panel pushes user actions into the view model and refreshes when
 * its DataChanged event arrives. DisplayData is the central refresh: it restores the splitter,
 * search hint and filter, rebuilds or syncs the tree, rebuilds thumbnails asynchronously, then
 * applies the view mode and history buttons, with control events detached so programmatic updates
 * do not loop back. A folder watcher, rename handling and drag-and-drop copying feed refreshes
 * through RefreshFromDisk, and static helpers persist splitter position, language and view mode in
 * hidden plug-in settings.
 */
using System;
using System.Reflection;
using Rhino;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using static Rhino.UI.Controls.DataSource;
using EventArgs = System.EventArgs;

using Eto.Drawing;
using Eto.Forms;

using System.Collections;
using System.Collections.Generic;
using Rhino.Runtime;
using Rhino.Runtime.InteropWrappers;
using stdnative = System.Runtime.InteropServices;
using Rhino.Render;
using RDK.DataSources;
using RDK.Utilities;
using System.Text.RegularExpressions;
using System.IO;
using Rhino.Render.DataSources;
using Rhino.UI.Controls;
using RDK.Controls;
using System.Linq;
using Rhino.PlugIns;
using Rhino.Resources;
using KindFilterFlags = RDK.DataSources.LibrariesData.KindFilterFlags;

namespace RDK.Panels.LibsFileExp
{
  using Definitions = RDK.Controls.Definitions;
  /// <summary>
  /// The GUID given here is what PanelId returns through typeof(LibrariesDlg).GUID, so it
  /// identifies this panel class to native code; unlike the ID set in the constructor, it is the
  /// same for every instance.
  /// </summary>
  [System.Runtime.InteropServices.Guid("b70a4973-99ca-40c0-b2b2-f03417a5ff1d")]
  public class LibrariesDlg : RdkPanel
  {
    /// <summary>
    /// This and the following virtual members let a subclass reuse the whole dialog with its own
    /// settings object, settings section, accepted file types, filter behaviour, options page, menu
    /// tooltip and help topic; the values here configure the Libraries panel.
    /// </summary>
    internal virtual LibraryPanelSettings Settings => LibraryPanelSettings.Libraries;
    /// <summary>
    /// Name of the hidden child settings section where the splitter position and the last language
    /// are stored through the static Save/Load helpers.
    /// </summary>
    protected virtual string SettingsChildKey => "Libraries";
    /// <summary>
    /// Default extensions accepted by GetDroppedLibraryFiles, compared with the lowercased
    /// extension of each dropped path; a file with any other extension, or none, is ignored and
    /// does not enable the drop effect.
    /// </summary>
    static readonly string[] LibraryFileExtensions =
    {
      ".rmtl", ".renv", ".rtex",
      ".bmp", ".jpg", ".jpe", ".jpeg", ".png",
      ".tif", ".tiff", ".tga", ".dds", ".hdr", ".exr", 
      ".3dm"
    };
    /// <summary>
    /// A narrower list that a subclass can return from SupportedFileExtensions so that only .3dm
    /// drops are accepted.
    /// </summary>
    protected static readonly string[] BlockFileExtensions =
    {
      ".3dm"
    };
    protected virtual string[] SupportedFileExtensions => LibraryFileExtensions;
    /// <summary>
    /// When false, the kind filter is fixed: the filter menu offers only the regular-expression
    /// item and GetFilterText describes no filter.
    /// </summary>
    protected virtual bool SupportsContentKindFilter => true;
    /// <summary>
    /// Used only when SupportsContentKindFilter is false: the view model's KindFilterFlags are
    /// forced to this value at construction and again on each UpdateFilterControl.
    /// </summary>
    internal virtual KindFilterFlags FixedKindFilter => KindFilterFlags.NoFilter;
    /// <summary>
    /// When false, the hamburger menu leaves out the command that downloads all library textures.
    /// </summary>
    protected virtual bool SupportsDownloadLibraryTextures => true;
    /// <summary>
    /// Options page name appended to the options or preferences command in OpenSettings.
    /// </summary>
    protected virtual string OptionsPageName => "Libraries";
    protected virtual string HamburgerToolTip => Localization.LocalizeString("Libraries menu", 444);
    public virtual string HelpUrl => "commands/libraries.htm";

    /// <summary>
    /// Holds the browsing state and produces thumbnails; its native pointer is handed to the back
    /// end, and its DataChanged event drives OnDataChanged while m_hook is set.
    /// </summary>
    LibrariesViewModel m_view_model;
    RdkBackEnd m_back_end;
    /// <summary>
    /// True while OnDataChanged is subscribed to m_view_model.DataChanged; HookViewModel and
    /// UnHookViewModel test it so the handler is never attached twice or removed when absent.
    /// </summary>
    bool m_hook;
    /// <summary>
    /// Lets RegisterControlEvents and UnRegisterControlEvents be called repeatedly without double
    /// subscriptions; SelectTreeItemForFolderRecursive also reads it to know whether the tree
    /// selection handler is attached and must be detached around a programmatic selection.
    /// </summary>
    bool m_ControlEventsRegistered;
    NoItemsPanel m_no_items_panel;
    TextBox m_search_edit;
    TreeGridView m_tree_grid;
    ThumbView m_thumb_grid;
    LibraryFolderWatcher m_folder_watcher;
    /// <summary>
    /// Until this UTC time the next folder-watcher notification is swallowed; OnItemRenamed sets it
    /// two seconds ahead for a file rename and resets it to DateTime.MinValue when the rename
    /// fails, and OnFolderChangedOnDisk resets it once it swallows a notification.
    /// </summary>
    DateTime m_ignore_disk_change_until;
    Splitter m_splitter;
    NavigationImageButton m_forward_button;
    NavigationImageButton m_back_button;
    ImageButton m_filterButton = new ImageButton();
    ImageButton m_quick_search_ctrl;
    ImageButton m_hamburger_ctrl;
    ImageButton m_cancel_search_button;
    /// <summary>
    /// Document serial passed to the native back end when InitializeComponents creates it,
    /// including again from PanelShow.
    /// </summary>
    readonly uint m_doc_serial;
    /// <summary>
    /// Mouse-down position in the thumb grid, used to decide when a move has gone far enough to
    /// start a drag; mouse-up resets it to PointF.Empty.
    /// </summary>
    private PointF m_startLocation = PointF.Empty;

    /// <summary>
    /// Data format name for the drag payload carrying file paths as UTF-8 text; CreateDataObject
    /// writes one NUL-terminated path under it and GetDroppedLibraryFiles reads it back.
    /// </summary>
    const string LibrariesFilenameDataId = "com.teltera.rhino.libraries.filename";

    /// <summary>
    /// Search text with leading spaces removed, copied into the view model by PerformSearch.
    /// </summary>
    string m_SearchText;
    /// <summary>
    /// Root folder seen by the last thumbnail rebuild; when it differs from the view model's
    /// RootFolder, a tree rebuild is requested.
    /// </summary>
    string m_RootFolder;
    /// <summary>
    /// Magenta marks that the search box's own text colour has not been saved yet; the first bad
    /// regular expression saves the real colour here so a later valid expression restores it.
    /// </summary>
    Color m_search_edit_text_color = Colors.Magenta;
    /// <summary>
    /// Guards PanelShow and HideEditor so each acts once per show/hide transition.
    /// </summary>
    bool m_IsShown;
    /// <summary>
    /// Starts true so the first DisplayData builds the tree; cleared after a successful tree build
    /// and at the end of each completed thumbnail rebuild.
    /// </summary>
    bool m_WantRebuildTree = true;
    /// <summary>
    /// Set by RefreshFromDisk to ask for the incremental tree sync instead of a full rebuild;
    /// UpdateTreeControl clears it on every call.
    /// </summary>
    bool m_WantSyncTree;
    /// <summary>
    /// Set when a Select event arrives; the next thumbnail rebuild then selects and scrolls to the
    /// view model's selection, provided the flag was already set when that rebuild started.
    /// </summary>
    bool m_WantRevealSelection;
    /// <summary>
    /// Set by RefreshFromDisk so the next thumbnail rebuild keeps the grid's scroll row; every
    /// rebuild clears it.
    /// </summary>
    bool m_KeepScrollPosition;

    Rhino.UI.Controls.Slider m_thumb_size_slider;

    ButtonSegmentedItem m_grid_btn;
    ButtonSegmentedItem m_list_btn;
    SegmentedButton m_buttons;
    /// <summary>
    /// Edge length in pixels of the grid and list segment icons: 16, or 14 on macOS.
    /// </summary>
    readonly int m_seg_button_size;

    /// <summary>
    /// Background colour given to the view model; on Windows OnAppSettingsChanged updates it when
    /// the theme changes.
    /// </summary>
    Color m_back_col;

    /// <summary>
    /// Mirror of the kind filter bits: UpdateFilterControl copies set bits from the view model into
    /// these, a filter menu click flips one, and SetFilters combines all three into new flags.
    /// </summary>
    bool m_materials;
    bool m_environments;
    bool m_textures;

    ImageButton m_help_btn;

    /// <summary>
    /// Makes the first DisplayData wait until OnSizeChanged sees a real size, and run only once
    /// from there.
    /// </summary>
    bool bDisplayDataCalled;

    public LibrariesDlg(uint doc_serial)
      : base(doc_serial)
    {
      // Each instance gets its own random ID, unlike the fixed class GUID returned by PanelId.
      ID = Guid.NewGuid().ToString();
      m_seg_button_size = 16;
      if (HostUtils.RunningOnOSX)
      {
        m_seg_button_size = 14;
      }

      m_doc_serial = doc_serial;

      // Order matters: InitializeComponents creates the view model and controls that the layout,
      // the drag-drop setup and SetInitialFolder all use.
      InitializeComponents();
      InitializeLayout();
      InitializeDragDrop(m_thumb_grid);
      // explicitly set the default folder (but don't do this in IsInitialized()
      // because this changes the serialized data and so is considered a change to the document)
      SetInitialFolder();

      // Thumbnail image updates from the view model repaint the grid through OnImageUpdate;
      // DisposeEditor removes this handler again.
      m_view_model.OnItemImageUpdate += OnImageUpdate;

      // Control handlers are attached only once the panel has loaded and detached on unload, so
      // the programmatic setup done in this constructor never reaches them.
      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;
    }

    ~LibrariesDlg()
    {
      this.Dispose(false);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// The full refresh is deferred until both dimensions exceed one pixel, so the first
    /// DisplayData sees a laid-out control; RebuildTreeGrid, for example, sizes the tree column
    /// from m_tree_grid.Width. Later resizes do not refresh again.
    /// </summary>
    protected override void OnSizeChanged(EventArgs e)
    {
      base.OnSizeChanged(e);
      if (Width > 1 && Height > 1)
      {
        if (!bDisplayDataCalled)
        {
          DisplayData();
          bDisplayDataCalled = true;
        }
      }
    }

    void InitializeComponents()
    {
      // The watcher calls OnFolderChangedOnDisk when the watched folder changes;
      // RebuildThumbGrid_Async points it at each new current folder.
      m_folder_watcher = new LibraryFolderWatcher(true, OnFolderChangedOnDisk);

      // Windows takes the theme's list background; other platforms take the system control
      // background.
      m_back_col = HostUtils.RunningOnWindows
        ? ThemeSettings.Content.List.Enabled.Background
        : SystemColors.ControlBackground;

      var default_font = SystemFonts.Default();
      if (HostUtils.RunningOnOSX)
      {
        default_font = new Font(default_font.Family, default_font.Size * 0.85f, default_font.FontStyle, default_font.FontDecoration);
      }

      m_view_model = new LibrariesViewModel
      {
        BackgroundColor = m_back_col,
        Settings = Settings,
      };

      // The native back end is built from the document serial and the view model's native pointer,
      // so the view model must exist first; DisposeEditor releases the back end before the view
      // model.
      m_back_end = new RdkBackEnd(UnsafeNativeMethods.RhRdkInitializeLibrariesBackEnd(m_doc_serial, m_view_model.CppPointer));

      // A panel without a kind filter fixes the flags here, before any thumbnails are produced.
      if (!SupportsContentKindFilter)
      {
        m_view_model.KindFilterFlags = FixedKindFilter;
      }

      var seg_size = new Size(m_seg_button_size, m_seg_button_size);
      m_grid_btn = new ButtonSegmentedItem
      {
        ToolTip = Localization.LocalizeString("Grid view", 358),
        Image = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_LibrariesGridSvg, seg_size)
      };
      m_list_btn = new ButtonSegmentedItem
      {
        ToolTip = Localization.LocalizeString("List view", 389),
        Image = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_LibrariesListSvg, seg_size)
      };
      // Multiple selection mode leaves the segment states to the code: SetViewMode selects one
      // segment and deselects the other.
      m_buttons = new SegmentedButton
      {
        Style = "nofocusnoborder",
        SelectionMode = SegmentedSelectionMode.Multiple
      };
      m_buttons.Items.Add(m_grid_btn);
      m_buttons.Items.Add(m_list_btn);

      // The 50 x 50 size is only a start; RebuildThumbGrid_Async, ThumbSizeChanged and
      // HandleEventInfoThumbSize replace it with the view model's pixel size.
      m_thumb_grid = new ThumbView
      {
        AllowNameEdit = true,
        ThumbSize = new Size(50, 50),
        Spacing = 10,
        Padding = 0,
        ShowThumbnailBorders = false,
        RequestImagesWhenHot = true // image is shown larger in collapsed treeview
      };

      m_tree_grid = new TreeGridView
      {
        ShowHeader = false,
        GridLines = GridLines.Horizontal, // show lines below cells
        AllowMultipleSelection = false,
        AllowColumnReordering = false,
        AllowDrop = false
      };
      // A single read-only column shows each node's Name; nodes added as placeholders during
      // expansion carry only a FullPath until their parent is expanded.
      var tree_folder_col = new GridColumn
      {
        ID = "folder",
        Expand = true,
        Editable = false,
        Resizable = false,
        Sortable = false,
        DataCell = new TextBoxCell { Binding = Binding.Property<TreeGridItem, string>(r => r.Name) }
      };
      m_tree_grid.Columns.Add(tree_folder_col);

      m_no_items_panel = new NoItemsPanel();

      // The slider's Value1 is the thumbnail size percentage, read from and written to the view
      // model.
      m_thumb_size_slider = new Rhino.UI.Controls.Slider(null, true);
      m_thumb_size_slider.DrawNumberUnderPoint = false;
      m_thumb_size_slider.ToolTip = Localization.LocalizeString("Preview size slider", 2192);
      m_thumb_size_slider.Height = 12;
      m_thumb_size_slider.DrawBarColor = false;
      m_thumb_size_slider.NewUIStyle = true;
      m_thumb_size_slider.BallMarker = true;

      // Panel1 holds the folder tree and Panel2 the thumbnails; RebuildThumbGrid_Async swaps
      // Panel2 for the no-items panel when nothing is visible, and each side keeps at least 50
      // pixels.
      m_splitter = new Splitter
      {
        Orientation = Orientation.Vertical,
        SplitterWidth = RhinoLayout.SplitterWidth,
        FixedPanel = SplitterFixedPanel.None,
        Panel1 = m_tree_grid,
        Panel2 = m_thumb_grid,
        Panel1MinimumSize = 50,
        Panel2MinimumSize = 50
      };

      var s = 20;
      // Back and forward buttons are 20 x 20; EnableDisableControls enables them from the view
      // model's navigation history.
      m_back_button = new NavigationImageButton(NavigationButtonType.Left)
      {
        Width = s,
        Height = s,
        ToolTip = Localization.LocalizeString("Go back", 436)
      };
      m_forward_button = new NavigationImageButton(NavigationButtonType.Right)
      {
        Width = s,
        Height = s,
        ToolTip = Localization.LocalizeString("Go forward", 437)
      };

      var filter_size = HostUtils.RunningOnWindows ? s : s / 2 + 2;
      m_filterButton = new ImageButton(Rhino.Resources.ResourceIds.FilterMenuBlueSvg, Localization.LocalizeString("Filters", 438));
      m_filterButton.MouseDown += OnFilterButtonClicked;

      int panelButtonSize = 16;
      // If the toolbar settings cannot be read the 16-pixel default stays, and the search box is
      // that size plus 6, for example 22 pixels.
      try
      {
        panelButtonSize = ToolbarSettings.Instance.Buttons.PanelButtonSize;
      }
      catch { }

      m_search_edit = new TextBox
      {
        Height = panelButtonSize + 6,
      };
      // Hidden until the search box holds text; OnSearchTextChanged shows and hides it.
      m_cancel_search_button = new ImageButton(Rhino.Resources.ResourceIds.Svg_namedItemDeleteHotSvg, Localization.LocalizeString("Cancel search", 442))
      {
        Visible = false
      };

      string search_button_image;
      // Dark mode uses the gray search icon so it stays visible.
      if (HostUtils.RunningInDarkMode)
      {
        search_button_image = Rhino.Resources.ResourceIds.Svg_PanelsSearchGraySvg;
      }
      else
      {
        search_button_image = Rhino.Resources.ResourceIds.Svg_PanelsSearchSvg;
      }
      m_quick_search_ctrl = new ImageButton(search_button_image, Localization.LocalizeString("Quick search", 443));
      m_hamburger_ctrl = new ImageButton(Rhino.Resources.ResourceIds.Svg_PanelsHamburgerSvg, HamburgerToolTip);

      m_help_btn = new ImageButton(Rhino.Resources.ResourceIds.Svg_namedItemHelpSvg, Localization.LocalizeString("Help", 2169));
      // Opens the help topic named by HelpUrl, which subclasses may override.
      m_help_btn.Click += (sender, args) => Rhino.UI.RhinoHelp.Show(HelpUrl);
    }

    void InitializeLayout()
    {
      // move through the panel's tree
      TableLayout history =
        new TableLayout
        {
          Rows =
          {
            new TableRow(new TableCell(m_back_button, false), new TableCell(m_forward_button, false))
          }
        };

      // The null rows above and below act as stretching empty rows, which centres the text box
      // vertically; the cancel and quick-search holders below use the same pattern.
      TableLayout search_edit =
        new TableLayout
        {
          Padding = new Padding(2, 0),
          Rows =
          {
            null,
            m_search_edit,
            null
          }
        };

      TableLayout search_cancel =
        new TableLayout
        {
          Rows =
          {
            null,
            m_cancel_search_button,
            null
          }
        };

      TableLayout quick_search =
        new TableLayout
        {
          Rows =
          {
            null,
            m_quick_search_ctrl,
            null
          }
        };

      TableLayout search =
        new TableLayout
        {
          Padding = 0,
          Spacing = new Size(0, 0),
          Rows =
          {
            new TableRow(new TableCell(search_edit, true), new TableCell(search_cancel, false), new TableCell(quick_search, false))
          }
        };

      // Top bar: history buttons, then the search area which takes the spare width, then the
      // filter, menu and help buttons at their natural size.
      TableLayout top =
        new TableLayout
        {
          Spacing = new Size(0, 0),
          Rows =
          {
            new TableRow(new TableCell(history, false), new TableCell(search, true), new TableCell(m_filterButton, false), new TableCell(m_hamburger_ctrl, false), new TableCell(m_help_btn, false))
          }
        };

      var slider = new TableLayout
      {
        Spacing = new Size(5, 5),
        Rows =
        {
          null,
          new TableRow(new TableCell(m_thumb_size_slider, true)),
          null
        }
      };

      TableLayout layout_controls =
        new TableLayout
        {
          Spacing = new Size(5, 5),
          Rows =
          {
            new TableRow(new TableCell(slider, true), m_buttons)
          }
        };

      // The splitter row takes all extra height while the slider and view-mode row keeps its
      // natural height.
      TableLayout bottom =
        new RhinoPanelTableLayout()
        {
          Rows =
          {
            new TableRow(m_splitter) { ScaleHeight = true },
            new TableRow(layout_controls) { ScaleHeight = false }
          }
        };

      TableLayout all =
        new TableLayout
        {
          Rows =
          {
            new TableRow(top),
            new TableRow(bottom)
          }
        };

      // Assigning Content replaces any earlier layout, which matters when PanelShow rebuilds the
      // UI after DisposeEditor.
      Content = new RhinoPanelTableLayout()
      {
        Rows = { new TableRow(all) }
      };
    }

    /// <summary>
    /// Picks one of four messages: plain, filter only, search only, or search and filter; when a
    /// filter is active its description follows after a blank line, for example the
    /// search-and-filter message followed by "The filter is set to show only Materials."
    /// </summary>
    private void SetNoItemsPanelText()
    {
      string filter_text = GetFilterText();

      string text = Localization.LocalizeString("There are no items to display.", 445);
      if (RdkUtilities.IsNotEmpty(filter_text))
      {
        text = Localization.LocalizeString("There are no items to display that match the filter.", 446);
      }
      if (RdkUtilities.IsNotEmpty(m_view_model.SearchText))
      {
        text = Localization.LocalizeString("There are no items to display that match the search text.", 624);
        if (RdkUtilities.IsNotEmpty(filter_text))
        {
          text = Localization.LocalizeString("There are no items to display that match the search text and filter.", 625);
        }
      }

      if (RdkUtilities.IsNotEmpty(filter_text))
      {
        text += "\n\n" + filter_text;
      }
      m_no_items_panel.Text = text;
    }

    /// <summary>
    /// Returns an empty string when there is nothing to describe, which SetNoItemsPanelText treats
    /// as no active filter.
    /// </summary>
    private string GetFilterText()
    {
      if (!SupportsContentKindFilter)
      {
        return "";
      }
      var filter_flags = m_view_model.KindFilterFlags;
      if (filter_flags == KindFilterFlags.NoFilter)
      {
        return "";
      }
      // Builds a comma-separated list of the active kinds in a fixed order; Material and Texture
      // set together give "Materials, Textures".
      string nouns = "";
      if ((filter_flags & KindFilterFlags.Material) != 0)
      {
        nouns = Localization.LocalizeString("Materials", 626);
      }
      if ((filter_flags & KindFilterFlags.Environment) != 0)
      {
        if (RdkUtilities.IsNotEmpty(nouns))
        {
          nouns += ", ";
        }
        nouns += Localization.LocalizeString("Environments", 627);
      }
      if ((filter_flags & KindFilterFlags.Texture) != 0)
      {
        if (RdkUtilities.IsNotEmpty(nouns))
        {
          nouns += ", ";
        }
        nouns += Localization.LocalizeString("Textures", 739);
      }
      return string.Format(Localization.LocalizeString("The filter is set to show only {0}.", 740), nouns);
    }

    /// <summary>
    /// Control events are detached for the whole refresh so that setting the slider, tree selection
    /// and segment buttons programmatically does not run the user handlers. The tree is handled
    /// before the thumbnails, and since the thumbnail rebuild is asynchronous only its part before
    /// the first await runs inside this window.
    /// </summary>
    private void DisplayData()
    {
      UnRegisterControlEvents();

      UpdateSplitterPosition();
      UpdateSearchEditHint();
      UpdateFilterControl();
      UpdateTreeControl();
      RebuildThumbGrid_Async(m_thumb_grid.Items);
      SetViewMode();
      EnableDisableControls();

      RegisterControlEvents();
    }

    /// <summary>
    /// Hooked on Windows only; copies the theme's new list background into the view model when it
    /// differs from the stored one.
    /// </summary>
    void OnAppSettingsChanged(object sender, EventArgs e)
    {
      var app_back_col = ThemeSettings.Content.List.Enabled.Background;
      if (m_back_col != app_back_col)
      {
        m_back_col = app_back_col;
        if (m_view_model != null)
        {
          m_view_model.BackgroundColor = app_back_col;
        }
      }
    }

    /// <summary>
    /// Mode 0 shows a grid with spacing 4 and mode 1 a list with spacing 1; any other value leaves
    /// the controls unchanged.
    /// </summary>
    private void SetViewMode()
    {
      if (m_view_model != null)
      {
        var mode = m_view_model.GetViewMode();
        if (mode == 0u)
        {
          m_grid_btn.Selected = true; // click_function causes infinite loop
          m_list_btn.Selected = false;
          m_thumb_grid.Mode = ThumbView.ViewMode.Grid;
          m_thumb_grid.Spacing = 4;
        }
        else if (mode == 1u)
        {
          m_grid_btn.Selected = false;
          m_list_btn.Selected = true;
          m_thumb_grid.Mode = ThumbView.ViewMode.List;
          m_thumb_grid.Spacing = 1;
        }
      }
    }

    private void UpdateSearchEditHint()
    {
      if (m_view_model == null)
      {
        return;
      }
      // The placeholder tells the user whether the text is read as a regular expression.
      var regex = m_view_model.UseRegularExpressions;
      m_search_edit.PlaceholderText = regex ? Localization.LocalizeString("Regex search", 741) : Localization.LocalizeString("Search", 742);
    }

    /// <summary>
    /// A stored position is clamped to 0..1, so a saved 1.3 becomes 1.0. When the settings section
    /// does not exist the split goes to 0.2; when it exists without this key, LoadSplitterPosition
    /// yields 0.5.
    /// </summary>
    private void UpdateSplitterPosition()
    {
      if (LoadSplitterPosition(SettingsChildKey, "splitter", out double pos))
      {
        m_splitter.RelativePosition = Math.Max(0.0, Math.Min(1.0, pos));
      }
      else
      {
        m_splitter.RelativePosition = 0.2;
      }
    }

    private void UpdateFilterControl()
    {
      if (m_view_model == null)
      {
        return;
      }

      // With a fixed filter, the flags are re-applied only when they differ, so an unchanged value
      // is not written back to the view model.
      if (!SupportsContentKindFilter)
      {
        var fixed_kind_filter = FixedKindFilter;
        if (m_view_model.KindFilterFlags != fixed_kind_filter)
        {
          m_view_model.KindFilterFlags = fixed_kind_filter;
        }
        return;
      }

      // Copies the set bits from the view model's flags into the bool fields that SetFilters later
      // recombines.
      if ((m_view_model.KindFilterFlags & KindFilterFlags.Material) != 0)
      {
        m_materials = true;
      }
      if ((m_view_model.KindFilterFlags & KindFilterFlags.Environment) != 0)
      {
        m_environments = true;
      }
      if ((m_view_model.KindFilterFlags & KindFilterFlags.Texture) != 0)
      {
        m_textures = true;
      }
    }

    // Make the context menu that appears below the filter button
    void OnFilterButtonClicked(object sender, MouseEventArgs args)
    {
      // Only an ImageButton sender is handled, because the menu is placed relative to that button.
      var ctrl = sender as ImageButton;
      if (ctrl == null)
      {
        return;
      }

      // The regular-expression item appears in both menu variants and flips UseRegularExpressions
      // through OnRegularExpressionClick.
      var regular_expression = new CheckMenuItem { Text = Localization.LocalizeString("Use regular expressions", 441), Checked = m_view_model.UseRegularExpressions };
      regular_expression.Click += OnRegularExpressionClick;

      if (!SupportsContentKindFilter)
      {
        var loner_menu = new ContextMenu();
        loner_menu.Items.Add(regular_expression);

        // Shown at (0, Height), just under the button's bottom edge.
        loner_menu.Show(ctrl, new PointF { X = 0, Y = ctrl.Height });
        return;
      }

      // Each kind item's check mark is read from the current flags every time the menu opens.
      var materials = new CheckMenuItem { Text = Localization.LocalizeString("Materials", 439), Checked = (m_view_model.KindFilterFlags & KindFilterFlags.Material) != 0 };
      materials.Click += OnMaterialsClick;

      var environments = new CheckMenuItem { Text = Localization.LocalizeString("Environments", 440), Checked = (m_view_model.KindFilterFlags & KindFilterFlags.Environment) != 0 };
      environments.Click += OnEnvironmentsClick;

      var textures = new CheckMenuItem { Text = Localization.LocalizeString("Textures", 2037), Checked = (m_view_model.KindFilterFlags & KindFilterFlags.Texture) != 0 };
      textures.Click += OnTexturesClick;

      var menu = new ContextMenu();
      menu.Items.Add(materials);
      menu.Items.Add(environments);
      menu.Items.Add(textures);
      menu.Items.Add(new SeparatorMenuItem());
      menu.Items.Add(regular_expression);
      var p = new PointF { X = 0, Y = ctrl.Height };
      menu.Show(ctrl, p);
    }

    // Change the KindFilterFlags, which causes the grid to be repopulated.
    private void SetFilters()
    {
      // Rebuilds the flags from scratch out of the three bools; with none set the result stays
      // NoFilter, which GetFilterText reports as no filter.
      KindFilterFlags flags = KindFilterFlags.NoFilter;
      if (m_materials)
      {
        flags |= KindFilterFlags.Material;
      }

      if (m_environments)
      {
        flags |= KindFilterFlags.Environment;
      }

      if(m_textures)
      {
        flags |= KindFilterFlags.Texture;
      }

      m_view_model.KindFilterFlags = flags;
    }

    void OnRegularExpressionClick(object sender, EventArgs e)
    {
      // Flips the view model setting; the search box hint follows on the next DisplayData through
      // UpdateSearchEditHint.
      m_view_model.UseRegularExpressions = !m_view_model.UseRegularExpressions;
    }

    void OnMaterialsClick(object sender, EventArgs e)
    {
      // The bool becomes the opposite of the view model's current Material bit, then SetFilters
      // combines it with the other two; for example, flags of Material and Environment with
      // Materials clicked give just Environment, provided the other bools already mirror the
      // flags.
      if ((m_view_model.KindFilterFlags & KindFilterFlags.Material) != 0)
      {
        m_materials = false;
      }
      else
      {
        m_materials = true;
      }
      SetFilters();
    }

    void OnEnvironmentsClick(object sender, EventArgs e)
    {
      if ((m_view_model.KindFilterFlags & KindFilterFlags.Environment) != 0)
      {
        m_environments = false;
      }
      else
      {
        m_environments = true;
      }
      SetFilters();
    }

    void OnTexturesClick(object sender, EventArgs e)
    {
      if((m_view_model.KindFilterFlags & KindFilterFlags.Texture) != 0)
      {
        m_textures = false;
      }
      else
      {
        m_textures = true;
      }
      SetFilters();
    }

    private void UpdateTreeControl()
    {
      if (m_view_model == null)
      {
        return;
      }
      // A changed root folder forces a rebuild even without an explicit request.
      if (m_RootFolder != m_view_model.RootFolder)
      {
        m_WantRebuildTree = true;
      }
      if (m_WantRebuildTree)
      {
        // Rebuilding the tree each time it needs to be repainted is too
        // time-consuming. Instead call this only on display data the first
        // time and when DataChanged is called with Select, Rename, or
        // Delete
        RebuildTreeGrid();
        // The flag stays true when RebuildTreeGrid could not install a collection, for example
        // when the view model returns no file object for the root, so the next refresh tries
        // again.
        m_WantRebuildTree = !(m_tree_grid.DataStore is TreeGridItemCollection);
      }
      else if (m_WantSyncTree)
      {
        // An incremental sync is much faster than a complete rebuild
        SyncTreeGridWithDisk();
      }
      // A pending sync request is dropped once handled or superseded by a full rebuild.
      m_WantSyncTree = false;
      // The tree selection is then brought in line with the current folder, expanding a collapsed
      // parent if needed.
      SelectTreeItemForFolder(m_view_model.CurrentFolder);
    }

    private async void RebuildThumbGrid_Async(System.Collections.ArrayList list)
    {
      if (m_view_model == null)
      {
        return;
      }
      // Captured before the await, so the reveal happens only for a request that existed when this
      // rebuild started and is still pending when it ends.
      var reveal_selection = m_WantRevealSelection;

      // The folder watcher follows the current folder, so disk changes there trigger
      // OnFolderChangedOnDisk.
      m_folder_watcher?.Watch(m_view_model.CurrentFolder);

      // Recording the root here and flagging a rebuild makes search_list below null for the first
      // rebuild after a root change.
      if (m_RootFolder != m_view_model.RootFolder)
      {
        m_RootFolder = m_view_model.RootFolder;
        m_WantRebuildTree = true;
      }
      // The grid jumps back to the top unless RefreshFromDisk asked to keep the scroll row; the
      // request is consumed either way.
      if (!m_KeepScrollPosition)
      {
        m_thumb_grid.ScrollToRow = 0;
      }
      m_KeepScrollPosition = false;
      System.Drawing.Size thumb_size = m_view_model.GetPixelSize();
      m_thumb_grid.ThumbSize = new Eto.Drawing.Size(thumb_size.Width, thumb_size.Height);
      // Events are detached while the slider value is set, so ThumbSizeChanged does not write the
      // same percentage back to the view model.
      UnRegisterControlEvents();
      m_thumb_size_slider.Value1 = (double)m_view_model.GetSizePercentage();
      RegisterControlEvents();
      var search_list = m_WantRebuildTree ? null : list;
      // The view model produces the new thumbnails for the current folder; a null result returns
      // at once and leaves the grid, panels and flags as they are.
      var task = await m_view_model.CreateThumbnailsFromFilesInCurrentFolderRecursive(search_list);
      var new_items = task;

      if (new_items == null)
      {
        return;
      }

      // A bad regular expression turns the search text red (salmon in dark mode); on the first
      // such turn the box's own colour is saved, and a valid expression later restores it.
      if (!m_view_model.IsRegularExpressionBad)
      {
        if (m_search_edit_text_color != Colors.Magenta)
        {
          m_search_edit.TextColor = m_search_edit_text_color;
        }
      }
      else
      {
        if (m_search_edit_text_color == Colors.Magenta)
        {
          m_search_edit_text_color = m_search_edit.TextColor;
        }
        m_search_edit.TextColor = HostUtils.RunningInDarkMode ? Colors.Salmon : Colors.Red;
      }

      // An empty result also counts as none visible, so the no-items panel replaces the grid.
      bool none_are_visible = true;
      foreach (LibrariesThumbnail t in new_items)
      {
        if (!t.Hidden)
        {
          none_are_visible = false;
          break;
        }
      }

      if (!none_are_visible)
      {
        m_splitter.Panel2 = m_thumb_grid;
      }
      else
      {
        SetNoItemsPanelText();
        m_splitter.Panel2 = m_no_items_panel;
      }
      // Items are assigned even while the no-items panel shows, so the grid is current when it
      // comes back.
      m_thumb_grid.Items = new_items;
      if (reveal_selection && m_WantRevealSelection)
      {
        m_WantRevealSelection = false;
        RevealDataSourceSelection();
      }

      m_WantRebuildTree = false;
    }

    /// <summary>
    /// Returns early when the selected node already has this path, so an unchanged folder causes no
    /// selection change.
    /// </summary>
    private void SelectTreeItemForFolder(string fullPath)
    {
      if (m_tree_grid.SelectedItem is TreeGridItem node && node.FullPath == fullPath)
      {
        return;
      }

      // Deselected to avoid having two nodes selected
      m_tree_grid.SelectedItem = null;

      var collection = m_tree_grid.DataStore as TreeGridItemCollection;
      if (collection == null)
      {
        return;
      }

      // If no built node has the path, for example a folder deeper than the levels created so far,
      // the tree is left with no selection.
      SelectTreeItemForFolderRecursive(collection, fullPath);
    }

    /// <summary>
    /// Depth-first search over the nodes already built; on a match, a collapsed parent is expanded
    /// and reloaded so the node can be shown, and true stops the search.
    /// </summary>
    private bool SelectTreeItemForFolderRecursive(TreeGridItemCollection collection, string fullPath)
    {
      foreach (TreeGridItem item in collection)
      {
        if (item.FullPath == fullPath)
        {
          if (item.Parent != null && !item.Parent.Expanded)
          {
            item.Parent.Expanded = true;
            m_tree_grid.ReloadItem(item.Parent, true);
          }
          // OnTreeSelectionChanged sets the view model's CurrentFolder from the new selection;
          // detaching it keeps this programmatic selection from feeding back into the view model.
          if (m_ControlEventsRegistered)
          {
            // need to remove event before setting
            m_tree_grid.SelectedItemsChanged -= OnTreeSelectionChanged;
            m_tree_grid.SelectedItem = item;
            m_tree_grid.SelectedItemsChanged += OnTreeSelectionChanged;
          } 
          else
          {
            m_tree_grid.SelectedItem = item;            
          }
          return true;
        }
        if (SelectTreeItemForFolderRecursive(item.Children, fullPath))
        {
          return true;
        }
      }
      return false;
    }

    private void RebuildTreeGrid()
    {
      if (m_view_model == null)
      {
        return;
      }

      if (m_tree_grid == null)
      {
        return;
      }

      var root_path = m_view_model.RootFolder;
      // NewFileObject supplies the display name, and each file object is freed with DeleteThis
      // once read. If it returns null, the previous DataStore stays in place and UpdateTreeControl
      // keeps asking for a rebuild.
      var o = m_view_model.NewFileObject(root_path);
      if (o != null)
      {
        var root_node = new TreeGridItem { Expanded = true, FullPath = root_path, Name = o.DisplayName() };
        o.DeleteThis();

        // The root starts expanded with its subfolders and their subfolders filled in; deeper
        // levels are added as nodes expand.
        BuildTreeGridOneLevelBelow(root_node, root_path);
        var collection = new TreeGridItemCollection { root_node };
        m_tree_grid.DataStore = collection;

        if (HostUtils.RunningOnWindows) // in OSX the scrollbar is transparent and overlays the grid
        {
          // On Windows the column is made 20 pixels narrower than the tree, leaving room for the
          // scrollbar.
          m_tree_grid.Columns[0].Width = m_tree_grid.Width - 20;
        }
      }
    }

    /// <summary>
    /// Adds two levels below parent: each subfolder of folder, and under it that subfolder's own
    /// subfolders, so collapsed nodes already have children to expand. For root R holding R\A and
    /// R\A\X, the root gets A with child X.
    /// </summary>
    private void BuildTreeGridOneLevelBelow(TreeGridItem parent, string folder)
    {
      var list = new List<FileData>();
      System.Collections.ArrayList exce_list = new System.Collections.ArrayList();
      // Only folders are enumerated; the exception list receives failures and is not examined
      // here.
      m_view_model.EnumerateFiles(folder, LibrariesViewModel.EnumerateFilesFor.folders, ref list, exce_list);
      foreach (var file in list)
      {
        FileObject o = m_view_model.NewFileObject(file.FullPath);
        var item = new TreeGridItem { FullPath = file.FullPath, Name = o.DisplayName() };

        var list2 = new List<FileData>();
        System.Collections.ArrayList exce_list2 = new System.Collections.ArrayList();
        m_view_model.EnumerateFiles(file.FullPath, LibrariesViewModel.EnumerateFilesFor.folders, ref list2, exce_list2);
        foreach (var file2 in list2)
        {
          FileObject o2 = m_view_model.NewFileObject(file2.FullPath);
          TreeGridItem grid_item = new TreeGridItem { FullPath = file2.FullPath, Name = o2.DisplayName() };
          o2.DeleteThis();
          item.Children.Add(grid_item);
        }

        o.DeleteThis();
        parent.Children.Add(item);
      }
    }

    // Incrementally update the tree control - when folders are added or removed - still fairly quick.
    private void SyncTreeGridWithDisk()
    {
      if (!(m_tree_grid?.DataStore is TreeGridItemCollection collection))
      {
        return;
      }

      var any_changes = false;
      // Each top-level node is synced in turn; any change at any depth leads to a single
      // ReloadData at the end rather than one per node.
      foreach (TreeGridItem node in collection)
      {
        if (SyncTreeItemWithDisk(node))
        {
          any_changes = true;
        }
      }

      if (any_changes)
      {
        m_tree_grid.ReloadData();
      }
    }

    /// <summary>
    /// Rebuilds this node's child list in disk order, reusing existing nodes by FullPath so their
    /// names, expansion and children are kept, and creating named nodes for new folders. Example:
    /// children A and B with disk now holding A and C give A (same node) and C (new), and B is
    /// dropped.
    /// </summary>
    private bool SyncTreeItemWithDisk(TreeGridItem item)
    {
      var disk_items = new List<FileData>();
      System.Collections.ArrayList exception_list = new System.Collections.ArrayList();
      m_view_model.EnumerateFiles(item.FullPath, LibrariesViewModel.EnumerateFilesFor.folders, ref disk_items, exception_list);

      var items = new List<TreeGridItem>();
      foreach (var fileData in disk_items)
      {
        var node = item.Children.OfType<TreeGridItem>()
          .FirstOrDefault(c => c.FullPath == fileData.FullPath);
        if (node == null)
        {
          var o = m_view_model.NewFileObject(fileData.FullPath);
          node = new TreeGridItem { FullPath = fileData.FullPath, Name = o.DisplayName() };
          o.DeleteThis();
        }
        items.Add(node);
      }

      // A change is reported when the rebuilt list differs from the current children in membership
      // or order.
      var changed = !items.SequenceEqual(item.Children.OfType<TreeGridItem>());

      if (changed)
      {
        // Swap child nodes
        item.Children.Clear();
        foreach (var child in items)
        {
          item.Children.Add(child);
        }
      }

      // Recurse, but only for expanded nodes (because ExpansionChanged is hooked)
      if (item.Expanded)
      {
        foreach (var child in items)
        {
          if (SyncTreeItemWithDisk(child))
          {
            changed = true;
          }
        }
      }

      // True when this node or any expanded descendant changed.
      return changed;
    }

    private void TreeCellEdited(object sender, GridViewCellEventArgs e)
    {
      // Without a rename object from the view model the edit is ignored.
      var rename = m_view_model.GetRename();
      if (rename == null)
      {
        return;
      }

      if (e.Item is TreeGridItem node_item)
      {
        // new_path is built from the edited cell text, so it is the target path
        // of the rename.
        var old_parent = Path.GetDirectoryName(node_item.FullPath);
        var new_name = node_item.Name;
        var new_path = Path.Combine(old_parent, new_name);
        // node_item.FullPath is still the old path here; it serves as the rename source and, after
        // success, to find the thumb showing that folder.
        if (rename.Execute(node_item.FullPath, new_path))
        {
          RebuildTreeGrid();

          foreach (Thumb thumb in m_thumb_grid.Items)
          {
            if(!(thumb.Data is FileData thumb_fd))
            {
              continue;
            }
            // Only the first thumb with the old path is updated; RebuildParentPath then
            // regenerates the thumbnails and moves the current folder to the renamed path.
            if (thumb_fd.FullPath == node_item.FullPath)
            {
              thumb_fd.Name = new_name;
              thumb_fd.FullPath = new_path;
              thumb.Title = new_name;
              RebuildParentPath(new_path);
              break;
            }
          }
        }
      }
    }

    // folder rename, or folder deletion
    private async void RebuildParentPath(string path)
    {
      // Regenerates all thumbnails for the current folder with a null existing list, and only
      // afterwards switches CurrentFolder to path when one is given; a null result leaves both
      // unchanged.
      var task = await m_view_model.CreateThumbnailsFromFilesInCurrentFolderRecursive(null);
      var new_items = task;
      if (new_items == null)
      {
        return;
      }

      m_thumb_grid.Items = new_items;
      if(path != null)
      {
        m_view_model.CurrentFolder = path;
      }
    }

    private void OnTreeItemExpanding(object sender, TreeGridViewItemCancelEventArgs e)
    {
      if (e.Item is TreeGridItem item)
      {
        // For each child of the expanding node, the name is refreshed from disk and its children
        // are replaced by unnamed placeholder nodes for its subfolders, so the next level shows
        // expanders; placeholders get names when their own parent expands.
        foreach (TreeGridItem node in item.Children)
        {
          FileObject o = m_view_model.NewFileObject(node.FullPath);
          node.Name = o.DisplayName();
          // A child whose display name comes back empty keeps its existing children.
          if (!RdkUtilities.IsEmpty(node.Name))
          {
            var disk_items = new List<FileData>();
            System.Collections.ArrayList exception_list = new System.Collections.ArrayList();
            m_view_model.EnumerateFiles(node.FullPath, LibrariesViewModel.EnumerateFilesFor.folders, ref disk_items, exception_list);
            node.Children.Clear();
            foreach (var fileData in disk_items)
            {
              node.Children.Add(new TreeGridItem { FullPath = fileData.FullPath });
            }
            o.DeleteThis();
          }
        }
      }
    }

    /// <summary>
    /// Returns the first selected thumb in item order, or null when none is selected; callers that
    /// act on one selected item use only this one.
    /// </summary>
    private Thumb GetSelectedThumb()
    {
      foreach (Thumb thumb in m_thumb_grid.Items)
      {
        if (thumb.Selected)
        {
          return thumb;
        }
      }

      return null;
    }

    private void EnableDisableControls()
    {
      if (m_view_model == null)
      {
        return;
      }
      // Each button is enabled only while the view model's history allows a step in that
      // direction.
      m_back_button.Enabled = m_view_model.CanGoBackwards();
      m_forward_button.Enabled = m_view_model.CanGoForwards();
    }

    // Called only once after the panel is opened - sets the history and root folder. The history is 
    // destroyed when Rhino is closed, but the root folder is saved as recent.
    private void SetInitialFolder()
    {
      var settings = Settings;
      string init_folder = "";
      // ContentFolder, LastFolder and CustomFolder each choose the start folder, custom paths
      // having environment variables expanded; any other setting, or an empty result, falls back
      // to FallbackRootFolder.
      switch (settings.InitialLocation)
      {
        case SupportOptions.RdkInitialLocation.ContentFolder:
          init_folder = m_view_model.ContentFolder();
          break;
        case SupportOptions.RdkInitialLocation.LastFolder:
          init_folder = settings.LastNavigatedLocation;
          break;
        case SupportOptions.RdkInitialLocation.CustomFolder:
          init_folder = settings.InitialLocationCustomFolder;
          init_folder = Rhino.Render.Utilities.ExpandEnvVarsInFileName(init_folder);
          break;
      }
      if (RdkUtilities.IsEmpty(init_folder))
      {
        init_folder = settings.FallbackRootFolder;
      }

      // The root starts equal to the current folder and may be widened below in the LastFolder
      // case.
      string since_startup_folder = init_folder;

      string language;
      // GetLanguage yields "no language" when the key was never stored and an empty string when
      // the section does not exist; valid is true when the value is neither "no language" nor the
      // current language folder. The current language is then saved for the next session.
      GetLanguage(SettingsChildKey, out language);
      string win_language = Rhino.ContentManager.ContentManager.RhinoLanguage.WinFolder;
      bool valid = language != "no language" && language != win_language;
      SaveLanguage(SettingsChildKey, win_language);

      // If switching languages, switch the root and current folders accordingly 
      if (settings.InitialLocation == SupportOptions.RdkInitialLocation.LastFolder)
      {
        // Do special stuff to see if they switched languages between sessions
        if (valid)
        {
          // Example on Windows: stored language L and DefaultContentFolderName C give "L\C"; if
          // the last folder contains that text in any letter case, both the current and root
          // folders reset to the default content folder.
          var sep = HostUtils.RunningOnWindows ? "\\" : "/";
          var lang = language + sep + settings.DefaultContentFolderName;
          if (init_folder.ToLower().Contains(lang.ToLower()))
          {
            init_folder = settings.DefaultContentFolder;
            since_startup_folder = settings.DefaultContentFolder;
          }
        }
        else
        {
          // They stayed with same language
          if (FolderIsUnder(init_folder, settings.DefaultContentFolder))
          {
            // With the language unchanged, a last folder strictly below the default content folder
            // stays current while the root becomes the default content folder, so the tree shows
            // the whole content folder.
            since_startup_folder = settings.DefaultContentFolder;
          }
        }
      }

      // The current folder is set before the root.
      m_view_model.CurrentFolder = init_folder;
      m_view_model.RootFolder = since_startup_folder;
    }

    /// <summary>
    /// Shows the Blocks folder: it becomes the root and the current folder.
    /// </summary>
    public void SetRootFolderToBlocks()
    {
      m_view_model.RootFolder = Rhino.Render.Utilities.BlocksRootFolder;
      m_view_model.CurrentFolder = Rhino.Render.Utilities.BlocksRootFolder;
    }

    /// <summary>
    /// Walks up from folder, comparing each ancestor's full name with parent_folder; for C:\A\B\C
    /// under C:\A the check fails at C:\A\B and succeeds one step up. A folder equal to
    /// parent_folder is not under it, and names are compared with exact string equality.
    /// </summary>
    static bool FolderIsUnder(string folder, string parent_folder)
    {
      var sought_parent = new DirectoryInfo(parent_folder);
      for (var di = new DirectoryInfo(folder); di.Parent != null; di = di.Parent)
      {
        if (di.Parent.FullName == sought_parent.FullName)
        {
          return true;
        }
      }
      return false;
    }
    private void OnImageUpdate(object sender, EventArgs e)
    {
      // AsyncInvoke queues the repaint on the UI thread, whichever thread raises the update.
      Application.Instance.AsyncInvoke(new Action(() => m_thumb_grid.Invalidate())); // to update rendered thumbnails
    }

    private void OnTreeSelectionChanged(object sender, EventArgs e)
    {
      // An empty selection, such as the one SelectTreeItemForFolder sets briefly, does not change
      // the folder.
      if (m_tree_grid.SelectedItems.Count() == 0)
      {
        return;
      }
      if (m_tree_grid.SelectedItems.First() is TreeGridItem item)
      {
        m_view_model.CurrentFolder = item.FullPath;
      }
    }

    private void OnCancelSearchClick(object sender, EventArgs e)
    {
      // Clearing the text raises TextChanged, which hides this button and runs an empty search.
      m_search_edit.Text = "";
    }

    private void OnSearchEditLostFocus(object sender, EventArgs e)
    {
      // Leaving the search box commits the current search to the history used by the quick-search
      // menu.
      m_view_model.UpdateSearchHistory();
    }

    private void OnSearchTextChanged(object sender, EventArgs e)
    {
      // Leading spaces are ignored for searching but not for the cancel button, so a box holding
      // only spaces shows the button while searching for an empty string.
      m_SearchText = m_search_edit.Text.TrimStart();
      m_cancel_search_button.Visible = RdkUtilities.IsNotEmpty(m_search_edit.Text);
      PerformSearch();
    }

    private void PerformSearch()
    {
      // DataChanged is detached while the search text is set and the selection cleared, so these
      // changes do not re-enter OnDataChanged; the grid is then rebuilt directly.
      UnHookViewModel();
      m_view_model.SearchText = m_SearchText;
      m_view_model.SetSelection(new FileNameCollection());
      HookViewModel();
      RebuildThumbGrid_Async(m_thumb_grid.Items);
    }

    // Decent way to find everything that has changed.
    private void HandleThumbSelectionChanged()
    {
      // Collects the full paths of every selected thumb that carries FileData and makes them the
      // view model's whole selection, with DataChanged detached during the update.
      var collection = new FileNameCollection();
      foreach (Thumb thumb in m_thumb_grid.Items)
      {
        if (thumb.Selected && thumb.Data is FileData thumb_fd)
        {
          collection.Add(thumb_fd.FullPath);
        }
      }
      UnHookViewModel();
      m_view_model.SetSelection(collection);
      HookViewModel();
    }

    private void OnThumbSelectionChanged(object sender, EventArgs e)
    {
      HandleThumbSelectionChanged();
    }

    private void OnContextMenu(object sender, EventArgs e)
    {
      // Thumb and background context clicks share one handler; the menu is built from the view
      // model's commands for the current selection.
      CreateContextMenu();
    }

    private void OnLoadComplete(object sender, EventArgs e)
    {
      RegisterControlEvents();
    }

    private void OnUnLoad(object sender, EventArgs e)
    {
      UnRegisterControlEvents();
    }

    /// <summary>
    /// Attaches all control handlers once; the flag makes repeated calls harmless, and the theme
    /// handler is attached on Windows only.
    /// </summary>
    private void RegisterControlEvents()
    {
      if (!m_ControlEventsRegistered)
      {
        m_cancel_search_button.MouseUp += OnCancelSearchClick;
        m_search_edit.TextChanged += OnSearchTextChanged;
        m_search_edit.LostFocus += OnSearchEditLostFocus;
        m_thumb_grid.OnSelectionChangedEvent += OnThumbSelectionChanged;
        m_thumb_grid.OnThumbClickEvent += OnThumbEvent;
        m_thumb_grid.OnContextMenuEvent += OnContextMenu;
        m_thumb_grid.OnThumbContextMenuEvent += OnContextMenu;
        m_thumb_grid.OnItemRenamedEvent += OnItemRenamed;
        m_thumb_grid.OnThumbImageEvent += OnThumbImageRequest;
        m_tree_grid.SelectedItemsChanged += OnTreeSelectionChanged;
        m_tree_grid.Expanding += OnTreeItemExpanding;
        m_tree_grid.CellEdited += TreeCellEdited;
        m_back_button.MouseUp += OnBackButtonClick;
        m_forward_button.MouseUp += OnForwardButtonClick;
        m_filterButton.MouseUp += OnFilterButtonClicked;
        m_quick_search_ctrl.MouseUp += OnSearchCtrlClick;
        m_hamburger_ctrl.MouseUp += OnHamburgerCtrlClick;
        m_splitter.PositionChanged += OnSplitterPositionChanged;
        m_thumb_size_slider.PropertyChanged += ThumbSizeChanged;
        m_grid_btn.Click += GridModeClick;
        m_list_btn.Click += ListModeClick;
        if (HostUtils.RunningOnWindows)
        {
          ThemeSettings.ThemeChanged += OnAppSettingsChanged;
        }

        m_ControlEventsRegistered = true;
      }
    }

    /// <summary>
    /// Exact mirror of RegisterControlEvents, so the two must be kept in step when a handler is
    /// added.
    /// </summary>
    private void UnRegisterControlEvents()
    {
      if (m_ControlEventsRegistered)
      {
        m_cancel_search_button.MouseUp -= OnCancelSearchClick;
        m_search_edit.TextChanged -= OnSearchTextChanged;
        m_search_edit.LostFocus -= OnSearchEditLostFocus;
        m_thumb_grid.OnSelectionChangedEvent -= OnThumbSelectionChanged;
        m_thumb_grid.OnThumbClickEvent -= OnThumbEvent;
        m_thumb_grid.OnContextMenuEvent -= OnContextMenu;
        m_thumb_grid.OnThumbContextMenuEvent -= OnContextMenu;
        m_thumb_grid.OnThumbImageEvent -= OnThumbImageRequest;
        m_thumb_grid.OnItemRenamedEvent -= OnItemRenamed;
        m_tree_grid.SelectedItemsChanged -= OnTreeSelectionChanged;
        m_tree_grid.CellEdited -= TreeCellEdited;
        m_tree_grid.Expanding -= OnTreeItemExpanding;
        m_back_button.MouseUp -= OnBackButtonClick;
        m_forward_button.MouseUp -= OnForwardButtonClick;
        m_filterButton.MouseUp -= OnFilterButtonClicked;
        m_quick_search_ctrl.MouseUp -= OnSearchCtrlClick;
        m_hamburger_ctrl.MouseUp -= OnHamburgerCtrlClick;
        m_splitter.PositionChanged -= OnSplitterPositionChanged;
        m_thumb_size_slider.PropertyChanged -= ThumbSizeChanged;
        m_grid_btn.Click -= GridModeClick;
        m_list_btn.Click -= ListModeClick;
        if (HostUtils.RunningOnWindows)
        {
          ThemeSettings.ThemeChanged -= OnAppSettingsChanged;
        }

        m_ControlEventsRegistered = false;
      }
    }

    private void GridModeClick(object sender, EventArgs e)
    {
      // Events stay detached while mode 0 is saved through the view model and applied to the grid;
      // DisplayData then refreshes everything, including the segment buttons through SetViewMode.
      UnRegisterControlEvents();

      if (m_view_model != null)
      {
        m_view_model.SetViewMode(0u);
        m_thumb_grid.Mode = ThumbView.ViewMode.Grid;
        m_thumb_grid.Spacing = 4;
        DisplayData();
      }

      RegisterControlEvents();
    }

    private void ListModeClick(object sender, EventArgs e)
    {
      // Same as GridModeClick with mode 1 and list spacing 1.
      UnRegisterControlEvents();

      if (m_view_model != null)
      {
        m_view_model.SetViewMode(1u);
        m_thumb_grid.Mode = ThumbView.ViewMode.List;
        m_thumb_grid.Spacing = 1;
        DisplayData();
      }

      RegisterControlEvents();
    }

    private void ThumbSizeChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      // The slider's double is truncated to a whole percentage, 37.8 becoming 37, and stored with
      // DataChanged detached; the grid then takes the pixel size the view model derives from it.
      UnHookViewModel();
      m_view_model.SetSizePercentage((int)m_thumb_size_slider.Value1);
      HookViewModel();

      System.Drawing.Size thumb_size = m_view_model.GetPixelSize();
      m_thumb_grid.ThumbSize = new Eto.Drawing.Size(thumb_size.Width, thumb_size.Height);
    }

    /// <summary>
    /// Thumbnails ask for their image when needed, including when hot as set in
    /// InitializeComponents; the view model supplies it.
    /// </summary>
    private void OnThumbImageRequest(object sender, ThumbView.ThumbImageEventArgs e)
    {
      var thumb = e.Thumb;
      if (thumb != null)
      {
        m_view_model.UpdateImages(thumb);
      }
    }

    private void OnItemRenamed(object sender, ThumbView.ItemRenamedEventArgs e)
    {
      // Without a rename object or FileData on the thumb, the rename is ignored and the title is
      // left alone.
      var rename = m_view_model.GetRename();
      if (rename == null)
      {
        return;
      }

      var item = e.thumb as LibrariesThumbnail;
      if (item == null)
      {
        return;
      }

      if (!(item.Data is FileData thumb_fd))
      {
        return;
      }

      // The new path keeps the item's folder and replaces only its name.
      var parent = Path.GetDirectoryName(thumb_fd.FullPath);
      var new_name = e.new_name;
      var new_path = Path.Combine(parent, new_name);

      // Ignore events caused by renaming the file
      if (!thumb_fd.IsFolder)
      {
        // OnFolderChangedOnDisk swallows the watcher's next notification within two seconds;
        // folder renames set no window, so they still refresh from disk.
        m_ignore_disk_change_until = DateTime.UtcNow.AddSeconds(2);
      }

      if (rename.Execute(thumb_fd.FullPath, new_path))
      {
        // Update the underlying UI

        thumb_fd.Name = new_name;
        thumb_fd.FullPath = new_path;
        if (thumb_fd.IsFolder)
        {
          // A renamed folder also needs a rebuilt tree; thumbnails are then regenerated for the
          // unchanged current folder.
          RebuildTreeGrid();
        }
        RebuildParentPath(m_view_model.CurrentFolder);
      }
      else
      {
        // Unless the rename succeeded, there will be no file-system change to observe
        m_ignore_disk_change_until = DateTime.MinValue;
      }

      // Set the title regardless of whether the rename worked - this update is temporary and cycles back to 
      // what is displayed in the UI
      item.Title = thumb_fd.Name;
    }

    private void OnSplitterPositionChanged(object sender, EventArgs e)
    {
      // Every move is written to settings at once, so the next UpdateSplitterPosition restores it.
      SaveSplitterPosition(SettingsChildKey, "splitter", m_splitter.RelativePosition);
    }

    private void OnSearchCtrlClick(object sender, EventArgs e)
    {
      CreateQuickSearchMenu();
    }

    private void OnHamburgerCtrlClick(object sender, EventArgs e)
    {
      CreateHamburgerMenu();
    }

    private void OnBackButtonClick(object sender, EventArgs e)
    {
      m_view_model.GoBackwards();
    }

    private void OnForwardButtonClick(object sender, EventArgs e)
    {
      m_view_model.GoForwards();
    }

    // Double-clicking a subfolder thumb in the grid navigates into that folder (and updates the tree display)
    private void OnThumbEvent(object sender, ThumbView.ThumbEventArgs e)
    {
      // Only a double left click on a folder thumb navigates; other clicks and file thumbs are
      // ignored here.
      if (e.ClickTypeValue == ThumbView.ThumbClickType.DoubleLeft)
      {
        Thumb thumb = e.Thumb;
        var fd = thumb.Data as FileData;
        if (fd.IsFolder)
        {
          ExpandFolderInTree(fd.FullPath);
        }
      }
    }

    // Expands and navigates to a specified path - used when double-clicking a folder in the ThumbView
    private void ExpandFolderInTree(string path)
    {
      // Only nodes already present in the tree can be found; a folder not yet built leaves the
      // tree unchanged.
      if (!(m_tree_grid.DataStore is TreeGridItemCollection collection))
      {
        return;
      }
      ExpandFolderInTreeRecursive(collection, path);
    }

    private bool ExpandFolderInTreeRecursive(TreeGridItemCollection collection, string fullPath)
    {
      foreach (TreeGridItem node in collection)
      {
        if (node.FullPath == fullPath)
        {
          // Path found, should always be a folder
          if (node.Parent != null)
          {
            if (!node.Parent.Expanded)
            {
              // expand parent and update child nodes
              node.Parent.Expanded = true;

              // syncing like this solves children not displaying folders with subfolders
              TreeGridItem parent = node.Parent as TreeGridItem;
              // When the parent was collapsed, each sibling is renamed from disk and given
              // placeholder children for its subfolders, as OnTreeItemExpanding does, before the
              // parent is reloaded.
              foreach (TreeGridItem child in parent.Children)
              {
                FileObject o = m_view_model.NewFileObject(child.FullPath);
                child.Name = o.DisplayName();
                if (!RdkUtilities.IsEmpty(child.Name))
                {
                  var disk_items = new List<FileData>();
                  System.Collections.ArrayList exceptionList = new System.Collections.ArrayList();
                  m_view_model.EnumerateFiles(child.FullPath, LibrariesViewModel.EnumerateFilesFor.folders, ref disk_items, exceptionList);
                  child.Children.Clear();
                  foreach (var fileData in disk_items)
                  {
                    child.Children.Add(new TreeGridItem { FullPath = fileData.FullPath });
                  }
                  o.DeleteThis();
                }
              }
              m_tree_grid.ReloadItem(node.Parent, true);
            }
            // select node (works for parents and their children)
            m_tree_grid.SelectedItem = node;
          }
          // if there is no parent, select root
          else
          {
            // Selecting a non-root node goes through OnTreeSelectionChanged to set CurrentFolder;
            // for the root node the view model is set directly.
            m_view_model.CurrentFolder = node.FullPath;
          }
          return true;
        }
        if (ExpandFolderInTreeRecursive(node.Children, fullPath))
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Returns the folder's image as an Eto bitmap, or null when the path is not a folder or has no
    /// image; the native file object is freed after the image is read.
    /// </summary>
    private Bitmap GetFolderImage(string folder)
    {
      var fo = m_view_model.NewFileObject(folder);
      if (fo != null && fo.IsFolder())
      {
        var b = fo.GetImage();
        fo.DeleteThis();

        if (b != null)
        {
          return b.ToEto();
        }
      }
      return null;
    }

    // A context menu based on the selected file type - so all the objects currently selected
    private void CreateContextMenu()
    {
      // Assigning ContextMenu lets OnContextMenuClosed detach its handler and clear the property
      // when the menu closes.
      var menu = new ContextMenu();
      ContextMenu = menu;
      var commands = m_view_model.GetCommands(true);
      int count = 0;
      if (commands != null)
      {
        count = commands.Count();
      }

      // With no commands, no menu is shown.
      if (count == 0)
      {
        return;
      }

      for (int i = 0; i < count; i++)
      {
        var uic = commands.At(i);
        // Each command is wrapped as a FileCommand, followed by a separator when the command asks
        // for one.
        menu.Items.Add(new FileCommand(uic), 0);
        if (uic.MenuSeparatorAfter)
        {
          menu.Items.AddSeparator();
        }
      }
      menu.Closed += OnContextMenuClosed;
      menu.Show();
    }

    private void CreateQuickSearchMenu()
    {
      var menu = new ContextMenu();
      ContextMenu = menu;

      // get recent list
      var recent_list = new List<string>();
      // The search history serves both to filter suggested words and as menu items of its own.
      m_view_model.GetSearchHistory(out recent_list);

      var collection = new FileNameCollection();
      m_view_model.GetSelection(ref collection);

      bool first_menu_item = false;
      string fileName = "";
      // first_menu_item records whether the menu got any content: a non-empty selection or a
      // non-empty history.
      if (collection.GetFirst(ref fileName))
      {
        first_menu_item = true;
        var words_list = new List<string>();
        // For each selected file, the name without folder or extension is split on spaces; a word
        // is kept only if it is all ASCII letters and, ignoring case, not already collected or in
        // the history. Example: "Red Oak 2.rmtl" with "oak" in the history yields only "Red".
        do
        {
          string stripped_fileName = Path.GetFileName(fileName);
          stripped_fileName = Path.GetFileNameWithoutExtension(stripped_fileName);
          var one_word = BiteOffWord(ref stripped_fileName);
          while (RdkUtilities.IsNotEmpty(one_word))
          {
            if (Alphabetic.IsMatch(one_word))
            {
              var compare = one_word.ToLower();
              var found_already = words_list.Find(delegate (string e) { return compare == e.ToLower(); });
              var found_in_history = recent_list.Find(delegate (string e) { return compare == e.ToLower(); });
              if (RdkUtilities.IsEmpty(found_already) && RdkUtilities.IsEmpty(found_in_history))
              {
                // Capitalize the first letter
                var s = one_word.Substring(0, 1).ToUpper();
                s += one_word.Substring(1);
                words_list.Add(s);
              }
            }
            one_word = BiteOffWord(ref stripped_fileName);
          }
        }
        while (collection.GetNext(ref fileName));

        // Show these alphabetized
        words_list.Sort();
        foreach (var e in words_list)
        {
          AutoSearchHelper(menu, e, false);
        }
      }

      int count = recent_list.Count();
      if (count > 0)
      {
        menu.Items.AddSeparator(0);
        first_menu_item = true;
        // History entries are listed in reverse of their stored order, each with the recent-search
        // icon.
        recent_list.Reverse();
        foreach (var e in recent_list)
        {
          AutoSearchHelper(menu, e, true);
        }

        // add "clear search history"
        menu.Items.AddSeparator(0);
        // The clear command appears only when there is history to clear.
        var clear = new Command(delegate (object sender, EventArgs e) { ClearSearchHistory(); });
        clear.MenuText = Localization.LocalizeString("Clear search history", 818);
        clear.Image = Icon.FromResource("RDK.Resources.TrashBin.ico").WithSize(16, 16);
        menu.Items.Add(clear, 0);
      }

      if (!first_menu_item)
      {
        // With no selection and no history, a do-nothing item tells the user how to get
        // suggestions.
        var s = new Command(delegate (object sender, EventArgs e)
        {
          /* do nothing */
        });
        s.MenuText = Localization.LocalizeString("Select some files to see quick-search options", 823);
        menu.Items.Add(s, 0);
      }

      menu.Closed += OnContextMenuClosed;
      menu.Show();
    }

    /// <summary>
    /// Capitalizes the first letter, "oak" becoming "Oak", and uses the result both in the menu
    /// text and as the search; recent items get a different icon, and empty text adds nothing.
    /// </summary>
    void AutoSearchHelper(ContextMenu menu, string text, bool recent)
    {
      if (RdkUtilities.IsEmpty(text))
      {
        return;
      }
      var s = text.Substring(0, 1).ToUpper();
      s += text.Substring(1); // have a capital letter
      var menu_text = string.Format(Localization.LocalizeString("Search for '{0}'", 983), s);
      var res = recent ? "RDK.Resources.search_recent.ico" : "RDK.Resources.search.ico";
      var comm = new Command(delegate (object sender, EventArgs e) { AutoSearch(s); });
      comm.MenuText = menu_text;
      comm.Image = Icon.FromResource(res).WithSize(16, 16);
      menu.Items.Add(comm, 0);
    }

    /// <summary>
    /// Matches words made only of ASCII letters, and the empty string; words with digits, accents
    /// or punctuation are not suggested.
    /// </summary>
    private static readonly Regex Alphabetic = new Regex(@"^[a-zA-Z]*$");

    /// <summary>
    /// Returns the first space-separated word and leaves the rest in s. Example: "  Red Oak "
    /// returns "Red" and leaves "Oak"; the next call returns "Oak" and leaves ""; a call on ""
    /// returns "", which ends the caller's loop.
    /// </summary>
    string BiteOffWord(ref string s)
    {
      s = s.Trim();
      s = s + " "; // to capture the last time around the alorithm will fail without a final space
      var index = s.IndexOf(" ");
      if (index < 0)
      {
        return s;
      }
      var str = s.Substring(0, index);
      s = s.Substring(index + 1);
      s = s.Trim();
      return str;
    }

    private void CreateHamburgerMenu()
    {
      var menu = new ContextMenu();
      ContextMenu = menu;

      bool some_before = false;
      // Folder shortcuts come first; some_before records whether any were added so a separator
      // divides them from the settings and download commands.
      if (CreateHamburgerMenu_ContentFolder(menu))
      {
        some_before = true;
      }
      if (CreateHamburgerMenu_Documents(menu))
      {
        some_before = true;
      }
      if (CreateHamburgerMenu_CustomFolderList(menu, some_before))
      {
        some_before = true;
      }
      if (CreateHamburgerMenu_AddCurrentFolder(menu))
      {
        some_before = true;
      }

      if (some_before)
      {
        menu.Items.AddSeparator(0);
      }

      CreateHamburgerMenu_Settings(menu);
      if (SupportsDownloadLibraryTextures)
      {
        CreateHamburgerMenu_Download(menu);
      }
      // The recursive-listing toggle always ends the menu, after its own separator.
      menu.Items.AddSeparator(0);
      CreateHamburgerMenu_RecursiveFolders(menu);

      menu.Closed += OnContextMenuClosed;
      menu.Show();
    }

    /// <summary>
    /// Shared close handler for every menu built here: it detaches itself from the current
    /// ContextMenu and clears the property.
    /// </summary>
    private void OnContextMenuClosed(object sender, EventArgs e)
    {
      if (ContextMenu != null)
      {
        ContextMenu.Closed -= OnContextMenuClosed;
        ContextMenu = null;
      }
    }

    bool CreateHamburgerMenu_ContentFolder(ContextMenu menu)
    {
      if (!Settings.ShowContentFolder)
      {
        return false;
      }
      var c = new Command(delegate (object sender, EventArgs e) { m_view_model.SetRootToContentFolder(); });
      c.MenuText = Settings.ContentFolderMenuText;
      c.Image = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Settings.ContentFolderIconResourceId, new Size(16, 16));
      var folder = m_view_model.ContentFolder();
      // With a custom location, the item text gains a note in brackets saying whether that folder
      // exists.
      if (!Settings.UseDefaultLocation)
      {
        c.MenuText += " (";
        c.MenuText += Directory.Exists(folder) ? Localization.LocalizeString("Custom", 1025) : Localization.LocalizeString("Custom folder does not exist", 1028);
        c.MenuText += ")";
      }
      menu.Items.Add(c, 0);
      return true;
    }

    bool CreateHamburgerMenu_Documents(ContextMenu menu)
    {
      if (!Settings.ShowDocuments)
      {
        return false;
      }
      var c = new Command(delegate (object sender, EventArgs e) { m_view_model.SetRootToDocumentsFolder(); });
      c.MenuText = Localization.LocalizeString("Documents", 962);
      c.Image = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_documentsFolderSvg, new Size(16, 16));
      menu.Items.Add(c, 0);
      return true;
    }

    bool CreateHamburgerMenu_CustomFolderList(ContextMenu menu, bool sep)
    {
      if (!Settings.ShowCustom)
      {
        return false;
      }
      var list = GetCustomFolders();
      // An empty list adds nothing, not even the separator.
      if (list.Count() == 0)
      {
        return false;
      }
      if (sep)
      {
        menu.Items.AddSeparator(0);
      }
      bool some_added = false;
      foreach (var folder in list)
      {
        var fo = m_view_model.NewFileObject(folder);
        if (fo == null)
        {
          continue;
        }
        // Each FolderCommand carries the path, display name and view model, plus the folder's
        // image when it has one; folders without a file object are skipped.
        var fc = new FolderCommand(folder, fo.DisplayName(), m_view_model) { Image = GetFolderImage(folder) };
        menu.Items.Add(fc, 0);
        fo.DeleteThis();
        some_added = true;
      }
      return some_added;
    }

    /// <summary>
    /// Offered only when custom folders are shown and the current folder is not already in the
    /// expanded list, compared as exact strings.
    /// </summary>
    bool CreateHamburgerMenu_AddCurrentFolder(ContextMenu menu)
    {
      if (!Settings.ShowCustom)
      {
        return false;
      }
      var folder = m_view_model.CurrentFolder;
      if (FolderIsInCustomFolderList(folder))
      {
        return false;
      }
      var c = new Command(delegate (object sender, EventArgs e) { AddCurrentFolder(); });
      c.MenuText = Localization.LocalizeString("Add current folder", 963);
      c.Image = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_addCurrentLocationSvg, new Size(16, 16));
      menu.Items.Add(c, 0);
      return true;
    }

    void CreateHamburgerMenu_Settings(ContextMenu menu)
    {
      var c = new Command(delegate (object sender, EventArgs e) { OpenSettings(); });
      c.MenuText = Localization.LocalizeString("Settings", 964);
      c.Image = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.GearWhiteSvg, new Size(16, 16));
      menu.Items.Add(c, 0);
    }

    /// <summary>
    /// The text describes the opposite of the current state, since choosing it flips that state.
    /// </summary>
    void CreateHamburgerMenu_RecursiveFolders(ContextMenu menu)
    {
      var s = "";
      if (m_view_model.ShowOnlyFilesInCurrentFolder)
      {
        s = Localization.LocalizeString("Show all files under current folder", 1912);
      }
      else
      {
        s = Localization.LocalizeString("Show only files in the current folder", 1913);
      }
      var c = new Command(delegate (object sender, EventArgs e) { SetShowRecursiveFilesOnOff(); });
      c.MenuText = s;
      menu.Items.Add(c, 0);
    }

    void CreateHamburgerMenu_Download(ContextMenu menu)
    {
      var c = new Command(delegate (object sender, EventArgs e) { DownloadAllLibraryTextures(); });
      c.MenuText = Localization.LocalizeString("Download all library textures", 965);
      c.Image = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_downloadAllTextures16x16Svg, new Size(16, 16));
      menu.Items.Add(c, 0);
    }

    void DownloadAllLibraryTextures()
    {
      // Runs the download command through the command line without echoing it.
      RhinoApp.RunScript("_DownloadLibraryTextures", false);
    }

    void ClearSearchHistory()
    {
      m_view_model.ClearSearchHistory();
    }

    void AutoSearch(string s)
    {
      // Puts the suggestion into the search box and runs the search.
      m_search_edit.Text = s;
      PerformSearch();
    }

    void OpenSettings()
    {
      // Windows uses the options command, other platforms the preferences command; for the default
      // panel the script is "_OptionsPage _Libraries".
      string options_cmd = HostUtils.RunningOnWindows ? "_OptionsPage" : "_PreferencesPage";

      string command = string.Format("{0} _{1}", options_cmd, OptionsPageName);
      RhinoApp.RunScript(command, false);
    }

    void SetShowRecursiveFilesOnOff()
    {
      // Passes the current "only current folder" state to the recursive setting, which flips it:
      // when only current files are shown, recursive listing is switched on.
      LibrariesViewModel.SetShowFilesRecursive(m_view_model.ShowOnlyFilesInCurrentFolder);
      RebuildThumbGrid_Async(m_thumb_grid.Items);
    }

    void AddCurrentFolder()
    {
      // Appends the current folder and writes the list back joined by ";", so "A;B" plus C becomes
      // "A;B;C"; entries are written in expanded form because GetCustomFolders has already
      // expanded environment variables.
      var folders = GetCustomFolders();
      folders.Add(m_view_model.CurrentFolder);
      int i = 0;
      string full = "";
      foreach (var folder in folders)
      {
        full += folder;
        if (i != folders.Count - 1)
        {
          full += ";";
        }
        i++;
      }
      Settings.CustomPathList = full;
    }

    /// <summary>Gets all the custom folders by extracting them from this
    /// dialog's setting and expanding any environment variables each finds.</summary>
    /// <returns>List of expanded strings for each custom folder.</returns>
    List<string> GetCustomFolders()
    {
      var list = new List<string>();
      string full = Settings.CustomPathList;
      if (RdkUtilities.IsNotEmpty(full))
      {
        // Splitting keeps empty segments, so "A;;B" yields an empty entry between A and B.
        foreach (var s in full.Split(';'))
        {
          string expanded = Rhino.Render.Utilities.ExpandEnvVarsInFileName(s);
          list.Add(expanded);
        }
      }
      return list;
    }

    /// <summary>
    /// Exact, case-sensitive comparison against each expanded custom folder.
    /// </summary>
    bool FolderIsInCustomFolderList(string folder)
    {
      var list = GetCustomFolders();
      foreach (var check in list)
      {
        if (check == folder)
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Required by Guest Object C++ code.
    /// </summary>
    public static Guid PanelId => typeof(LibrariesDlg).GUID;

    /// <summary>
    /// Attaches OnDataChanged once; PanelShow and the temporary detach/attach pairs around view
    /// model updates rely on it.
    /// </summary>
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
    /// An image-changed event refreshes only the first selected thumb.
    /// </summary>
    void HandleEventInfoEdit()
    {
      Thumb thumb = GetSelectedThumb();
      if (thumb != null)
      {
        m_view_model.UpdateImages(thumb);
      }
    }

    /// <summary>
    /// A delete is handled as a refresh from disk, with an incremental tree sync and the scroll row
    /// kept.
    /// </summary>
    void HandleEventInfoDelete()
    {
      RefreshFromDisk();
    }

    /// <summary>
    /// One notification inside the ignore window is swallowed and the window closed, so the next
    /// change refreshes normally. Example: a file rename at time T sets the window to T+2s; a
    /// notification at T+0.5s is ignored and one at T+1s refreshes.
    /// </summary>
    void OnFolderChangedOnDisk()
    {
      if (DateTime.UtcNow < m_ignore_disk_change_until)
      {
        m_ignore_disk_change_until = DateTime.MinValue;
      }
      else
      {
        RefreshFromDisk();
      }
    }
    
    /// <summary>
    /// Requests an incremental tree sync and a kept scroll row, then runs the full refresh.
    /// </summary>
    void RefreshFromDisk()
    {
      if (m_view_model == null)
      {
        return;
      }

      m_WantSyncTree = true;
      m_KeepScrollPosition = true;
      DisplayData();
    }

    /// <summary>
    /// Applies the view model's thumb size to the grid and slider; events are detached while the
    /// slider moves so ThumbSizeChanged does not write the value back.
    /// </summary>
    void HandleEventInfoThumbSize()
    {
      System.Drawing.Size thumb_size = m_view_model.GetPixelSize();
      m_thumb_grid.ThumbSize = new Eto.Drawing.Size(thumb_size.Width, thumb_size.Height);

      UnRegisterControlEvents();
      m_thumb_size_slider.Value1 = (double)m_view_model.GetSizePercentage();
      RegisterControlEvents();
    }

    /// <summary>
    /// Select all marks the thumbs only; the view model's selection is not updated here.
    /// </summary>
    void HandleEventInfoSelectAll()
    {
      foreach (Thumb thumb in m_thumb_grid.Items)
      {
        thumb.Selected = true;
      }
    }

    /// <summary>
    /// Marks the view model's selection to be revealed once the refresh has rebuilt the thumbnails.
    /// </summary>
    void HandleEventInfoSelect()
    {
      m_WantRevealSelection = true;
      RefreshFromDisk();
    }

    /// <summary>
    /// Makes exactly these paths the view model's selection with DataChanged detached, then
    /// refreshes so they are revealed once the new files appear in the grid; the using block frees
    /// the native collection.
    /// </summary>
    void SelectNewFiles(IEnumerable<string> paths)
    {
      using (var new_paths = new FileNameCollection())
      {
        foreach (var p in paths)
        {
          new_paths.Add(p);
        }

        UnHookViewModel();
        m_view_model.SetSelection(new_paths);
        HookViewModel();
      }

      HandleEventInfoSelect();
    }

    void RevealDataSourceSelection()
    {
      if (m_view_model == null)
      {
        return;
      }

      // Paths compare ignoring case, so "Wood.rmtl" matches "wood.RMTL".
      var selected_paths = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
      var view_model_selection = new FileNameCollection();
      try
      {
        m_view_model.GetSelection(ref view_model_selection);
        string path = "";
        for (bool cont = view_model_selection.GetFirst(ref path); cont; cont = view_model_selection.GetNext(ref path))
        {
          selected_paths.Add(path);
        }
      }
      finally
      {
        // Prevent leak of the native collection
        view_model_selection.Dispose();
      }

      // With an empty view model selection, the grid's own selection is left as it is.
      if (selected_paths.Count == 0)
      {
        return;
      }

      // A thumb is selected only if it is visible and its path is in the set; every other thumb is
      // deselected, and the result is pushed back to the view model.
      foreach (Thumb thumb in m_thumb_grid.Items)
      {
        thumb.Selected = !thumb.Hidden && thumb.Data is FileData data && selected_paths.Contains(data.FullPath);
      }

      HandleThumbSelectionChanged();
      ScrollToFirstSelectedThumb(m_thumb_grid);
    }

    /// <summary>
    /// The scroll is queued on the UI thread to run after the current work; it goes to the first
    /// selected visible thumb and does nothing if the grid has no items by then.
    /// </summary>
    internal static void ScrollToFirstSelectedThumb(ThumbView view)
    {
      Application.Instance.AsyncInvoke(() =>
      {
        if (view.Items == null)
        {
          return;
        }

        foreach (Thumb item in view.Items)
        {
          if (item.Selected && !item.Hidden)
          {
            view.ScrollToRow = item.RowIndex;
            break;
          }
        }
      });
    }

    /// <summary>
    /// Rename is a one-shot request: when on, editing starts on the first selected thumb, and the
    /// request is switched off even when nothing is selected.
    /// </summary>
    void HandleEventInfoRename()
    {
      var rename = m_view_model.GetRename();
      if (rename != null && rename.On())
      {
        Thumb thumb = GetSelectedThumb();
        if (thumb != null)
        {
          m_thumb_grid.Edit(thumb);
        }
        rename.SetOn(false);
      }
    }

    void OnDataChanged(object sender, EventInfoArgs args)
    {
      // Events for other data providers are ignored.
      if (args.DataType != ProviderIds.Libraries)
      {
        return;
      }

      // If eventInfoPtr is zero, then it means that a complete
      // refresh is required.

      if (args.EventInfoPtr == IntPtr.Zero)
      {
        DisplayData();
        return;
      }

      // Each operation maps to one handler; operations not listed are ignored.
      var event_info = new LibrariesEventInfo(args.EventInfoPtr);
      switch (event_info.Operation())
      {
        case LibrariesEventInfo.Operations.ThumbImage:
          HandleEventInfoEdit();
          break;
        case LibrariesEventInfo.Operations.Delete:
          HandleEventInfoDelete();
          break;
        case LibrariesEventInfo.Operations.ThumbSize:
          HandleEventInfoThumbSize();
          break;
        case LibrariesEventInfo.Operations.SelectAll:
          HandleEventInfoSelectAll();
          break;
        case LibrariesEventInfo.Operations.Select:
          HandleEventInfoSelect();
          break;
        case LibrariesEventInfo.Operations.Rename:
          HandleEventInfoRename();
          break;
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

    void InitializeDragDrop(Eto.Forms.Control con)
    {
      con.AllowDrop = true;

      // Drag start - before dragging is completed
      con.MouseDown += (sender, e) => m_startLocation = e.Location;
      con.MouseUp += (sender, e) => m_startLocation = PointF.Empty;
      // A drag starts only while the primary button is held, the pointer has moved at least
      // Definitions.Drag.DragOffset from the mouse-down point, and it is over a thumb carrying
      // FileData.
      con.MouseMove += (sender, e) =>
       {
         if (e.Buttons == MouseButtons.Primary && m_startLocation.Distance(e.Location) >= Definitions.Drag.DragOffset)
         {
           if (null == m_view_model || !m_thumb_grid.Loaded)
             return;

           PointF pt = e.Location;
           Thumb t = m_thumb_grid.GetThumbOnLocation(new Point(pt));
           if (null == t)
             return;

           FileData fd = t.Data as FileData;
           if (fd == null)
             return;

           DataObject data_object = CreateDataObject();
           if (data_object == null)
             return;

           // Move, copy and link are all offered to the drop target, and the mouse move is marked
           // handled.
           DoDragDrop(data_object, DragEffects.Move | DragEffects.Copy | DragEffects.Link);
           e.Handled = true;
         }
       };

      // These events take place while dragging when the mouse is over the control
      con.DragEnter += (sender, e) => SetDragEffects(e);
      con.DragLeave += (sender, e) => SetDragEffects(e);
      con.DragOver += (sender, e) => SetDragEffects(e);
      con.DragDrop += (sender, e) => ReceiveDroppedFiles(e.Data);
    }

    /// <summary>
    /// Builds the drag data for the current selection, either from the view model's
    /// drag-drop data or, failing that, from the selected file's path.
    /// </summary>
    DataObject CreateDataObject()
    {
      if (m_view_model == null)
      {
        return null;
      }

      var data_object = new DataObject();
      var collection = m_view_model.DragDropDataCollection;
      // When the view model supplies drag data, each entry is stored under its own data id; an
      // empty collection yields an empty data object.
      if (collection != null)
      {
        for (int i = 0; i < collection.Count(); i++)
        {
          var data = collection.At(i);
          data_object.SetData(data.Buffer(), data.DataId());
        }
      }
      else
      {
        // Otherwise a separate object carries the first selected thumb's path as UTF-8 with a
        // terminating NUL; with no such thumb, the empty data_object is returned.
        var file_data_object = new DataObject();
        Thumb thumb = GetSelectedThumb();
        if (thumb != null && thumb.Data is FileData fd)
        {
          byte[] bytes = System.Text.Encoding.UTF8.GetBytes(fd.FullPath + "\0");
          file_data_object.SetData(bytes, LibrariesFilenameDataId);
          return file_data_object;
        }
      }
      return data_object;
    }

    void SetDragEffects(DragEventArgs e)
    {
      // Runs the same extension check as a drop, so the cursor shows Copy exactly when a drop
      // would find files to copy.
      e.Effects = CanReceiveDroppedFiles(e.Data) ? DragEffects.Copy : DragEffects.None;
    }

    /// <summary>
    /// Returns the library file paths contained in the drag-drop data object, read
    /// from file URIs and from the NUL-terminated <see cref="LibrariesFilenameDataId"/> payload.
    /// </summary>
    List<string> GetDroppedLibraryFiles(DataObject data)
    {
      var paths = new List<string>();
      if (data == null)
      {
        return paths;
      }

      // File URIs contribute their local paths; other URIs are skipped.
      if (data.ContainsUris && data.Uris != null)
      {
        foreach (var uri in data.Uris)
        {
          if (uri != null && uri.IsFile)
          {
            paths.Add(uri.LocalPath);
          }
        }
      }

      if (data.Contains(LibrariesFilenameDataId))
      {
        byte[] bytes = data.GetData(LibrariesFilenameDataId);
        if (bytes != null)
        {
          string text = System.Text.Encoding.UTF8.GetString(bytes);
          // The payload may hold several paths separated by NUL, CR or LF; empty pieces are
          // dropped and each path is trimmed.
          foreach (var line in text.Split(new[] { '\0', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries))
          {
            paths.Add(line.Trim());
          }
        }
      }

      // Only keep file extensions this panel understands as libraries
      return paths.Where(f => SupportedFileExtensions.Contains(Path.GetExtension(f).ToLowerInvariant())).ToList();
    }

    /// <summary>True when the drag-drop data contains supported library files this panel can import.</summary>
    bool CanReceiveDroppedFiles(DataObject data)
    {
      // True when at least one dropped path has a supported extension.
      return GetDroppedLibraryFiles(data).Count > 0;
    }

    /// <summary>
    /// Copies the dropped library files into the currently displayed folder and refreshes
    /// the view, selecting the new items in the thumbnail grid.
    /// </summary>
    void ReceiveDroppedFiles(DataObject data)
    {
      if (m_view_model == null)
      {
        return;
      }

      var sources = GetDroppedLibraryFiles(data);
      if (sources.Count == 0)
      {
        return;
      }

      var destination_folder = m_view_model.CurrentFolder;
      // Without an existing destination folder nothing is copied.
      if (string.IsNullOrEmpty(destination_folder) || !Directory.Exists(destination_folder))
      {
        return;
      }

      var new_paths = new List<string>();
      foreach (var source in sources)
      {
        try
        {
          // Each file is handled on its own: missing sources and files already in the destination
          // folder (full paths compared ignoring case) are skipped, and a copy failure is reported
          // on the command line without stopping the rest.
          if (!File.Exists(source))
          {
            continue;
          }

          var destination = Path.Combine(destination_folder, Path.GetFileName(source));

          // Skip files already living in the displayed folder
          if (string.Equals(Path.GetFullPath(source), Path.GetFullPath(destination), StringComparison.OrdinalIgnoreCase))
          {
            continue;
          }

          // A name clash gets a numbered name instead of overwriting the existing file.
          destination = GetUniqueDestinationPath(destination);
          File.Copy(source, destination);
          new_paths.Add(destination);
        }
        catch (Exception ex)
        {
          RhinoApp.WriteLine(string.Format(Localization.LocalizeString("Could not copy \"{0}\" to the library: {1}", 2219), source, ex.Message));
        }
      }

      if (new_paths.Count > 0)
      {
        // Only successfully copied files are selected and revealed.
        SelectNewFiles(new_paths);
      }
    }

    /// <summary>
    /// Returns a path that does not already exist, appending " (n)" before the
    /// extension when needed.
    /// </summary>
    static string GetUniqueDestinationPath(string path)
    {
      if (!File.Exists(path))
      {
        return path;
      }

      var directory = Path.GetDirectoryName(path);
      var name = Path.GetFileNameWithoutExtension(path);
      var extension = Path.GetExtension(path);

      // Counts up from 1 until a free name is found: when "wood.rmtl" and "wood (1).rmtl" exist,
      // "wood (2).rmtl" is returned.
      for (int i = 1; ; i++)
      {
        var candidate = Path.Combine(directory, string.Format("{0} ({1}){2}", name, i, extension));
        if (!File.Exists(candidate))
        {
          return candidate;
        }
      }
    }

    /// <summary>
    /// Finds the plug-in that owns this assembly's RDK_EtoUIPlugIn type, marks its settings and the
    /// child section hidden from the user interface, and returns the child for writing; null when
    /// the plug-in or its settings are not found.
    /// </summary>
    static PersistentSettings WriteableChildSettings(string child_key)
    {
      var plugin = PlugIn.Find(typeof(RDK_EtoUI.RDK_EtoUIPlugIn).Assembly);
      if (plugin == null)
      {
        return null;
      }
      var settings = PersistentSettings.FromPlugInId(plugin.Id);
      if (settings == null)
      {
        return null;
      }
      settings.HiddenFromUserInterface = true;
      var child = settings.AddChild(child_key);
      child.HiddenFromUserInterface = true;
      return child;
    }

    /// <summary>
    /// Read-only counterpart of WriteableChildSettings: it fails instead of adding when the child
    /// section does not exist.
    /// </summary>
    static bool TryGetChildSettings(string child_key, out PersistentSettings child)
    {
      child = null;
      var plugin = PlugIn.Find(typeof(RDK_EtoUI.RDK_EtoUIPlugIn).Assembly);
      if (plugin == null)
      {
        return false;
      }
      var settings = PersistentSettings.FromPlugInId(plugin.Id);
      if (settings == null)
      {
        return false;
      }
      return settings.TryGetChild(child_key, out child);
    }

    /// <summary>
    /// Stores the language folder name that SetInitialFolder compares against at the next start.
    /// </summary>
    public static bool SaveLanguage(string child_key, string language)
    {
      var child = WriteableChildSettings(child_key);
      if (child == null)
      {
        return false;
      }
      child.SetString("Language", language);
      return true;
    }

    public static bool InitializeGetLanguage()
    {
      if (!TryGetChildSettings("Libraries", out PersistentSettings child))
      {
        return false;
      }
      child.GetString("Language", "no language");
      return true;
    }

    /// <summary>
    /// language is empty when the section is missing and "no language" when the key is missing.
    /// </summary>
    public static bool GetLanguage(string child_key, out string language)
    {
      language = "";
      if (!TryGetChildSettings(child_key, out PersistentSettings child))
      {
        return false;
      }
      language = child.GetString("Language", "no language");
      return true;
    }

    public static bool SaveSplitterPosition(string child_key, string key, double pos)
    {
      var child = WriteableChildSettings(child_key);
      if (child == null)
      {
        return false;
      }
      child.SetDouble(key, pos);
      return true;
    }

    /// <summary>
    /// Returns false with pos 0 when the section does not exist; otherwise a missing key gives 0.5.
    /// </summary>
    public static bool LoadSplitterPosition(string child_key, string key, out double pos)
    {
      pos = 0;
      if (!TryGetChildSettings(child_key, out PersistentSettings child))
      {
        return false;
      }
      pos = child.GetDouble(key, 0.5);
      return true;
    }

    public static bool SaveViewMode(string child_key, uint mode)
    {
      var child = WriteableChildSettings(child_key);
      if (child == null)
      {
        return false;
      }
      child.SetInteger("ViewMode", (int)mode);
      return true;
    }

    public static bool LoadViewMode(string child_key, out uint mode)
    {
      mode = 0;
      if (!TryGetChildSettings(child_key, out PersistentSettings child))
      {
        return false;
      }
      int default_mode = 0;
      // Any stored value other than 0 maps to 1, so 0 reads as grid and both 1 and 2 read as list.
      mode = (uint)(child.GetInteger("ViewMode", default_mode) == default_mode ? 0 : 1);
      return true;
    }

    public override void DisposeEditor()
    {
      // Tear-down order: stop image updates and the folder watcher, drop the UI, detach
      // DataChanged, then release the native back end before the view model from whose pointer it
      // was created.
      m_view_model.OnItemImageUpdate -= OnImageUpdate;

      m_folder_watcher?.Dispose();
      m_folder_watcher = null;

      Content = null;
      m_thumb_grid?.ResetToolTips();
      if (m_view_model != null)
      {
        UnHookViewModel();
      }

      if(m_back_end != null)
      {
        m_back_end.Dispose();
        m_back_end = null;
      }

      if (m_view_model != null)
      {
        m_view_model.Dispose();
      }
    }

    public override void HideEditor(uint documentSerialNumber)
    {
      // Only the first hide after a show acts: tooltips are reset and DataChanged is detached, so
      // a hidden panel does not refresh.
      if (m_IsShown)
      {
        m_IsShown = false;
        m_thumb_grid?.ResetToolTips();
        if (m_view_model != null)
        {
          UnHookViewModel();
        }
      }
    }

    public override void PanelShow(uint documentSerialNumber)
    {
      if (!m_IsShown)
      {
        m_IsShown = true;

        // This happens after DisposeEditor - rebuild the UI that was released in DisposeEditor,
        // because that method does not have to be called for this panel to be still available.
        if(m_back_end == null)
        {
          // This creates a new view model, back end and controls from m_doc_serial before
          // DataChanged is re-attached.
          InitializeComponents();
          InitializeLayout();
        }

        // Re-attaches DataChanged so view model changes refresh the panel again.
        HookViewModel();
      }
    }
  }
}
