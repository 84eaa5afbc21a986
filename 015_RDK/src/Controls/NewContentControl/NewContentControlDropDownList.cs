/*
 * Builds a borderless popup window that lists render contents as thumbnails for picking, with a
 * search box above the list and a thumbnail-size slider below it. The constructor builds the
 * layout and briefly subscribes to the view model's DropDownChanged to take in the initial
 * population. It then starts a fast timer that keeps asking the owning view to reposition the
 * popup. Later view-model notifications flow through ViewModelChanged to refresh the collection,
 * preview settings and single previews, while clicks in the inner thumbnail view are re-raised as
 * this window's own events with the window as sender. Losing focus closes the window, and closing
 * stops the timers, drops the listeners and raises OnClose.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;
using Rhino.Render;
using Rhino.Render.DataSources;
using RDK.Utilities;
using RDK.Controls.Definitions;
using RDK.Controls.ThumbnailUI;

namespace RDK.Controls.NewContentControl
{
  //---------------------------------------------
  class NewContentControlDropDownList : Form
  {

    /// <summary>
    /// These signatures back the public events declared near the end of the class; every handler
    /// here raises them with this window, not the inner thumbnail view, as sender.
    /// </summary>
    public delegate void ItemSelectionHandler(object sender, Controls.Thumbnaillist.SelectionEventArgs e);
    public delegate void OnAddItemHandler(object sender, Controls.Thumbnaillist.AddItemEventArgs e);
    public delegate void OnAssignByHandler(object sender, Controls.Thumbnaillist.AssignByEventArgs e);
    public delegate void OnCloseHandler(object sender, EventArgs e);
    public delegate void OnControlClickHandler(object sender, Controls.Thumbnaillist.ControlClickEventArgs e);

    /// <summary>
    /// Bounds of the size slider in percent; MaxPercentage picks 50 or 25 depending on Kind.
    /// </summary>
    private const int MinSizePercentage = 0;
    private const int MaxSizePercentage = 50;   // default max (e.g. emissiontint)
    private const int MaxEnvironmentSizePercentage = 25; // environments are much wider than heigh, so limit
    /// <summary>
    /// Used as the slider's height, as the square size of the search-button icons, and in the
    /// window height sums in CalculateAndSetHeight.
    /// </summary>
    private const int SliderHeight = 16;

    /// <summary>
    /// Supplies the item collection, preview settings and preview generation;
    /// SetDropDownPreviewSettings also writes the computed thumb width and height back into it.
    /// </summary>
    private NewContentControlUI.INewContentControlViewModel m_ncc;
    private Scrollable m_scrollable;
    private Thumbnaillist.ThumbnailViewEx m_thumbview;
    /// <summary>
    /// Last thumb size applied to the view; the width sets the minimum window width and the
    /// names-below layout.
    /// </summary>
    private int m_thumb_heigth;
    private int m_thumb_width;
    private bool m_include_assignbys;
    /// <summary>
    /// Screen point the popup hangs from; CalculateAndSetHeight uses it to pick the screen and
    /// treats its Y as the window's top.
    /// </summary>
    private PointF m_point;
    /// <summary>
    /// Guards against subscribing to DropDownChanged twice or unsubscribing when not subscribed.
    /// </summary>
    private bool m_hook;
    private AssignBys m_assignBy;
    /// <summary>
    /// Content last chosen by typed-letter navigation in OnKeyUp, used to step on to the next item
    /// with the same first letter.
    /// </summary>
    private Rhino.Render.RenderContent m_last_selected_content;
    private UITimer m_dropdown_timer;
    NewContentControlView m_view = null;
    private bool m_search_mode = false;
    private TextBox m_search_tb;
    private string m_search_pattern;
    private Button m_search_button;
    private Panels.ContentEditor.ThumbnailSlider m_thumb_size_slider;
    /// <summary>
    /// Rotate-drag state: the last pointer position, a flag so the preview request is reset only
    /// once per press, and whether any drag happened since the press.
    /// </summary>
    private PointF m_rotate_pt = new PointF(0, 0);
    private bool m_rotate_reset_preview_request = false;
    private bool m_rotate_dragging = false;

    /// <summary>
    /// When true, CreateTable applies the panel, text and edit colours from RdkUtilities.
    /// </summary>
    bool m_style_control = true;
    public Rhino.Render.RenderContentKind Kind;

    /// <summary>
    /// Kind must be set before CreateTable, because the slider range and the thumbnail view's Kind
    /// both read it there. The listener is hooked only around the two view-model calls so their
    /// notifications fill the list at once, and is hooked again in OnLoadComplete.
    /// </summary>
    public NewContentControlDropDownList(NewContentControlView view, NewContentControlUI.INewContentControlViewModel ncc, Rhino.Render.RenderContentKind kind, bool bIncludeAssignBys = false, bool style_control = true)
    {
      m_ncc = ncc;
      m_view = view;
      m_style_control = style_control;
      Kind = kind;
          
      ShowInTaskbar = false;

      // Put window into not showing state.
      WindowState = WindowState.Normal;
      WindowStyle = WindowStyle.None;
      ShowActivated = true;
      Maximizable = false;
      Minimizable = false;
      Padding = 0;
      Resizable = false;
      m_assignBy = AssignBys.None;
      m_include_assignbys = bIncludeAssignBys;
      m_last_selected_content = null;

      // Starting width; CalculateAndSetHeight can widen the window but never narrows it below
      // this.
      Width = 200;
      
      BackgroundColor = Colors.White;
      CreateTable();

      // Catch the changes so we can update the list.
      HookListener();
      m_ncc.GetDropDownPreviewSettings();
      m_ncc.DisplayDropDownContents(); // needs to popupate all environments/textures instead of just untyped like in the previous step
      UnHookListener();

      // Eto's UITimer interval is in seconds, so this ticks about every 5 ms until DisposeTimer
      // stops it.
      m_dropdown_timer = new UITimer();
      m_dropdown_timer.Interval = 0.005;
      m_dropdown_timer.Elapsed += OnDropDownTimer;
      m_dropdown_timer.Start();
    }

    void CloseImage()
    {
      // The delete icon tells the user that the button now leaves search mode.
      m_search_button.Image = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_namedItemDeleteGraySvg, new Size(SliderHeight, SliderHeight));
    }

    void MagnifyImage()
    {
      // A grey search icon is used in dark mode and the normal one otherwise.
      if (Rhino.Runtime.HostUtils.RunningInDarkMode)
        m_search_button.Image = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_PanelsSearchGraySvg, new Size(SliderHeight, SliderHeight));
      else
        m_search_button.Image = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_PanelsSearchSvg, new Size(SliderHeight, SliderHeight));
    }

    /// <summary>
    /// Stops both the drop-down timer and the thumbnail view's preview timer if the window is
    /// collected without being closed.
    /// </summary>
    ~NewContentControlDropDownList()
    {
      DisposeTimer();
      Dispose(false);
    }

    /// <summary>
    /// Each property name is checked on its own and names not listed here are ignored.
    /// </summary>
    void ViewModelChanged(object sender, PropertyChangedEventArgs e)
    {
      // The view model has told us that things have changed.
      if (e.PropertyName.Equals("DropDownCollection"))
         SetCollection();

      if (e.PropertyName.Equals("DropDownPreviewSettings"))
      {
        // The slider is synced afterwards so it shows the stored percentage without raising
        // ThumbSizeChanged.
        SetDropDownPreviewSettings();
        SyncSizeSlider();
      }

      if (e.PropertyName.Equals("DropDownPreviewInternalThumbData"))
        UpdateDropDownPreview(m_ncc.DropDownPreviewInternalThumbData);
    }

    public void UpdateDropDownPreview(InternalThumbData thumb_data)
    {
      m_thumbview.UpdatePreview(thumb_data);
    }

    // Sets the preview parameters on the thumbview.
    void SetDropDownPreviewSettings()
    {
      // For environments the width follows the aspect ratio, e.g. a height of 60 with the fallback
      // aspect of 3.0 gives a width of 180; other kinds use square thumbs.
      int heigth = DropDownThumbSize();
      int width = Kind == Rhino.Render.RenderContentKind.Environment ? (int)Math.Round(heigth * EnvironmentAspect()) : heigth;

      // Written back to the view model so that later previews, including drag-rotation previews in
      // ItemImageDrag, are rendered at these dimensions.
      m_ncc.DropDownThumbWidth = width;
      m_ncc.DropDownThumbHeight = heigth;

      Thumbnaillist.ContentSettings settings = new Thumbnaillist.ContentSettings();
      settings.Mode = m_ncc.Mode;
      settings.Size = m_ncc.Size;
      settings.ThumbSize = new Size(m_ncc.DropDownThumbWidth, m_ncc.DropDownThumbHeight);
      settings.ShowLabels = m_ncc.ShowLabels;
      settings.ShowUnits = m_ncc.ShowUnits;

      m_thumb_heigth = m_ncc.DropDownThumbHeight;
      m_thumb_width = m_ncc.DropDownThumbWidth;

      m_thumbview.SetPreviewSettings(settings, false);
      UpdateNamesBelow();
    }

    void UpdateNamesBelow()
    {
      if (m_thumbview == null)
        return;

      // Before layout the scrollable may have no width, so the window width minus 2 is used
      // instead.
      var avail = (m_scrollable != null && m_scrollable.Width > 0) ? m_scrollable.Width : (Width - 2);
      m_thumbview.SetNamesBelowForWidth(avail, m_thumb_width);
    }

    /// <summary>
    /// The aspect comes from the view model's main thumb size only when it is wider than tall, e.g.
    /// 200×100 gives 2.0; a zero height or a square or tall thumb falls back to 3.0.
    /// </summary>
    double EnvironmentAspect()
    {
      if (m_ncc.ThumbHeight > 0 && m_ncc.ThumbWidth > m_ncc.ThumbHeight)
        return (double)m_ncc.ThumbWidth / (double)m_ncc.ThumbHeight;

      return 3.0;
    }

    int DropDownSizePercentage()
    {
      // -1 marks "nothing stored for this kind"; the first time, the percentage is derived from
      // the current drop-down thumb height.
      int stored = NewContentCtrlSettings.GetDropDownSizePercentage(Kind, -1);
      if (stored < 0)
        stored = InternalThumbData.GetPreviewHeigthPercentage(m_ncc.DropDownThumbHeight); // seed from initial settings on first load

      // Clamped to the kind's range, e.g. a stored 40 for an environment becomes 25.
      return Math.Max(MinSizePercentage, Math.Min(MaxPercentage, stored));
    }

    int MaxPercentage
    {
      get { return Kind == Rhino.Render.RenderContentKind.Environment ? MaxEnvironmentSizePercentage : MaxSizePercentage; }
    }

    /// <summary>
    /// Reads the same per-kind setting as DropDownSizePercentage, so the height only changes once
    /// the user has moved the slider at least once for this kind.
    /// </summary>
    int DropDownThumbSize()
    {
      // when nothing stored yet, keep the settings-derived thumb height as-is
      if (NewContentCtrlSettings.GetDropDownSizePercentage(Kind, -1) < 0)
        return m_ncc.DropDownThumbHeight;

      return InternalThumbData.GetPreviewHeigth(m_ncc.Size, m_ncc.Shape, DropDownSizePercentage());
    }

    /// <summary>
    /// The handler is detached while Value1 is set so this programmatic change is not stored back
    /// and does not trigger a resize.
    /// </summary>
    void SyncSizeSlider()
    {
      if (m_thumb_size_slider == null)
        return;

      m_thumb_size_slider.PropertyChanged -= ThumbSizeChanged;
      m_thumb_size_slider.Value1 = DropDownSizePercentage();
      m_thumb_size_slider.PropertyChanged += ThumbSizeChanged;
    }

    /// <summary>
    /// Reacts to "Value1" while dragging and to "OnEndChanged" on release; both store and reapply
    /// the size, but only the release regenerates every preview.
    /// </summary>
    void ThumbSizeChanged(object sender, PropertyChangedEventArgs e)
    {
      if (m_ncc == null || m_thumb_size_slider == null)
        return;

      bool value_changed = e.PropertyName.Equals("Value1");
      bool end_changed = e.PropertyName.Equals("OnEndChanged");
      if (!value_changed && !end_changed)
        return;

      // A slider with no value gives 0, the minimum.
      int percentage = (int)m_thumb_size_slider.Value1.GetValueOrDefault();
      percentage = Math.Max(MinSizePercentage, Math.Min(MaxPercentage, percentage));
      NewContentCtrlSettings.SetDropDownSizePercentage(Kind, percentage);

      SetDropDownPreviewSettings();

      if (end_changed)
        UpdateDropDownPreviews();

      m_thumbview.DisplayUI();

      // window sizing runs outside the slider event; otherwise mouse buttons get suppressed
      Application.Instance.AsyncInvoke(delegate
      {
        // The deferred call can run after closing has begun or before the window is loaded;
        // resizing then is skipped.
        if (IsClosing || !Loaded)
          return;

        CalculateAndSetHeight();
      });

    }

    // refresh previews that loaded before the size drag ended
    void UpdateDropDownPreviews()
    {
      // Previews for items without content are not requested, and an exception from one item is
      // swallowed so the loop still reaches the rest.
      ObservableCollection<InternalThumbData> collection = m_ncc?.DropDownCollection;
      if (collection == null)
        return;

      foreach (InternalThumbData item in collection)
      {
        if (item?.Content == null)
          continue;

        try { m_ncc.CreateDropDownPreviewImage(item); }
        catch { }
      }
    }

    // Populates the collection of items.
    public void SetCollection()
    {
      // The assign-by state is read from the view model before the list is refilled and then
      // applied to the new list.
      AssignBys assign_by = m_ncc.GetAssignBy();
      m_thumbview.SetCollection();
      m_thumbview.AssignBy = assign_by;
    }

    protected override void OnShown(EventArgs e)
    {
      base.OnShown(e);
    }

    /// <summary>
    /// Example: anchor Y 700 on a screen whose working area ends at 1000 leaves 300 px. If the list
    /// needs 500 px plus 28 for the search row, 16 for the slider and 2 for the border, the window
    /// becomes 300 high and the scrollable gets 300-28-16-2 = 254. Otherwise the window fits the
    /// content and the scrollable height is reset to -1.
    /// </summary>
    public void CalculateAndSetHeight()
    {
      float z = m_point.Y;
      // Falls back to the primary screen when no screen contains the anchor point.
      var screen = Screen.FromPoint(m_point) ?? Screen.PrimaryScreen;
      RectangleF working = screen.WorkingArea; // fix to account for different screen resolutions
      float y = working.Bottom;

      UpdateNamesBelow();
      int height = m_thumbview.CalculateHeight() + (m_search_button.Height + SliderHeight + 2); // adding slider height + border width

      // Resizable is switched on only while the size is changed and switched off again at the end.
      Resizable = true;

      int new_width = Math.Max(Width, m_thumb_width + 8);
      Size size = new Size();

      if (height > y-z)
      {
        int height2 = (int)(y - z);
        size = new Size(new_width, height2);
        m_scrollable.Height = Math.Max(0, height2 - m_search_button.Height - SliderHeight - 2);
      }
      else
      {
        size = new Size(new_width, height);
        m_scrollable.Height = -1;
      }
      // Size is assigned only when it differs from the current size.
      if(!Size.Equals(size))
        Size = size;

      Resizable = false;
    }

    void RegisterControlEvents()
    {
    }

    void UnRegisterControlEvents()
    {
    }

    void HookListener()
    {
      if (!m_hook)
      {
        m_ncc.DropDownChanged += ViewModelChanged;
        m_hook = true;
      }
    }

    void UnHookListener()
    {
      if (m_hook)
      {
        m_ncc.DropDownChanged -= ViewModelChanged;
        m_hook = false;
      }
    }

    /// <summary>
    /// While an owning view exists, each tick asks it to reposition the popup; without one the
    /// timer is disposed on its first tick.
    /// </summary>
    private void OnDropDownTimer(object sender, EventArgs e)
    {
      if (m_view != null)
      {
        m_view.SetDropDownLocation();
        return;
      }

      DisposeTimer();
    }

    /// <summary>
    /// Re-subscribes to the view model (the constructor unhooked it), clears IsClosing and focuses
    /// the search box so typing filters straight away.
    /// </summary>
    protected override void OnLoadComplete(EventArgs e)
    {
      base.OnLoadComplete(e);
      HookListener();
      RegisterControlEvents();
      IsClosing = false;
      m_search_tb?.Focus();
    }

    protected override void OnUnLoad(EventArgs e)
    {
      UnHookListener();
      UnRegisterControlEvents();
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
      base.OnMouseDown(e);
    }

    /// <summary>
    /// Layout from top to bottom: a row with the search box, which takes the spare width, and its
    /// button, then the scrollable holding the thumbnail view, then the size slider.
    /// </summary>
    private void CreateTable()
    {
      StackLayout st = new StackLayout();
      st.Orientation = Orientation.Vertical;
      st.HorizontalContentAlignment = HorizontalAlignment.Stretch;
      st.VerticalContentAlignment = VerticalAlignment.Top;
      st.Width = 1;

      m_scrollable = new Scrollable();
      m_scrollable.Border = BorderType.None;
      m_scrollable.Content = st;

      // Create the preview pane
      m_thumbview = new Thumbnaillist.ThumbnailViewEx(m_ncc, m_scrollable);
      m_thumbview.Kind = Kind;
      st.Items.Add(new StackLayoutItem(m_thumbview, expand: true));

      m_thumbview.DropDownUI = true;
      m_thumbview.IncludeAssignBys = m_include_assignbys;
      m_thumbview.OnControlClick += ControlClick;
      m_thumbview.OnItemSelection += OnDropDownItemSelection;
      m_thumbview.OnAddItemClick += AddItemClick;
      m_thumbview.OnNewItemImageDrag += ItemImageDrag;
      m_thumbview.Size = new Size(20, 20);
      // Passes the view model's current selection to SelectContentsSelectionOverride.
      m_ncc.SelectContentsSelectionOverride(m_ncc.SelectedCollection);

      m_search_tb = new TextBox();
      m_search_tb.Text = m_search_pattern;
      m_search_tb.TextChanged += SearchTextChanged;
      m_search_tb.KeyDown += SearchKeyDown;

      m_search_button = new Button();
      m_search_button.Width = 28;
      m_search_button.Height = 28;
      MagnifyImage();
      m_search_button.Click += SearchButtonClick;

      m_thumbview.OnAssignByClick += AssignByClick;

      var top_layout = new TableLayout();
      top_layout.Rows.Add(new TableRow(new TableCell(m_search_tb, true), new TableCell(m_search_button)));
      top_layout.Rows.Add(null);

      m_thumb_size_slider = new Panels.ContentEditor.ThumbnailSlider();
      // The range depends on Kind, so environments stop at 25 percent.
      m_thumb_size_slider.SetMinMax(MinSizePercentage, MaxPercentage);
      m_thumb_size_slider.Height = SliderHeight;
      m_thumb_size_slider.Value1 = DropDownSizePercentage();
      m_thumb_size_slider.PropertyChanged += ThumbSizeChanged;

      var layout = new TableLayout();
      layout.Padding = 1;
      layout.Rows.Add(new TableRow(top_layout));
      layout.Rows.Add(m_scrollable);
      layout.Rows.Add(new TableRow(m_thumb_size_slider));

      this.Content = layout;

      // This default background is overwritten below when styling is on.
      m_scrollable.BackgroundColor = SystemColors.ControlBackground;
      // Style it all - request to temporarily consume sizemodel.Panels.BackgroundColor, TextColor, EditTabBacgroundColor etc
      if (m_style_control)
      {
        top_layout.BackgroundColor = RdkUtilities.PanelBackgroundColor();
        m_scrollable.BackgroundColor = RdkUtilities.PanelBackgroundColor();
        m_search_tb.TextColor = RdkUtilities.TextColor();
        m_search_tb.BackgroundColor = RdkUtilities.EditBackgroundColor();
      }
    }

    public void DisplayUI()
    {
      m_thumbview.DisplayUI();
    }

    /// <summary>
    /// Offers name, tags and notes prefixes plus a tips box; the menu opens just below the search
    /// box, and OnContextMenuClosed detaches it once it closes.
    /// </summary>
    public void DisplaySearchModeContextMenu()
    {
      var context_menu = new ContextMenu();
      var cmd = new Command((s, e) => SetNameFilter());
      cmd.MenuText = Localization.LocalizeString("Search names", 1072);
      cmd.Image = Icon.FromResource("RDK.Resources.search_by_name.ico");
      context_menu.Items.Add(cmd);
      var cmd2 = new Command((s, e) => SetTagsFilter());
      cmd2.MenuText = Localization.LocalizeString("Search tags", 1098);
      cmd2.Image = Icon.FromResource("RDK.Resources.search_by_tags.ico");
      context_menu.Items.Add(cmd2);
      var cmd3 = new Command((s, e) => SetNotesFilter());
      cmd3.MenuText = Localization.LocalizeString("Search notes", 1099);
      cmd3.Image = Icon.FromResource("RDK.Resources.search_by_notes.ico");
      context_menu.Items.Add(cmd3);
      var cmd4 = new Command((s, e) => DisplayInfo());
      cmd4.MenuText = Localization.LocalizeString("Search info", 1100);
      cmd4.Image = Icon.FromResource("RDK.Resources.info.ico");
      context_menu.Items.Add(cmd4);
        
      ContextMenu = context_menu;
      ContextMenu.Closed += OnContextMenuClosed;
      ContextMenu.Show(this, new PointF(0, m_search_tb.Height));
    }

    /// <summary>
    /// Setting the text raises SearchTextChanged, which applies the prefix as the pattern and turns
    /// search mode on; the caret is then placed after the prefix so the user types the term.
    /// </summary>
    void SetNameFilter()
    {
      m_search_tb.Focus();
      m_search_tb.Text = Localization.LocalizeString("name: ", 1212);
      m_search_tb.Selection = new Eto.Forms.Range<int>(0, -1);
      m_search_tb.CaretIndex = m_search_tb.Text.Length;
    }

    void SetNotesFilter()
    {
      m_search_tb.Focus();
      m_search_tb.Text = Localization.LocalizeString("notes: ", 1354);
      m_search_tb.Selection = new Eto.Forms.Range<int>(0, -1);
      m_search_tb.CaretIndex = m_search_tb.Text.Length;
    }

    void SetTagsFilter()
    {
      m_search_tb.Focus();
      m_search_tb.Text = Localization.LocalizeString("tags: ", 1356);
      m_search_tb.Selection = new Eto.Forms.Range<int>(0, -1);
      m_search_tb.CaretIndex = m_search_tb.Text.Length;
    }

    /// <summary>
    /// The tips are shown in a modal message box owned by this window's Owner.
    /// </summary>
    void DisplayInfo()
    {
      string title = Localization.LocalizeString("Search tips", 1357);
      string line1 = Localization.LocalizeString("Optionally prefix with 'name:', 'note:' or 'tag:'", 1358);
      string line2 = Localization.LocalizeString("? = match any character", 1364);
      string line3 = Localization.LocalizeString("# = match any digit", 1365);
      string line4 = Localization.LocalizeString("Prefix with ^ to invert the result", 1370);
      string message = line1 + Environment.NewLine + Environment.NewLine + line2 + Environment.NewLine + line3 + Environment.NewLine + line4;
      MessageBox.Show(Owner, message, title, MessageBoxType.Information);
    }

    /// <summary>
    /// Unsubscribes and clears ContextMenu so the next DisplaySearchModeContextMenu call starts
    /// with a fresh menu.
    /// </summary>
    public void OnContextMenuClosed(object sender, EventArgs e)
    {
      if (ContextMenu != null)
      {
        ContextMenu.Closed -= OnContextMenuClosed;
        ContextMenu = null;
      }
    }

    void SearchKeyDown(object sender, Eto.Forms.KeyEventArgs e)
    {
    }

    /// <summary>
    /// Entering search mode shows the prefix menu; leaving it clears the text, which through
    /// SearchTextChanged also clears the view model's pattern.
    /// </summary>
    void SearchButtonClick(object sender, EventArgs e)
    {
      m_search_mode = !m_search_mode;

      if (m_search_mode)
      {
        CloseImage();
        DisplaySearchModeContextMenu();
      }
      else
      {
        MagnifyImage();
        m_search_tb.Text = "";
      }
    }

    /// <summary>
    /// Search mode and the button icon follow the text, so typing enters search mode without the
    /// button and deleting all text leaves it.
    /// </summary>
    void SearchTextChanged(object sender, EventArgs e)
    {
      // As soon as this changes, we can update our filter.
      m_ncc.SetSearchPattern(m_search_tb.Text);

      if (m_search_tb.Text.Equals(String.Empty))
      {
        m_search_mode = false;
        MagnifyImage();
      }
      else
      {
        m_search_mode = true;
        CloseImage();
      }
    }
    /// <summary>
    /// Scrolling re-evaluates which thumbnails are visible and requests previews for them.
    /// </summary>
    void OnThumbnailListScroll(object sender, ScrollEventArgs e)
    {
      UpdateAllPreviewsInVisibleArea();
    }

    private void OnUpdatePreview(object sender, EventArgs e)
    {
      if (m_ncc != null)
      {
        Thumbnaillist.Item item = sender as RDK.Controls.Thumbnaillist.Item;
        UpdatePreviewInVisibleArea(item);
      }
    }

    /// <summary>
    /// The visible rectangle is built in content coordinates from the scroll offset and the
    /// viewport size. A visible item with no image anywhere gets an asynchronous render request;
    /// one whose data already has an image just copies it. A null item, or one outside the view, is
    /// left unchanged.
    /// </summary>
    private void UpdatePreviewInVisibleArea(Thumbnaillist.Item item)
    {
      // Find the visible area relative to the scrollable viewport
      var visibleRect = new Rectangle(
                  m_scrollable.ScrollPosition.X,
                  m_scrollable.ScrollPosition.Y,
                  m_scrollable.ClientSize.Width,
                  m_scrollable.ClientSize.Height
              );

      if (item == null)
        return;

      var itemRect = new Rectangle(item.Bounds);
      if (visibleRect.Intersects(itemRect))
      {
        item.IsHot = true;
        if (item.Previewimage == null && item.InternalThumbData.Image == null)
        {
          Application.Instance.AsyncInvoke(() =>
          {
            if (m_ncc == null)
              return;

            m_ncc.CreateDropDownPreviewImage(item.InternalThumbData);
          });
        }
        else if (item.Previewimage == null && item.InternalThumbData.Image != null)
        {
          item.Previewimage = item.InternalThumbData.Image;
          m_thumbview.UpdatePreview(item.InternalThumbData);
        }
      }
    }

    /// <summary>
    /// Same test as UpdatePreviewInVisibleArea but over every item, and items outside the view are
    /// also marked not hot.
    /// </summary>
    private void UpdateAllPreviewsInVisibleArea()
    {
      // Find the visible area relative to the scrollable viewport
      var visibleRect = new Rectangle(
                  m_scrollable.ScrollPosition.X,
                  m_scrollable.ScrollPosition.Y,
                  m_scrollable.ClientSize.Width,
                  m_scrollable.ClientSize.Height
              );

      if (m_thumbview.Items == null)
        return;

      foreach (Thumbnaillist.Item item in m_thumbview.Items)
      {
        // Check if the thumbnail's position intersects with the visible area
        item.IsHot = false;
        var itemRect = new Rectangle(item.Bounds);
                
        if (visibleRect.Intersects(itemRect))
        {
          item.IsHot = true;
          if (item.Previewimage == null && item.InternalThumbData.Image == null)
          {
            Application.Instance.AsyncInvoke(() =>
            {
              if (m_ncc == null)
                return;

              m_ncc.CreateDropDownPreviewImage(item.InternalThumbData);
            });
          }
          else if (item.Previewimage == null && item.InternalThumbData.Image != null)
          {
            item.Previewimage = item.InternalThumbData.Image;
            m_thumbview.UpdatePreview(item.InternalThumbData);
          }
        }
      }
    }

    /// <summary>
    /// Re-raised with this window as sender; with no subscribers the click is dropped.
    /// </summary>
    void AssignByClick(object sender, Controls.Thumbnaillist.AssignByEventArgs e)
    {
      if (OnAssignBy != null)
        OnAssignBy(this, e);
    }

    void AddItemClick(object sender, Controls.Thumbnaillist.AddItemEventArgs e)
    {
      if (OnAddItem != null)
        OnAddItem(this, e);
    }

    /// <summary>
    /// Raised from OnClosing, so subscribers hear about the close before the base closing logic
    /// runs.
    /// </summary>
    void OnDropDownClose(object sender, EventArgs e)
    {
      if (OnClose == null)
        return;

      OnClose(this, (new EventArgs()));
    }

    void ItemSelection(Controls.Thumbnaillist.SelectionEventArgs e)
    {
      if (OnItemSelection == null)
        return;

      OnItemSelection(this, e);
    }

    /// <summary>
    /// Selections are passed on only while a view model is attached.
    /// </summary>
    void OnDropDownItemSelection(object sender, Controls.Thumbnaillist.SelectionEventArgs e)
    {
      if (m_ncc == null)
        return;

      ItemSelection(e);
    }

    /// <summary>
    /// Dropped when there is no view model or no subscriber.
    /// </summary>
    void ControlClick(object sender, Controls.Thumbnaillist.ControlClickEventArgs e)
    {
      if (m_ncc == null)
        return;

      if (OnControlClick == null)
        return;

      OnControlClick(this, e);
    }

    /// <summary>
    /// Down records the start point, each Drag turns the preview, and Up saves the result. A move
    /// of 20 px right adds 20 × 0.05 = 1.0 radian to the X rotation. The stored point is updated
    /// after every Drag, so each step uses only the change since the previous event.
    /// </summary>
    void ItemImageDrag(object sender, Thumbnaillist.NewItemDragEventArgs e)
    {
      var thumb_data = e.Item?.InternalThumbData;
      if (thumb_data == null || thumb_data.Content == null)
        return;

      if (e.Type == Thumbnaillist.ItemDragType.Down)
      {
        // Arms a one-time preview reset for the first Drag of this press.
        m_rotate_pt = e.Point;
        m_rotate_reset_preview_request = true;
        m_rotate_dragging = false;
      }

      if (e.Type == Thumbnaillist.ItemDragType.Drag)
      {
        PreviewAppearance appearance = thumb_data.PreviewAppearance;

        if (appearance == null)
          return;

        m_rotate_dragging = true;

        // First time only we need to create a new preview appearance. We can't just edit the one that comes from the content.
        if (m_rotate_reset_preview_request)
        {
          m_rotate_reset_preview_request = false;
          m_ncc.ResetDropDownPreviewRequest(thumb_data); // forces appearance recreation
        }

        double dAngle = appearance.RotationX() +  ((e.Point.X - m_rotate_pt.X) * 0.05);
        appearance.SetRotationX(ClampAngle(dAngle)); // rotate in X, yaw
        dAngle = appearance.RotationY() + ((e.Point.Y - m_rotate_pt.Y) *0.05);
        appearance.SetRotationY(ClampAngle(dAngle)); // rotate in Y, pitch

        Rhino.Commands.Result qpRes = Rhino.Commands.Result.Nothing;
        // Rendered at the current drop-down thumb size; the result code comes back through qpRes.
        var b = m_ncc.GenerateQuickContentPreview(thumb_data.Content, true, appearance, default(SceneServerDataUsage), 1, ref qpRes, m_ncc.DropDownThumbWidth, m_ncc.DropDownThumbHeight);
        Bitmap newimage = b.ToEto();

        // Only a successful render replaces the item's image, so a failed step keeps the previous
        // picture.
        if (qpRes == Rhino.Commands.Result.Success)
        {
          e.Item.Image = newimage; // overpainted environments
          thumb_data.Image = newimage;
          m_thumbview.Invalidate();
        }

        m_rotate_pt = e.Point;
      }

      
      if (e.Type == Thumbnaillist.ItemDragType.Up)
      {

        // A press and release with no drag in between saves nothing.
        if (m_rotate_dragging)
        {
          m_rotate_dragging = false;
          m_ncc.SaveMetaData(thumb_data); // save the appearance into persistent content data
          m_ncc.CreateDropDownPreviewImage(thumb_data);

          ObservableCollection<InternalThumbData> collection = m_ncc.Collection;
          // The first item of the main collection has its preview regenerated too when it is the
          // same content.
          if (collection != null && collection.Count > 0 && collection[0].Id == thumb_data.Id)
            m_ncc.CreatePreviewImage(collection[0]); // if the rotated item is the first item in the NCC, update the nc main collection item as well

        }
      }
        
    }

    /// <summary>
    /// Wraps an angle into 0 to 2π, e.g. -0.5 becomes about 5.783 and 7.0 becomes about 0.717;
    /// exactly 2π is kept as is.
    /// </summary>
    private double ClampAngle(double dAngle)
    {
      double pi2 = Math.PI * 2; // 360 degrees in rad
      while (dAngle < 0)
        dAngle += pi2;
      while (dAngle > pi2)
        dAngle -= pi2;

      return dAngle;
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
      // While the search box has focus, keys are kept from the base handling so they go to the
      // text.
      if (m_search_tb.HasFocus) // ignore key selection
        return;
      base.OnKeyDown(e);

    }

    /// <summary>
    /// Letter keys select the next item whose name starts with that letter. Example with Apple,
    /// Avocado and Banana: the first 'a' selects Apple; a second 'a' passes Apple as the last
    /// selection, sets cycle to false, and selects Avocado. The match is case-insensitive, and the
    /// list scrolls so the item's top is in view.
    /// </summary>
    protected override void OnKeyUp(KeyEventArgs e)
    {
      if (m_search_tb.HasFocus) // ignore key selection
        return;

      if (e.IsChar)
      {
        var character = e.KeyChar.ToString();
        int ID = 0;
        // cycle is true when the previous pick starts with the same letter, so earlier matches are
        // skipped until that previous item is passed.
        bool cycle = m_last_selected_content != null && m_last_selected_content.Name.ToLower().StartsWith(character.ToLower());

        foreach (Thumbnaillist.NewItemEx item in m_thumbview.Items)
        {
          ID++;

          var data = item.InternalThumbData;
          if (data != null && data.Name != null)
          {
            if (data.Name.ToLower().StartsWith(character.ToLower()))
            {
              if (m_last_selected_content != null && m_last_selected_content.Id == data.Content.Id)
              {
                cycle = false;
                continue;
              }
              else if (!cycle)
              {
                Rhino.Render.RenderContentCollection coll = new Rhino.Render.RenderContentCollection();
                coll.Append(data.Content);
                Thumbnaillist.SelectionEventArgs args = new Thumbnaillist.SelectionEventArgs();
                args.CloseDropDown = false;
                args.Collection = coll;
                // Without subscribers nothing is selected or scrolled.
                if (OnItemSelection == null)
                  return;

                OnItemSelection(this, args);

                item.Selected = true;
                item.InternalThumbData.Selected = true;
                m_thumbview.UpdateSelection();
                m_scrollable.ScrollPosition = new Point(0, item.Rect.Top);
                m_last_selected_content = data.Content; // try same letter if string is re-hit
                Invalidate();
                return;
              }
            }
          }
          continue;
        }
      }
    }


    /// <summary>
    /// Stops DD update timer and timed previews generation
    /// </summary>
    void DisposeTimer()
    {
      if(m_dropdown_timer != null)
      {
        m_dropdown_timer.Stop();
        m_dropdown_timer.Elapsed -= OnDropDownTimer;
        m_dropdown_timer.Dispose();
        m_dropdown_timer = null;
      }

      if (m_thumbview != null)
        m_thumbview.StopPreviewTimer();
    }

    protected override void OnClosing(CancelEventArgs e)
    {
      // Timers stop and IsClosing is set first so a queued resize or OnLostFocus does nothing
      // while the window tears down.
      DisposeTimer();
      IsClosing = true;

      if (m_thumb_size_slider != null)
        m_thumb_size_slider.PropertyChanged -= ThumbSizeChanged;

      UnHookListener();
      OnDropDownClose(this, new EventArgs());
      base.OnClosing(e);
    }

    protected override void OnClosed(EventArgs e)
    {
      DisposeTimer();
      base.OnClosed(e);
    }

    protected override void OnLostFocus(EventArgs e)
    {
      base.OnLostFocus(e);
      // Clicking outside the popup takes focus away and so dismisses it.
      if (!IsClosing)
        Close();
    }

    public event ItemSelectionHandler OnItemSelection;
    public event OnAddItemHandler OnAddItem;
    public event OnControlClickHandler OnControlClick;
    public event OnAssignByHandler OnAssignBy;
    public event OnCloseHandler OnClose;

    protected override void OnSizeChanged(EventArgs e)
    {
        base.OnSizeChanged(e);
    }

    /// <summary>
    /// Set in OnClosing and cleared in OnLoadComplete; read by OnLostFocus and the deferred resize.
    /// </summary>
    public bool IsClosing { get; private set; }

    public string SearchPattern
    {
      set
      {
        // Assigning the text raises SearchTextChanged, which passes the pattern to the view model
        // and sets search mode; the text is then selected and the caret moved to its end.
        m_search_pattern = value;
        if (m_search_tb != null)
        {
          m_search_tb.Text = m_search_pattern;

          m_search_tb.Selection = new Eto.Forms.Range<int>(0, -1);
          m_search_tb.CaretIndex = m_search_tb.Text.Length;
        }
      }
    }

    public bool SearchMode
    {
      get { return m_search_mode; }
      set
      {
        // Only the flag and the button icon change; the search text is left alone.
        m_search_mode = value;
        if (m_search_mode)
          CloseImage();
        else
          MagnifyImage();
      }
    }

    public AssignBys AssignBy
    {
      get { return m_assignBy; }
      set
      {
        m_assignBy = value;
      }
    }

    /// <summary>
    /// Must be set before CalculateAndSetHeight so the screen and the space below the anchor are
    /// measured from the right place.
    /// </summary>
    public PointF Point
    {
      get { return m_point; }
      set { m_point = value; }
    }

    public Scrollable Scrollable
    {
      get{return m_scrollable;}
    }

    public Thumbnaillist.ThumbnailViewEx ThumbDropDownList
    {
      get { return m_thumbview; }
    }

  }
}
