/*
 * Provides an Eto panel for picking render contents that already exist in the model, shown as
 * thumbnails filtered by the panel's single content kind, with a choice between copying them and
 * sharing all their settings. The constructor builds every control and hooks their events, then
 * restores the stored copy-or-share choice. ViewModel is null until it is assigned from outside,
 * so ViewModelActivated must follow that assignment: it binds the thumbnail view to the model and
 * subscribes to its PropertyChanged. From then on, ViewModelChanged routes model notifications to
 * the thumbnail view by property name. Control events route the other way, to the model and to the
 * owning browser.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Rhino;
using Rhino.Render.DataSources;
using Rhino.Render;
using Rhino.UI;
using Rhino.UI.Controls;

using Eto.Forms;
using Eto.Drawing;

using RDK_EtoUI;

using RDK.DataSources;
using RDK.Controls.Thumbnaillist;
using RDK.Controls.ThumbnailUI;

namespace RDK.Panels.ContentNewExistingBrowser
{
  using RenderContent = Rhino.Render.RenderContent;
  internal class ExistingPage : Panel , IDisposable
  {

    /// <summary>
    /// Owning browser: its Flags and KindList configure this page, and selection changes, close
    /// requests and context-menu requests are forwarded to it.
    /// </summary>
    private readonly ContentNewExistingBrowser m_content_browser;

    private RDK.Controls.Thumbnaillist.ThumbnailViewEx m_thumbview;
    private Scrollable   m_scrollable;

    private RadioButton  m_make_copy_rb;
    private RadioButton  m_share_all_settings_rb;
    private Label        m_content_description_lb;
    private Label        m_from_existing_label;

    /// <summary>
    /// Pointer position at the previous drag step; each step rotates the preview by the distance
    /// from here, then stores the new point.
    /// </summary>
    private PointF m_ptMouse;
    /// <summary>
    /// True while the control event handlers are attached, so RegisterControls and
    /// UnRegisterControls never attach or detach them twice.
    /// </summary>
    private bool   m_control_hook;
    /// <summary>
    /// True while ViewModelChanged is subscribed to the view model's PropertyChanged.
    /// </summary>
    private bool   m_hook;

    /// <summary>
    /// Set by ViewModelActivated; OnLoadComplete loads data into the view only when this is set.
    /// </summary>
    private bool m_view_model_activated;

    /// <summary>
    /// Armed on mouse down and cleared at the first drag step, so the Up handler can tell a real
    /// drag (save and regenerate) from a plain click (do nothing).
    /// </summary>
    private bool m_reset_preview_request = false;

    private Rhino.UI.Controls.Slider m_thumb_size_slider;
    private TextBox m_search_edit;

    private ButtonSegmentedItem m_grid_btn;
    private ButtonSegmentedItem m_list_btn;
    private ButtonSegmentedItem m_tree_btn;
    private SegmentedButton m_buttons;

    /// <summary>
    /// Delays filtering until typing pauses; OnSearchTextChanged restarts it on every change and
    /// OnSearchTimer stops it after one tick.
    /// </summary>
    private readonly UITimer m_search_timer;

    private TableLayout m_view_mode_button_table;
    private TableLayout m_thumb_list_table;
    private TableLayout m_buttons_table;

    /// <summary>
    /// Overwritten in InitializeControls from bit mask 4u of the browser's Flags.
    /// </summary>
    private bool m_allow_multiple_selection = true;

    /// <summary>
    /// True when "Make a copy" is checked; when the constructor hides the radios, both Copy and
    /// Instance return false.
    /// </summary>
    public bool Copy
    {
      get
      {
        return m_make_copy_rb.Checked;
      }
    }

    public bool Instance
    {
      get
      {
        return m_share_all_settings_rb.Checked;
      }
    }

    /// <summary>
    /// Taken from the browser's KindList in InitializeControls and copied into the view model by
    /// ViewModelActivated.
    /// </summary>
    public RenderContentKind Kind { get; set; }

    public RDK.Controls.ThumbnailUI.RdkThumbnaillistViewModel ViewModel { get; set; }

    /// <summary>
    /// Controls are built and their handlers attached before the stored choice is applied. Setting
    /// Checked here therefore runs MakeCopyChanged or ShareAllSettingsChanged, which write the same
    /// choice back. If the plug-in is not found, make_a_copy stays false and "Share all settings"
    /// is checked.
    /// </summary>
    public ExistingPage(ContentNewExistingBrowser b, bool hide_copy_or_share)
    {
      m_content_browser = b;

      InitializeControls();

      bool make_a_copy = false;

      ReadMakeACopy(ref make_a_copy);

      if (hide_copy_or_share)
      {
        m_make_copy_rb.Checked = false;
        m_make_copy_rb.Visible = false;

        m_share_all_settings_rb.Checked = false;
        m_share_all_settings_rb.Visible = false;

        m_from_existing_label.Visible = false;
      }
      else
      {
        m_make_copy_rb.Checked = make_a_copy;
        m_share_all_settings_rb.Checked = !make_a_copy;
      }

      // Seems to focus... maybe...
      m_search_edit.Focus();

      // The timer is created here, after InitializeControls has attached OnSearchTextChanged; the
      // Interval is in seconds.
      m_search_timer = new UITimer();
      m_search_timer.Interval = 0.5; // 500 msec
      m_search_timer.Elapsed += OnSearchTimer;
    }


    ~ExistingPage()
    {
      Dispose(false);
    }

    protected override void Dispose(bool disposing)
    {
      base.Dispose(disposing);

    }


    /// <summary>
    /// Collects the ids of the view model's current selection in collection order; the result is
    /// empty when nothing is selected, and ViewModel must be set.
    /// </summary>
    public List<Guid> Selected()
    {
      List<Guid> selected = new List<Guid>();

      foreach (Rhino.Render.RenderContent c in ViewModel.SelectedCollection)
      {
        selected.Add(c.Id);
      }

      return selected;
    }


    /// <summary>
    /// Builds the control tree. The top part is the search box, then the scrollable thumbnail view,
    /// then a strip with the size slider and the grid/list/tree buttons. Below it sit the
    /// copy/share radios and the description label. It ends by calling RegisterControls, so every
    /// control must exist before that call.
    /// </summary>
    private void InitializeControls()
    {
      // Any non-zero result of the mask enables multiple selection in the thumbnail view.
      m_allow_multiple_selection = (m_content_browser.Flags & 4u) != 0;

      var font = SystemFonts.Default();
      if (Rhino.Runtime.HostUtils.RunningOnOSX)
      {
        // Reduce by 15% on Mac.
        font = new Font(font.Family, font.Size * 0.85f, font.FontStyle, font.FontDecoration);
      }

      m_search_edit = new TextBox()
      {
        Height = 22,
        PlaceholderText = Localization.LocalizeString("Search", 742),
      };

      m_thumb_size_slider = new Rhino.UI.Controls.Slider(null, true);

      m_thumb_size_slider.DrawNumberUnderPoint = false;
      m_thumb_size_slider.ToolTip = Localization.LocalizeString("Preview size slider", 2194);
      m_thumb_size_slider.Height = 12;
      m_thumb_size_slider.DrawBarColor = false;
      m_thumb_size_slider.NewUIStyle = true;
      m_thumb_size_slider.BallMarker = true;

      // We need a kind, we pick the first one.
      Kind = m_content_browser.KindList.SingleKind();

      m_scrollable = new Scrollable();

      // ViewModel is still null here because the constructor is running; ViewModelActivated
      // assigns the real model to m_thumbview later.
      m_thumbview = new ThumbnailViewEx(ViewModel, m_scrollable)
      {
        Kind = Kind,
        HideAddButton = true,
        AllowMultipleSelection = m_allow_multiple_selection,
      };

      // Only these three kinds get an empty-model message; any other kind keeps the thumbnail
      // view's default text.
      if (Kind == RenderContentKind.Material)
      {
        m_thumbview.NoMaterialText = Localization.LocalizeString("There are currently no materials in the model.", 1086);
      }

      if (Kind == RenderContentKind.Texture)
      {
        m_thumbview.NoMaterialText = Localization.LocalizeString("There are currently no textures in the model.", 1087);
      }

      if (Kind == RenderContentKind.Environment)
      {
        m_thumbview.NoMaterialText = Localization.LocalizeString("There are currently no environments in the model.", 1661);
      }

      m_thumbview.OnControlClick += ControlClick;
      m_thumbview.OnItemDoubleClick += DoubleClick;
      m_thumbview.OnNewItemImageDrag += ItemImageDrag;
      m_thumbview.SizeChanged += ThumbViewSizeChanged;

      // Icon size in pixels for the mode buttons, smaller on the Mac.
      int i_size = 16;

      if (Rhino.Runtime.HostUtils.RunningOnOSX)
      {
        i_size = 14;
      }

      m_grid_btn = new ButtonSegmentedItem()
      {
        ToolTip = Localization.LocalizeString("Grid view", 358),
        Image = RDK_EtoUI.RDK_EtoUIPlugIn.SvgToEtoIcon("task_mode_grid.svg", i_size),
      };

      m_list_btn = new ButtonSegmentedItem()
      {
        ToolTip = Localization.LocalizeString("List view", 389),
        Image = RDK_EtoUI.RDK_EtoUIPlugIn.SvgToEtoIcon("task_mode_list.svg", i_size),
      };

      m_tree_btn = new ButtonSegmentedItem()
      {
        ToolTip = Localization.LocalizeString("Tree view", 390),
        Image = RDK_EtoUI.RDK_EtoUIPlugIn.SvgToEtoIcon("task_mode_tree.svg", i_size),
      };

      // Multiple selection mode lets the code set each button's Selected state on its own;
      // ViewModelChanged lights exactly one of them to match the model's mode.
      m_buttons = new SegmentedButton()
      {
        Style = "mac-small",
        SelectionMode = SegmentedSelectionMode.Multiple,
      };

      m_buttons.Items.Add(m_grid_btn);
      m_buttons.Items.Add(m_list_btn);
      m_buttons.Items.Add(m_tree_btn);

      m_scrollable.Border = BorderType.None;
      m_scrollable.ExpandContentWidth = true;
      m_scrollable.Content = m_thumbview;
      m_scrollable.Padding = 2;
      m_scrollable.BackgroundColor = SystemColors.ControlBackground;

      var thumb_layout = new StackLayout() 
      { 
        Orientation = Orientation.Vertical,
        HorizontalContentAlignment = HorizontalAlignment.Stretch,
        VerticalContentAlignment = VerticalAlignment.Top,
        Width = 1,
      };

      thumb_layout.Items.Add(new StackLayoutItem(m_thumbview, true));
      m_scrollable.Content = thumb_layout;

      // The empty rows above and below the slider take up the spare height, which centres the
      // slider vertically in the strip.
      TableLayout table_down_left = new TableLayout()
      {
        Rows =
        {
          null,
          new TableRow(m_thumb_size_slider),
          null,
        }
      };


      m_buttons_table = new TableLayout()
      {
        BackgroundColor = Rhino.Runtime.HostUtils.RunningOnOSX ? SystemColors.ControlBackground : Utilities.RdkUtilities.PanelBackgroundColor(),
        Rows =
        {
          new TableRow(m_buttons),
        }
      };

      // The slider cell scales to fill the width, and the mode buttons keep their natural width on
      // the right.
      m_view_mode_button_table = new TableLayout()
      {
        BackgroundColor = SystemColors.ControlBackground,
        Padding = new Padding(2, 0, 2, 0),
        Spacing = new Size(2,2),
        Rows =
        {
          new TableRow(new TableCell(table_down_left, true), new TableCell(m_buttons_table, false)),
        }
      };

      // Only the scrollable row scales, so the search box and the bottom strip keep their own
      // heights as the panel grows.
      m_thumb_list_table = new TableLayout()
      {
        Rows =
        {
          new TableRow(m_search_edit),
          new TableRow(m_scrollable) { ScaleHeight = true },
          new TableRow(m_view_mode_button_table),
        }
      };

      PanelWithBorder thumb_list_panel = new PanelWithBorder()
      { 
        Content = m_thumb_list_table,
        BorderThickness = 1,
        BorderColor = SystemColors.Control,
      };

      // Material wording is the default for any kind that is neither texture nor environment.
      string label = Localization.LocalizeString("From the selected material:", 26);

      if (Kind == RenderContentKind.Texture)
      {
        label = Localization.LocalizeString("From the selected texture:", 2269);
      }
      else if (Kind == RenderContentKind.Environment)
      {
        label = Localization.LocalizeString("From the selected environment:", 2270);
      }

      m_from_existing_label = new Label() { Text = label };
      m_make_copy_rb = new RadioButton() { Text = Localization.LocalizeString("Make a copy", 827) };
      m_share_all_settings_rb = new RadioButton() { Text = Localization.LocalizeString("Share all settings", 828) };
      m_content_description_lb = new Label();

      TableLayout copy_or_share = new TableLayout()
      {
        Spacing = new Size(5, 5),
        Rows =
        {
          new TableRow(m_from_existing_label), 
          new TableRow(m_make_copy_rb), 
          new TableRow(m_share_all_settings_rb), 
          null
        }
      };


      TableLayout descriptaion_layout = new TableLayout()
      {
        Spacing = new Size(5, 5),
        Rows =
        {
          new TableRow(m_content_description_lb), 
        }
      };

      TableLayout lower_right = new TableLayout()
      {
        Spacing = new Size(20, 5),
        Rows =
        {
          new TableRow(copy_or_share),
          new TableRow(descriptaion_layout),
        }
      };


      // The thumbnail panel row takes all spare height, and the copy/share row below keeps its
      // natural height.
      TableRow tr2 = new TableRow() 
      { 
        ScaleHeight = true
      };

      tr2.Cells.Add(thumb_list_panel);

      TableRow tr3 = new TableRow()
      {
        ScaleHeight = false
      };

      tr3.Cells.Add(lower_right);

      TableLayout table2 = new TableLayout()
      {
        Spacing = new Size(5, 5),
        Rows = {tr2, tr3}
      };

      Content = table2;

      RegisterControls();

      // On Windows, the theme's list background replaces the colours set above;
      // OnAppSettingsChanged reapplies it when the theme changes.
      if (Rhino.Runtime.HostUtils.RunningOnWindows)
      {
        m_thumb_list_table.BackgroundColor = ThemeSettings.Content.List.Enabled.Background;
        m_thumbview.BackgroundColor = ThemeSettings.Content.List.Enabled.Background;
        m_view_mode_button_table.BackgroundColor = ThemeSettings.Content.List.Enabled.Background;
        m_buttons_table.BackgroundColor = ThemeSettings.Content.List.Enabled.Background;
        m_scrollable.BackgroundColor = ThemeSettings.Content.List.Enabled.Background;
      }
    }

    public void RegisterControls()
    {
      if (!m_control_hook)
      {
        m_thumbview.OnItemSelection += OnItemSelection;
        m_make_copy_rb.CheckedChanged += MakeCopyChanged;
        m_share_all_settings_rb.CheckedChanged += ShareAllSettingsChanged;

        m_thumb_size_slider.PropertyChanged += ThumbSizeChanged;
        m_search_edit.TextChanged += OnSearchTextChanged;

        m_grid_btn.Click += GridModeClick;
        m_list_btn.Click += ListModeClick;
        m_tree_btn.Click += TreeModeClick;

        m_control_hook = true;
      }
    }

    /// <summary>
    /// Detaches the handlers so that programmatic changes to the slider and mode buttons, as in
    /// ViewModelChanged, do not call back into the view model.
    /// </summary>
    public void UnRegisterControls()
    {
      if (m_control_hook)
      {
        m_thumbview.OnItemSelection -= OnItemSelection;
        m_make_copy_rb.CheckedChanged -= MakeCopyChanged;
        m_share_all_settings_rb.CheckedChanged -= ShareAllSettingsChanged;
        m_thumb_size_slider.PropertyChanged -= ThumbSizeChanged;
        m_search_edit.TextChanged -= OnSearchTextChanged;

        m_grid_btn.Click -= GridModeClick;
        m_list_btn.Click -= ListModeClick;
        m_tree_btn.Click -= TreeModeClick;

        m_control_hook = false;
      }
    }

    /// <summary>
    /// Runs the task command for grid mode through the task manager rather than setting a mode
    /// directly. The origin carries the view model's native pointer as its controller, and any
    /// missing piece makes the method return without doing anything. GC.KeepAlive keeps the origin
    /// reachable until UserExecute has finished.
    /// </summary>
    private void GridModeClick(object sender, EventArgs e)
    {
      if (this.ViewModel == null)
        return;

      TaskManager manager = new TaskManager();

      Rhino.Render.UICommands.UICommand cmd = manager.Find(RdkUUIDs.uuidTaskModeGrid);
      if (cmd == null)
        return;

      MenuTaskOriginFactory factory = new MenuTaskOriginFactory();
      factory.UserControl = Rhino.Render.UICommands.RenderUICommandContext.Panel;
      factory.OnItem = true;

      factory.SetController(ViewModel.CppPointer);

      Rhino.Render.UICommands.UICommandOrigin origin = factory.Origin();
      if (origin == null)
        return;

      cmd.UserExecute(origin);

      GC.KeepAlive(origin);
    }

    /// <summary>
    /// Same sequence as GridModeClick, using the list-mode command id.
    /// </summary>
    private void ListModeClick(object sender, EventArgs e)
    {
      if (this.ViewModel == null)
        return;

      TaskManager manager = new TaskManager();

      Rhino.Render.UICommands.UICommand cmd = manager.Find(RdkUUIDs.uuidTaskModeList);
      if (cmd == null)
        return;

      MenuTaskOriginFactory factory = new MenuTaskOriginFactory();
      factory.UserControl = Rhino.Render.UICommands.RenderUICommandContext.Panel;
      factory.OnItem = true;

      factory.SetController(ViewModel.CppPointer);

      Rhino.Render.UICommands.UICommandOrigin origin = factory.Origin();
      if (origin == null)
        return;

      cmd.UserExecute(origin);

      GC.KeepAlive(origin);
    }

    /// <summary>
    /// Same sequence as GridModeClick, using the tree-mode command id.
    /// </summary>
    private void TreeModeClick(object sender, EventArgs e)
    {
      if (this.ViewModel == null)
        return;

      TaskManager manager = new TaskManager();

      Rhino.Render.UICommands.UICommand cmd = manager.Find(RdkUUIDs.uuidTaskModeTree);
      if (cmd == null)
        return;

      MenuTaskOriginFactory factory = new MenuTaskOriginFactory();
      factory.UserControl = Rhino.Render.UICommands.RenderUICommandContext.Panel;
      factory.OnItem = true;

      factory.SetController(ViewModel.CppPointer);

      Rhino.Render.UICommands.UICommandOrigin origin = factory.Origin();
      if (origin == null)
        return;

      cmd.UserExecute(origin);

      GC.KeepAlive(origin);
    }

    /// <summary>
    /// Leading spaces are dropped, so "  wood" and "wood" count as the same pattern. The pattern is
    /// stored at once, but filtering waits for the timer. For example, typing "w", "wo" and "wood"
    /// within half a second leads to a single filter pass.
    /// </summary>
    private void OnSearchTextChanged(object sender, EventArgs e)
    {
      string pattern = m_search_edit.Text.TrimStart();

      // Only do something if thea text actually changed...
      if (ViewModel.SearchPattern != pattern)
      {
        ViewModel.SearchPattern = pattern;

        // Stop the timer if its running.
        if (m_search_timer.Started)
          m_search_timer.Stop();

        // Start the timer over again.
        m_search_timer.Start();
      }
    }

    /// <summary>
    /// Stopping first makes each restart of the timer produce exactly one filtering pass.
    /// </summary>
    private void OnSearchTimer(object sender, EventArgs e)
    {
      // Stop the timer.
      m_search_timer.Stop();

      // And do the filtering.
      ViewModel.FilterContentsForExistingPageSearch();
    }

    /// <summary>
    /// The slider reports drag start and end through PropertyChanged names. While dragging, preview
    /// creation is turned off and only the size changes. At the end, previews are turned back on
    /// and items are marked dirty so they are rendered again. Every notification passes Value1
    /// truncated to int, so 62.7 becomes 62 percent.
    /// </summary>
    private void ThumbSizeChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName.Equals("OnBeginChange"))
      {
        ViewModel.CreatePreviews = false;
        ViewModel.SetSizePercentage((int)m_thumb_size_slider.Value1);
      }

      if (e.PropertyName.Equals("OnEndChanged"))
      {
        ViewModel.SetSizePercentage((int)m_thumb_size_slider.Value1);
        ViewModel.CreatePreviews = true;
        m_thumbview.MarkItemsAsDirty();
      }

      ViewModel.SetSizePercentage((int)m_thumb_size_slider.Value1);
    }

    /// <summary>
    /// Stores the copy choice under ContentBrowser/MakeACopy with key "On", hidden from the
    /// settings UI. ReadMakeACopy uses the same path and key, so the two must change together.
    /// Returns false when the plug-in cannot be found.
    /// </summary>
    public static bool SaveMakeACopy(bool show)
    {
      Rhino.PlugIns.PlugIn plugin = Rhino.PlugIns.PlugIn.Find(typeof(RDK_EtoUI.RDK_EtoUIPlugIn).Assembly);
      if (plugin == null)
        return false;

      PersistentSettings settings = PersistentSettings.FromPlugInId(plugin.Id);
      settings.HiddenFromUserInterface = true;

      settings = settings.AddChild("ContentBrowser");
      settings.HiddenFromUserInterface = true;

      settings = settings.AddChild("MakeACopy");
      settings.HiddenFromUserInterface = true;

      string key = "On";

      settings.SetBool(key, show);
      settings.HideSettingFromUserInterface(key);

      return true;
    }


    /// <summary>
    /// Returns false and leaves show untouched when the plug-in is not found; otherwise show
    /// receives the stored value, or false if none is stored.
    /// </summary>
    public static bool ReadMakeACopy(ref bool show)
    {
      Rhino.PlugIns.PlugIn plugin = Rhino.PlugIns.PlugIn.Find(typeof(RDK_EtoUI.RDK_EtoUIPlugIn).Assembly);
      if (plugin == null)
        return false;

      PersistentSettings settings = PersistentSettings.FromPlugInId(plugin.Id);
      settings.HiddenFromUserInterface = true;

      settings = settings.AddChild("ContentBrowser");
      settings.HiddenFromUserInterface = true;

      settings = settings.AddChild("MakeACopy");
      settings.HiddenFromUserInterface = true;

      string key = "On";

      show = settings.GetBool(key, false);

      return true;
    }


    /// <summary>
    /// Same storage pattern as SaveMakeACopy, under ContentBrowser/TreeView with key "Show".
    /// </summary>
    public static bool SaveShowTreeView(bool show)
    {
      Rhino.PlugIns.PlugIn plugin = Rhino.PlugIns.PlugIn.Find(typeof(RDK_EtoUI.RDK_EtoUIPlugIn).Assembly);
      if (plugin == null)
        return false;

      PersistentSettings settings = PersistentSettings.FromPlugInId(plugin.Id);
      settings.HiddenFromUserInterface = true;

      settings = settings.AddChild("ContentBrowser");
      settings.HiddenFromUserInterface = true;

      settings = settings.AddChild("TreeView");
      settings.HiddenFromUserInterface = true;

      string key = "Show";

      settings.SetBool(key, show);
      settings.HideSettingFromUserInterface(key);

      return true;
    }
    
    /// <summary>
    /// Mirror of SaveShowTreeView; it leaves show untouched and returns false when the plug-in is
    /// not found, and yields false when no value is stored.
    /// </summary>
    public static bool ReadShowTreeView(ref bool show)
    {
      Rhino.PlugIns.PlugIn plugin = Rhino.PlugIns.PlugIn.Find(typeof(RDK_EtoUI.RDK_EtoUIPlugIn).Assembly);
      if (plugin == null)
        return false;

      PersistentSettings settings = PersistentSettings.FromPlugInId(plugin.Id);
      settings.HiddenFromUserInterface = true;

      settings = settings.AddChild("ContentBrowser");
      settings.HiddenFromUserInterface = true;

      settings = settings.AddChild("TreeView");
      settings.HiddenFromUserInterface = true;

      string key = "Show";

      show = settings.GetBool(key, false);

      return true;
    }

    /// <summary>
    /// Acts only for environments in grid mode, where each thumbnail is sized to the scrollable's
    /// width. The width check stops repeated resizes at the same width from regenerating every
    /// preview. For example, a scrollable 300 wide gives an environment grid width of 298 and items
    /// 294 wide (2 for the border, 4 more per item).
    /// </summary>
    private void ThumbViewSizeChanged(object sender, EventArgs e)
    {
      if (ViewModel == null)
        return;

      if (m_thumbview.Mode == Modes.Grid && Kind == RenderContentKind.Environment)
      {
        // This tries to make sure that they all fit properly in the panel without looking like they are scrolling
        // all of them back and forth because of the dang scrollbars. However, on the grid, it looks better if we
        // have two columns of each size, so, set the size here to half and set the yield size accordingly.
        int env_width = m_scrollable.Width - 2; // 2 for the border...

        // Don't do anything if the width is unchanged...
        if (ViewModel.ThumbWidthEnvironmentGrid == env_width)
          return;

        ViewModel.ThumbWidthEnvironmentGrid = env_width;

        // Update all the items only...
        foreach (NewItemEx item in m_thumbview.Items)
        {
          item.ThumbSize = new Size(m_scrollable.Width - 2 - 4, m_thumbview.ThumbnailSize.Height);
          item.SizeMode = Sizes.Full;
          ViewModel.CreatePreviewImage(item.InternalThumbData, true, false);
        }
      }
    }

    /// <summary>
    /// The radios are kept exclusive by hand. Acting only when a radio becomes checked means the
    /// partner's resulting uncheck does not save a second time.
    /// </summary>
    private void MakeCopyChanged(object sender, EventArgs e)
    {
      if (m_make_copy_rb.Checked)
      {
        m_share_all_settings_rb.Checked = false;
        SaveMakeACopy(true);
      }
    }

    private void ShareAllSettingsChanged(object sender, EventArgs e)
    {
      if (m_share_all_settings_rb.Checked)
      {
        m_make_copy_rb.Checked = false;
        SaveMakeACopy(false);
      }
    }

    /// <summary>
    /// More than one selected content shows a count, for example "3 contents selected."; exactly
    /// one shows its type description; zero leaves the label unchanged.
    /// </summary>
    private void SetDescription(RenderContentCollection collection)
    {
      if (collection.Count() > 1)
        m_content_description_lb.Text = Localization.LocalizeString(collection.Count().ToString() + " contents selected.", 830);

      if (collection.Count() == 1)
      {
        foreach (Rhino.Render.RenderContent content in collection)
        {
          m_content_description_lb.Text = content.TypeDescription;
          return;
        }
      }
    }

    /// <summary>
    /// Data is loaded only after ViewModelActivated has run with a model, so loading before
    /// activation leaves the view empty. The theme handler is attached at most once, guarded by
    /// m_appsettings_hook.
    /// </summary>
    protected override void OnLoadComplete(EventArgs e)
    {
      base.OnLoadComplete(e);

      if (ViewModel != null && m_view_model_activated)
      {
        ViewModel.GetPreviewSettings();
        ViewModel.DisplayData(false);
        ViewModel.SelectData();
      }

      if (Rhino.Runtime.HostUtils.RunningOnWindows && !m_appsettings_hook)
      {
        ThemeSettings.ThemeChanged += OnAppSettingsChanged;
        m_appsettings_hook = true;
      }
    }

    /// <summary>
    /// Detaches the theme handler that OnLoadComplete attached, so a page that has been unloaded no
    /// longer receives theme changes.
    /// </summary>
    protected override void OnUnLoad(EventArgs e)
    {
      base.OnUnLoad(e);

      if (Rhino.Runtime.HostUtils.RunningOnWindows && m_appsettings_hook)
      {
        ThemeSettings.ThemeChanged -= OnAppSettingsChanged;
        m_appsettings_hook = false;
      }
    }

    /// <summary>
    /// True while OnAppSettingsChanged is subscribed to ThemeSettings.ThemeChanged.
    /// </summary>
    bool m_appsettings_hook;

    /// <summary>
    /// Reapplies the theme's list background to the same five controls that InitializeControls
    /// colours on Windows, skipping any that are null or already match.
    /// </summary>
    private void OnAppSettingsChanged(object sender, EventArgs e)
    {
      Color the_background_color = ThemeSettings.Content.List.Enabled.Background;

      if (m_view_mode_button_table != null && m_view_mode_button_table.BackgroundColor != the_background_color)
      {
        m_view_mode_button_table.BackgroundColor = the_background_color;
      }

      if (m_thumb_list_table != null && m_thumb_list_table.BackgroundColor != the_background_color)
      {
        m_thumb_list_table.BackgroundColor = the_background_color;
      }

      if (m_buttons_table != null && m_buttons_table.BackgroundColor != the_background_color)
      {
        m_buttons_table.BackgroundColor = the_background_color;
      }

      if (m_thumbview != null && m_thumbview.BackgroundColor != the_background_color)
      {
        m_thumbview.BackgroundColor = the_background_color;
      }

      if (m_scrollable != null && m_scrollable.BackgroundColor != the_background_color)
      {
        m_scrollable.BackgroundColor = the_background_color;
      }
    }

    /// <summary>
    /// The view model's selection is updated first, so the browser sees the new selection when it
    /// enables or disables its controls.
    /// </summary>
    private void OnItemSelection(object sender, SelectionEventArgs e)
    {
      ViewModel.SelectContents(e.Collection);
      m_content_browser.EnableDisableControls(); 
    }

    /// <summary>
    /// Requires ViewModel to be set; true when at least one content is selected.
    /// </summary>
    public bool HasSelection()
    {
      return ViewModel.SelectedCollection.Count() > 0;
    }

    /// <summary>
    /// Subscribes before DisplayData, so any change notifications that the initial display raises
    /// can already reach ViewModelChanged.
    /// </summary>
    public void HookViewModel()
    {
      if (!m_hook)
      {
        ViewModel.PropertyChanged += ViewModelChanged;
        ViewModel.DisplayData(false);
        m_hook = true;
      }
    }

    public void UnHookViewModel()
    {
      if (m_hook)
      {
        ViewModel.PropertyChanged -= ViewModelChanged;
        m_hook = false;
      }
    }

    /// <summary>
    /// The activated flag is set even when ViewModel is null, so OnLoadComplete still checks for a
    /// model. Thumb sizes of zero in both dimensions mean the preview settings are not loaded yet,
    /// so they are fetched and pushed to the thumbnail view. If the panel width is not positive,
    /// the environment grid width falls back to the stored ThumbWidth.
    /// </summary>
    public void ViewModelActivated()
    {
      m_view_model_activated = true;

      if (ViewModel == null)
        return;

      if (m_thumbview != null)
        m_thumbview.ViewModel = ViewModel;

      ViewModel.HasEditor = false;
      ViewModel.Kind = Kind;

      // this is because there might not be the way we saved the width last time
      // we used this dialog, or div zero for the first time...
      ViewModel.ThumbWidthEnvironmentGrid = this.Width;

      if (ViewModel.ThumbWidth == 0 && ViewModel.ThumbHeigth == 0)
      {
        ViewModel.GetPreviewSettings();

        if (ViewModel.ThumbWidthEnvironmentGrid <= 0)
          ViewModel.ThumbWidthEnvironmentGrid = ViewModel.ThumbWidth;

        SetPreviewSettings();
      }

      HookViewModel();
    }

    /// <summary>
    /// Routes each notification by name. Any name beginning with "Collection" reloads the items,
    /// and the other names are matched exactly, so unknown names are ignored.
    /// </summary>
    private void ViewModelChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName.StartsWith("Collection"))
      {
        SetCollection();
      }

      if (e.PropertyName.Equals("UpdateContent"))
      {
        m_thumbview.UpdateThumbnail(ViewModel.UpdateContent);
      }

      if (e.PropertyName.Equals("Selection"))
      {
        RenderContentCollection selected_content = ViewModel.GetSelectionDirectlyFromDataSource;
        UpdateSelection();
        SetDescription(selected_content);
      }

      // Handlers are detached around these updates so that setting the slider and mode buttons
      // does not feed back into the view model.
      if (e.PropertyName.Equals("GetPreviewSettings"))
      {
        SetPreviewSettings();

        UnRegisterControls();

        m_thumb_size_slider.Value1 = ViewModel.GetSizePercentage();

        // If the mode is none of the three, the buttons keep their previous states.
        if (ViewModel.Mode == Modes.Grid)
        {
          m_grid_btn.Selected = true;
          m_list_btn.Selected = false;
          m_tree_btn.Selected = false;
        }
        else
          if (ViewModel.Mode == Modes.List)
        {
          m_grid_btn.Selected = false;
          m_list_btn.Selected = true;
          m_tree_btn.Selected = false;
        }
        else
          if (ViewModel.Mode == Modes.Tree)
        {
          m_grid_btn.Selected = false;
          m_list_btn.Selected = false;
          m_tree_btn.Selected = true;
        }

        RegisterControls();
      }

      if (e.PropertyName.Equals("Kind"))
      {
        m_thumbview.Kind = ViewModel.Kind;
      }

      if (e.PropertyName.Equals("InUseMarkerStateContent"))
      {
        m_thumbview.UpdateInUseMarkers(ViewModel.InUseMarkerStateContent);
      }

      if (e.PropertyName.Equals("PreviewInternalThumbData"))
      {
        m_thumbview.UpdatePreview(ViewModel.PreviewInternalThumbData);
      }
    }

    /// <summary>
    /// Builds the thumbnail settings from the view model. In environment grid mode, the width comes
    /// from ThumbWidthEnvironmentGrid while the height stays ThumbHeigth.
    /// </summary>
    private void SetPreviewSettings()
    {
      Size size = new Size(ViewModel.ThumbWidth, ViewModel.ThumbHeigth);

      // Change the width for environments...
      if (ViewModel.Mode == Modes.Grid && Kind == RenderContentKind.Environment)
      {
        // Set the width for the grid... to something smaller.
        size = new Size(ViewModel.ThumbWidthEnvironmentGrid, ViewModel.ThumbHeigth);
      }

      ContentSettings setting = new ContentSettings()
      {
        Mode = ViewModel.Mode,
        Size = ViewModel.Size,
        ThumbSize = size,
        ShowLabels = ViewModel.ShowLabels,
        ShowUnits = ViewModel.ShowUnits
      };

      m_thumbview.SetPreviewSettings(setting, true);
    }

    private void SetCollection()
    {
      m_thumbview.SetCollection();
    }

    private void UpdateSelection()
    {
      m_thumbview.UpdateSelection();
    }

    /// <summary>
    /// Dragging on a thumbnail rotates its preview interactively. Down records the pointer and arms
    /// the reset flag, each Drag step re-renders a quick preview, and Up saves the result.
    /// </summary>
    private void ItemImageDrag(object sender, NewItemDragEventArgs e)
    {
      if (e.Type == ItemDragType.Down)
      {
        m_ptMouse = e.Point;
        m_reset_preview_request = true;
      }

      // The first drag step resets the item's preview request once. Horizontal movement changes
      // the X rotation and vertical movement the Y rotation, each by 0.05 radian per pixel, so
      // moving 10 pixels right adds 0.5 to X. The image is replaced only when the quick preview
      // succeeds.
      if (e.Type == ItemDragType.Drag)
      {
        RenderContent content = e.Item.InternalThumbData.Content;
        PreviewAppearance preview_appearance = e.Item.InternalThumbData.PreviewAppearance;

        if (m_reset_preview_request)
        {
          m_reset_preview_request = false;
          ViewModel.ResetPreviewRequest(e.Item.InternalThumbData);
        }

        // Rotate with PI/20 radian per pixel.
        double x = preview_appearance.RotationX() + (e.Point.X - m_ptMouse.X) * 0.05;
        preview_appearance.SetRotationX(ClampAngle(x));

        double y = preview_appearance.RotationY() + (e.Point.Y - m_ptMouse.Y) * 0.05;
        preview_appearance.SetRotationY(ClampAngle(y));

        Rhino.Commands.Result res = Rhino.Commands.Result.Nothing;
        Bitmap image = ViewModel.GenerateQuickContentPreview(content, true, preview_appearance, SceneServerDataUsage.Auto, 1, ref res).ToEto();
        if (res == Rhino.Commands.Result.Success)
        {
          e.Item.Image = image;
          m_thumbview.Invalidate();
        }

        m_ptMouse = e.Point;
      }

      // The flag is cleared only by a drag step, so a click without a drag saves nothing and does
      // not regenerate the preview.
      if (e.Type == ItemDragType.Up)
      {
        if (m_reset_preview_request == false)
        {
          ViewModel.SaveMetaData();
          ViewModel.CreatePreviewImage(e.Item.InternalThumbData, true, false);
        }
      }
    }

    /// <summary>
    /// Wraps an angle into the range 0 to 2π by repeatedly adding or subtracting 2π; the local
    /// named pi holds 2π. For example, -0.5 becomes about 5.783 and 7.0 becomes about 0.717.
    /// </summary>
    private double ClampAngle(double dAngle)
    {
      double pi = 2 * Math.PI;

      while (dAngle < 0.0)
        dAngle += pi;

      while (dAngle > pi)
        dAngle -= pi;

      return dAngle;
    }

    /// <summary>
    /// A double-click on an item closes the browser, passing true, and does nothing while no view
    /// model is set.
    /// </summary>
    private void DoubleClick(object sender, EventArgs e)
    {
      if (this.ViewModel == null)
        return;

      m_content_browser.Close(true);
    }

    /// <summary>
    /// Forwards whether the click landed on an item, so the browser can choose which context menu
    /// to show.
    /// </summary>
    private void ControlClick(object sender, ControlClickEventArgs e)
    {
      if (this.ViewModel == null)
        return;

      bool OnItem = e.OnItem;

      m_content_browser.SetContextMenu(OnItem, Rhino.Render.UICommands.RenderUICommandContext.Both);
    }

  }
}
