using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Runtime.CompilerServices;
using Eto.Forms;
using Rhino.Render;
using static Rhino.Render.Utilities;
using Rhino.Commands;
using static Rhino.UI.Controls.DataSource;
using EventArgs = System.EventArgs;
using RDK.DragDrop;
using RDK.DataSources;
using RDK.Panels.ContentNewExistingBrowser;
using Rhino.Render.DataSources;
using Rhino.UI;
using Rhino.UI.Controls;

namespace RDK.Controls.ThumbnailUI
{
  using RenderContent = Rhino.Render.RenderContent;
  /// <summary>
  /// Derives from GenericController, whose GetData, Commit, NewUndoHelper and DataChanged members
  /// are the only route this class uses to reach document data; the attribute fixes the type's
  /// GUID.
  /// </summary>
  [Guid("8941FBC8-5F5E-4792-9EF5-3E3A3876F255")]
  class RdkThumbnaillistViewModel : GenericController
  {
    /// <summary>
    /// Raised only through OnPropertyChanged, with either a member name or a fixed string such as
    /// "Selection", "MarkItemsDirty" or "CollectionForExistingPageSearch", which a listener has to
    /// match exactly.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    private string m_type;
    /// <summary>
    /// Top-level thumbnails only; children hang off each item's Children list. DisplayData and
    /// ReOrderContents replace the whole instance while events are unhooked, so
    /// RegisterControlEvents then attaches CollectionChanged to the new instance.
    /// </summary>
    private ObservableCollection<InternalThumbData> m_collection;

    /// <summary>
    /// Reads the percentage from the preview settings provider and returns 0 when that provider is
    /// unavailable.
    /// </summary>
    public int GetSizePercentage()
    {
      PreviewSettings preview_settings = PreviewSettingsReader;
      if (null == preview_settings)
        return 0;
      return preview_settings.GetSizePercentage();
    }

    /// <summary>
    /// Returns false without committing when no writable preview settings exist; otherwise it
    /// returns the setter's result after the commit.
    /// </summary>
    public bool SetSizePercentage(int percent)
    {
      PreviewSettings preview_settings = PreviewSettingsWriter;
      if (null == preview_settings)
        return false;
      bool rc = preview_settings.SetSizePercentage(percent);
      // Events stay hooked here, unlike in SetPreviewSettings, so any PreviewSettings notification
      // this commit produces reaches OnDataChanged and reloads the settings.
      Commit(DataSource.ProviderIds.PreviewSettings);
      return rc;
    }

    private Sizes m_size;
    private Modes m_mode;
    private Shapes m_shape;
    private bool m_show_units;
    private bool m_show_labels;
    /// <summary>
    /// Thumbnail height in pixels before screen scaling; GetPreviewSettings sets it from
    /// ScalePercentage.
    /// </summary>
    private int m_thumb_heigth;
    private int m_thumb_width;
    /// <summary>
    /// Width used in place of ThumbWidth for environments in List mode; only the property setter
    /// assigns it.
    /// </summary>
    private int m_thumb_width_environment_grid;
    private ContentHash m_tree_view_preview_hash;
    private InternalThumbData m_preview_thumb_data;
    private InternalThumbData m_content_to_update;
    private InternalThumbData m_inuse_marker_state_to_update;
    /// <summary>
    /// Replaced by SelectData with whatever object the selection reader returns, which can be null.
    /// </summary>
    private RenderContentCollection m_selected_contents;
    private readonly RenderContentCollection m_tree_view_selected_contents;
    /// <summary>
    /// Flag, not a counter: any RegisterControlEvents call re-attaches the handlers, even one
    /// nested inside an outer unhook/rehook bracket.
    /// </summary>
    private bool m_hook;
    /// <summary>
    /// While true, preview requests only mark items IsDirty and render nothing.
    /// </summary>
    private bool m_hidden;
    /// <summary>
    /// Gates the lazy loading of Kind from the content editor settings.
    /// </summary>
    private bool m_has_editor;
    /// <summary>
    /// RenderContentKind.None means the kind has not been loaded yet; see Kind.
    /// </summary>
    RenderContentKind m_kind;

    FilterContentByUsage m_filter;
    string m_search_pattern;
    /// <summary>
    /// Counts of visible and hidden top-level items, recomputed by InternalFilterContents and
    /// adjusted one by one in AddContentData and Remove.
    /// </summary>
    int m_shown_contents;
    int m_filtered_contents;

    /// <summary>
    /// When null, FilterContent lets every content through.
    /// </summary>
    private IContentBrowser m_content_browser;
    /// <summary>
    /// A one-shot timer that merges bursts of database events into one Collection notification; it
    /// is null after disposal.
    /// </summary>
    private UITimer m_ui_update_timer;
    /// <summary>
    /// Provider id passed in by the constructor and used only by the selection reader; the
    /// selection writer uses ProviderIds.ContentSelection instead.
    /// </summary>
    private Guid m_content_selection_uuid;

    public IContentBrowser ContentBrowser
    {
      set { m_content_browser = value; }
    }

    private float m_screen_scale = 1.0f;

    /// <summary>
    /// Multiplies pixel sizes in the two Generate methods and is clamped to at least 1; for example
    /// 1.5 turns a 114 px request into 171 px, while 0.5 is stored as 1.
    /// </summary>
    public float ScreenScale
    {
      set
      {
        m_screen_scale = value;
        if (m_screen_scale < 1.0f)
          m_screen_scale = 1.0f;
      }
    }


    private readonly bool m_editor_available = true;

    public int ThumbWidthEnvironmentGrid
    {
      get => m_thumb_width_environment_grid;
      set {
        if (m_thumb_width_environment_grid != value)
        {
          m_thumb_width_environment_grid = value;
        }
      }
    }

    /// <summary>
    /// When false, GenerateRendercontentPreview returns null, and GenerateQuickContentPreview
    /// renders only when forced.
    /// </summary>
    public bool CreatePreviews { get; set; } = true;

    public int FilterContentAmount => m_filtered_contents;

    public bool EditorAvailable => m_editor_available;

    public int ShownContentAmount => m_shown_contents;

    /// <summary>
    /// Setting this does not refilter; FilterContents must follow, and CheckFilterAndSearchPattern
    /// overwrites the value from the display collection.
    /// </summary>
    public string SearchPattern 
    {
      get => m_search_pattern;
      set
      {
        m_search_pattern = value;
      }
    }

    public FilterContentByUsage Filter
    {
      get => m_filter;
      set
      {
        m_filter = value;
      }
    }

    /// <summary>
    /// This setter and the other plain setters below only store the value without raising
    /// PropertyChanged; GetPreviewSettings raises one notification after setting them together.
    /// </summary>
    public int ThumbWidth
    {
      get => m_thumb_width;
      set {
        if (m_thumb_width != value)
        {
          m_thumb_width = value;
        }
      }
    }
    public int ThumbHeigth
    {
      get => m_thumb_heigth;
      set {
        if (m_thumb_heigth != value)
        {
          m_thumb_heigth = value;
        }
      }
    }
    public Sizes Size
    {
      get => m_size;
      set {
        if (m_size != value)
        {
          m_size = value;
        }
      }
    }

    public Modes Mode
    {
      get => m_mode;
      set {
        if (m_mode != value)
        {
          m_mode = value;
        }
      }
    }

    public bool ShowUnits
    {
      get => m_show_units;
      set
      {
        if (m_show_units != value)
        {
          m_show_units = value;
        }
      }
    }

    public bool HasEditor
    {
      get => m_has_editor;
      set {
        if (m_has_editor != value)
        {
          m_has_editor = value;
        }
      }
    }

    public bool ShowLabels
    {
      get => m_show_labels;
      set
      {
        if (m_show_labels != value)
        {
          m_show_labels = value;
        }
      }
    }

    public Guid EditorId
    {
      get
      {
        ContentEditorSettings editor = ContentEditorSettingsReader;
        if (null == editor)
          return Guid.Empty;
        return editor.EditorId();
      }
    }

    /// <summary>
    /// With an editor, the first read loads the kind from ContentEditorSettings and, as a side
    /// effect, sets Shape: Sphere for environments and Circle for everything else. Later reads
    /// return the cached value. If the settings are missing, it returns None and tries again next
    /// time.
    /// </summary>
    public RenderContentKind Kind
    {
      get
      {
        if (m_has_editor)
        {
          if (m_kind == RenderContentKind.None)
          {
            ContentEditorSettings editor = ContentEditorSettingsReader;
            if (null == editor)
              return RenderContentKind.None;
            m_kind = editor.Kind();
            if (m_kind == RenderContentKind.Environment)
            {
              Shape = Shapes.Sphere;
            }
            else
            {
              Shape = Shapes.Circle;
            }
          }
          return m_kind;
        }
        else
        {
          // Without an editor, the value is whatever the setter last stored, and Shape is left
          // alone.
          return m_kind;
        }
      }
      set { m_kind = value; }
    }
    public Shapes Shape
    {
      get => m_shape;
      set
      {
        m_shape = value;
      }
    }

    /// <summary>
    /// The collection cached by the last SelectData call.
    /// </summary>
    public RenderContentCollection SelectedCollection => m_selected_contents;

    /// <summary>
    /// Fetches the selection afresh from its provider on every read instead of returning the cached
    /// copy.
    /// </summary>
    public RenderContentCollection GetSelectionDirectlyFromDataSource => RenderContentCollectionSelectionReader;

    public RenderContentCollection TreeViewSelectedCollection => m_tree_view_selected_contents;

    /// <summary>
    /// The reference changes whenever DisplayData or ReOrderContents rebuilds the list, so
    /// listeners must read it again after a Collection notification.
    /// </summary>
    public ObservableCollection<InternalThumbData> Collection => m_collection;

    public ContentHash TreeViewPreviewHash
    {
      get => m_tree_view_preview_hash;
      set => m_tree_view_preview_hash = value;
    }
    /// <summary>
    /// Every assignment notifies, even when the same item is assigned again; CreatePreviewImage and
    /// ContentPreviewRenderForContent use it to push one refreshed image.
    /// </summary>
    public InternalThumbData PreviewInternalThumbData
    {
      get => m_preview_thumb_data;
      set {
        m_preview_thumb_data = value;
        OnPropertyChanged();
      }
    }

    /// <summary>
    /// Set by StartUiUpdateTimer and cleared once the timer tick has announced it.
    /// </summary>
    private RenderContent attached_content;
    public RenderContent AttachedContent => attached_content;

    /// <summary>
    /// Assigning an item announces that its labels or data changed; UpdateInternalThumbnailData
    /// uses it.
    /// </summary>
    public InternalThumbData UpdateContent
    {
      get => m_content_to_update;
      set {
        m_content_to_update = value;
        OnPropertyChanged();
      }
    }
    /// <summary>
    /// UpdateInUseMarkers announces this once after refreshing every item's InUse flag; the stored
    /// item itself is not changed there.
    /// </summary>
    public InternalThumbData InUseMarkerStateContent
    {
      get => m_inuse_marker_state_to_update;
      set {
        m_inuse_marker_state_to_update = value;
        OnPropertyChanged();
      }
    }
    /// <summary>
    /// Returns null when the drag-drop provider is missing or has another type.
    /// </summary>
    public DragDropDataCollection DragDropDataCollection
    {
      get
      {
        object data = GetData(ProviderIds.DragDropTopLevel);
        if (data is DragDrop.DragDrop dd_provider)
          return dd_provider.GetDragDataCollection();
        return null;
      }
    }
    /// <summary>
    /// Reader and Writer pairs differ in the second GetData argument, which requests write access;
    /// every Writer use in this class is followed by a Commit with the matching provider id.
    /// </summary>
    public DragDrop.DragDrop DragDropRead => GetData(ProviderIds.DragDropTopLevel) as DragDrop.DragDrop;
    public DragDrop.DragDrop DragDropWrite => GetData(ProviderIds.DragDropTopLevel, true) as DragDrop.DragDrop;
    public TinyIcons TinyIconsReader => GetData(ProviderIds.TinyIcons) as TinyIcons;
    public RenderContentCollection RenderContentCollectionReader => GetData(ProviderIds.ContentDisplayCollection, false, false) as RenderContentCollection;
    public RenderContentCollection RenderContentCollectionWriter => GetData(ProviderIds.ContentDisplayCollection, true) as RenderContentCollection;
    /// <summary>
    /// Unlike the other readers, this one uses the selection provider id given to the constructor.
    /// </summary>
    public RenderContentCollection RenderContentCollectionSelectionReader => GetData(m_content_selection_uuid, false, false) as RenderContentCollection;
    public RenderContentCollection RenderContentCollectionSelectionWriter => GetData(ProviderIds.ContentSelection, true, false) as RenderContentCollection;
    public RdkContentLookup RenderContentLookupReader => GetData(ProviderIds.ContentLookup, false, false) as RdkContentLookup;
    public RdkContentLookup RenderContentLookupWriter => GetData(ProviderIds.ContentLookup, true) as RdkContentLookup;
    public LinearWorkflow RenderContentLinearWorkflowReader => GetData(ProviderIds.LinearWorkflow)as LinearWorkflow;
    public PreviewSettings PreviewSettingsReader => GetData(ProviderIds.PreviewSettings) as PreviewSettings;
    public PreviewSettings PreviewSettingsWriter => GetData(ProviderIds.PreviewSettings, true) as PreviewSettings;
    public ContentPreviewRendered ContentPreviewRenderedReader => GetData(ProviderIds.ContentPreviewRendered) as ContentPreviewRendered;
    public ContentEditorSettings ContentEditorSettingsReader => GetData(ProviderIds.ContentEditorSettings) as ContentEditorSettings;
    public ContentEditorSettings ContentEditorSettingsWriter => GetData(ProviderIds.ContentEditorSettings, true) as ContentEditorSettings;
    /// <summary>
    /// Raises PropertyChanged only when the value actually changes.
    /// </summary>
    public string Type
    {
      get => m_type;
      set {
        if (value != m_type)
        {
          m_type = value;
          OnPropertyChanged();
        }
      }
    }

    /// <summary>
    /// Hooking events comes last, because RegisterControlEvents subscribes to m_collection, which
    /// must exist by then.
    /// </summary>
    public RdkThumbnaillistViewModel(Guid sel_id)
    {
      m_content_selection_uuid = sel_id;
      m_collection = new ObservableCollection<InternalThumbData>();
      m_selected_contents = new RenderContentCollection();
      m_tree_view_selected_contents = new RenderContentCollection();
      m_search_pattern = "";
      m_has_editor = true;
      m_screen_scale = 1.0f;
      // An interval of 0.01 s is enough to merge events raised during one burst of database
      // changes.
      m_ui_update_timer = new UITimer {Interval = 0.01}; //Interval is in seconds
      m_ui_update_timer.Elapsed += OnUiUpdateTimer;

      RegisterControlEvents();
    }

    private bool _disposed;
    
    /// <summary>
    /// Repeated calls do nothing. The timer goes first so that no tick can run after the thumbnail
    /// items have been disposed.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (_disposed)
        return;
      DisposeTimer();
      ThumbDataCollection.DisposeAndClear(m_collection);
      _disposed = true;
      base.Dispose(disposing);
    }

    void DisposeTimer()
    {
      if (null != m_ui_update_timer)
      {
        m_ui_update_timer.Stop();
        m_ui_update_timer.Elapsed -= OnUiUpdateTimer;
        m_ui_update_timer.Dispose();
        m_ui_update_timer = null;
      }
    }
    /// <summary>
    /// Each call stops and restarts the 0.01 s interval, so a burst of calls produces one tick
    /// after the last one. Passing null, or omitting the content, clears any content still waiting
    /// to be announced.
    /// </summary>
    void StartUiUpdateTimer(RenderContent renderContent = null)
    {
      attached_content = renderContent;
      if (m_ui_update_timer.Started)
      {
        m_ui_update_timer.Stop();
      }
      m_ui_update_timer.Start();
    }

    /// <summary>
    /// Stops the timer so each start produces exactly one tick, then announces the collection and,
    /// if one is waiting, the attached content.
    /// </summary>
    void OnUiUpdateTimer(object sender, EventArgs e)
    {
      m_ui_update_timer.Stop();
      OnPropertyChanged(nameof(Collection));
      if (null != attached_content)
      {
        OnPropertyChanged(nameof(AttachedContent));
        attached_content = null;
      }
    }
    /**
          <summary>
            Called by the thumbnail list UI control to indicate that some dragged data has been dropped.
          </summary>
          <param name="collection">The dropped data.</param>
          <param name="before">Where in the list it was dropped.</param>
          <param name="op">The operation to perform - Copy/Move/Ghost</param>
     */
    public bool DropContents(DragDropDataCollection collection, RenderContent before, DragDrop.DragDrop.DragOperation op)
    {
      // The whole drop runs inside one undo record. The drag-drop provider receives the data
      // together with the insertion point and operation, the change is committed, and then
      // ReOrderContents sorts the list by the resulting metadata order.
      bool rc = false;
      using (NewUndoHelper(Rhino.UI.Localization.LocalizeString("Content dropped", 782)))
      {
        // A null target becomes IntPtr.Zero, which is handed to the provider as "no item to insert
        // before".
        IntPtr before_ptr = (null == before) ? IntPtr.Zero : before.CppPointer;
        DragDrop.DragDrop dd_provider = GetData(ProviderIds.DragDropTopLevel, true) as DragDrop.DragDrop;
        rc = dd_provider.SetDragDataCollection(collection, before_ptr, op);
        Commit(ProviderIds.DragDropTopLevel);
        ReOrderContents();
      }
      return rc;
    }

    /**
      <summary>
        Gets the user's choice of layout for the various contnt editor UIs.
      </summary>
    */
    public ContentEditorSettings.Layouts Layout()
    {
      // Falls back to the vertical layout when no editor settings are available.
      ContentEditorSettings editor = ContentEditorSettingsReader;
      if (null != editor)
        return editor.Layout();
      return ContentEditorSettings.Layouts.Vertical;
    }
    /**
      <summary>
        Gets the splitter position for a given splitter.
      </summary>
      <param name="splitter">The splitter.</param>
     */
    public int SplitterPos(ContentEditorSettings.Splitters splitter)
    {
      // Falls back to 50, the middle of the 0-100 scale, when no editor settings are available.
      ContentEditorSettings editor = ContentEditorSettingsReader;
      if (null != editor)
        return editor.SplitterPos(splitter);
      return 50;
    }
    /**
      <summary>
        Sets the splitter position for a given splitter.
      </summary>
      <param name="splitter">The splitter.</param>
      <param name="pos">THe position in the current scale (0-100).</param>
    */
    public void SetSplitterPos(ContentEditorSettings.Splitters splitter, int pos)
    {
      // Nothing is committed when the writable settings are unavailable.
      ContentEditorSettings editor = ContentEditorSettingsWriter;
      if (null == editor)
        return;
      editor.SetSplitterPos(splitter, pos);
      Commit(ProviderIds.ContentEditorSettings);
    }
    /**
      <summary>
        We need this to call it manually after a drag&drop happens, because it only happens once and
        after that the event isn't fired anymore. After a filter change and a data change event we
        need to suspend the control's own event triggers, because they would fire twice, since we
        are calling them manually within the new collection triggers.
        I do not know WHY it doesn't call it anymore, the rest of the code is bog standard...
      <summary>
     */
    public void SaveMetaData()
    {
      // put a bracket manually, in case the suspend/resume didn't work!
      UnRegisterControlEvents();
      // Replaces the stored metadata with one entry per top-level item that has a
      // PreviewAppearance, in current list order. DisplayData and ReOrderContents later read that
      // order back. Items without an appearance lose their stored entry.
      try
      {
        PreviewSettings preview_settings = PreviewSettingsWriter;
        if (null != preview_settings)
        {
          preview_settings.ClearMetaData();
          using (MetaDataProxy md = new MetaDataProxy())
          {
            // One proxy is reused for every item; its content instance id is overwritten before
            // each AddMetaData call.
            foreach (InternalThumbData data in m_collection)
            {
              if (null != md && null != data.PreviewAppearance)
              {
                md.SetContentInstanceId(data.Id);
                data.PreviewAppearance.ToMetaData(md);
                preview_settings.AddMetaData(md);
              }
            }
            // Committed once after the whole list has been written, and only when a writable
            // preview settings provider exists.
            Commit(ProviderIds.PreviewSettings);
          }
        }
      }
      finally
      {
        RegisterControlEvents();
      }
    }

    /// <summary>
    /// Writes Mode and Size back to the settings; thumbnail dimensions are not written here.
    /// </summary>
    public void SetPreviewSettings()
    {
      UnRegisterControlEvents(); // This prevents a double get from happening when the get block issues the preview settings event
      try
      {
        PreviewSettings preview_settings = PreviewSettingsWriter;
        if (null != preview_settings)
        {
          preview_settings.SetMode(Mode);
          preview_settings.SetSize(Size);
          Commit(ProviderIds.PreviewSettings);
        }
      }
      finally
      {
        RegisterControlEvents();
      }
    }

    // Very high percentage looks bad if not huge display resolution
    internal int ScalePercentage(int percent)
    {
      // Maps the 0-100 slider to a pixel size on a curve that rises faster at the top. For
      // example, 0 gives 0.06^1.9 ≈ 0.0048, and 300 × that is truncated to 1, so 26; 50 gives
      // 0.53^1.9 ≈ 0.299, so 25 + 89 = 114; 100 gives 25 + 300 = 325.
      double percent_fraction = (double)percent / 100.0;
      double percent_scale = ((percent_fraction * 0.94) + 0.06);
      percent_scale = System.Math.Pow(percent_scale, 1.9);
      return 25 + (int)(300 * percent_scale);
    }

    /// <summary>
    /// Width and height both come from the same percentage, so thumbnails stay square unless a
    /// render call widens them. Exceptions are swallowed, and the early return on missing settings
    /// still re-hooks events through finally.
    /// </summary>
    public void GetPreviewSettings()
    {
      UnRegisterControlEvents(); // This prevents a double get from happening and ensures the call to create preview images doesn't lock since the view is not ready until this function is complete.
      try
      {
        PreviewSettings preview_settings = PreviewSettingsReader;
        if (null == preview_settings)
          return;
        Mode = preview_settings.Mode();
        Size = preview_settings.Size();
        int percent = preview_settings.GetSizePercentage();
        ThumbWidth = ScalePercentage(percent);
        ThumbHeigth = ScalePercentage(percent);
        ShowUnits = preview_settings.ShowUnits();
        ShowLabels = preview_settings.ShowLabels();
        // The notification name is the method name "GetPreviewSettings", which listeners use as a
        // signal that settings were reloaded.
        OnPropertyChanged(nameof(GetPreviewSettings));
      }
      catch
      {
      }
      finally
      {
        RegisterControlEvents();
      }
    }

    /// <summary>
    /// Recomputes visibility and the two counters for top-level items only; children are neither
    /// filtered nor counted here.
    /// </summary>
    void InternalFilterContents()
    {
      m_shown_contents = 0;
      m_filtered_contents = 0;
      foreach (InternalThumbData data in m_collection)
      {
        data.SetHidden(m_filter, m_search_pattern);
        if (data.Hidden)
          ++m_filtered_contents;
        else
          ++m_shown_contents;
      }
    }

    public void FilterContents()
    {
      InternalFilterContents();
      OnPropertyChanged(nameof(Filter));// update the Filter message box at the bottom of the UI
      OnPropertyChanged(nameof(Collection));// Rebind the observable collection
    }

    /// <summary>
    /// Same as FilterContents, but the collection notification uses a separate name so a search
    /// page can rebind on its own.
    /// </summary>
    public void FilterContentsForExistingPageSearch()
    {
      InternalFilterContents();
      OnPropertyChanged(nameof(Filter));// update the Filter message box at the bottom of the UI
      OnPropertyChanged("CollectionForExistingPageSearch");// Rebind the observable collection
    }

    /// <summary>
    /// Moves items named in the metadata to the front in metadata order and keeps the rest in their
    /// existing relative order. For example, [A,B,C] with metadata [C,A] becomes [C,A,B]. An id
    /// repeated in the metadata is moved once, because its first match has already left
    /// m_collection. Exceptions are swallowed.
    /// </summary>
    public void ReOrderContents()
    {
      UnRegisterControlEvents();
      try
      {
        RenderContentCollection collection = RenderContentCollectionReader;
        if (null == collection)
          return;
        PreviewSettings preview_settings = PreviewSettingsReader;
        if (null == preview_settings)
          return;
        ObservableCollection<InternalThumbData> new_data_collection = new ObservableCollection<InternalThumbData>();
        preview_settings.ResetMetaDataIterator();
        MetaData md = preview_settings.NextMetaData();
        while (null != md)
        {
          Guid id = md.ContentInstanceId();

          // In Tree mode the lookup also searches children, matching
          // ContentNeedsPreviewThumbnail's include-children argument.
          InternalThumbData data = GetInternalThumbDataFromCollection(id, Mode == Modes.Tree);
          {
            if (null != data)
            {
              if (ContentNeedsPreviewThumbnail(data.Content, Mode == Modes.Tree))
              {
                new_data_collection.Add(data);
                m_collection.Remove(data);
              }
            }
          }
          md = preview_settings.NextMetaData();
        }
        // Add the remainders... might not contain any material which was properly attached to a swatch object!
        foreach (InternalThumbData data in m_collection)
        {
          new_data_collection.Add(data);
        }
        // Items are moved, not copied or disposed, so every item ends up in the new list.
        m_collection = new_data_collection;
        OnPropertyChanged(nameof(Collection));// Rebind the observable collection
      }
      catch { }
      finally
      {
        RegisterControlEvents();
      }
    }

    /// <summary>
    /// Rebuilds the list from the display collection. The old items are disposed, contents that
    /// need a thumbnail and that the browser allows are gathered, those named in the metadata are
    /// added in metadata order, and the rest follow. Exceptions are swallowed, and events are
    /// re-hooked in every case.
    /// </summary>
    public void DisplayData(bool OrderChanged = false)
    {
      UnRegisterControlEvents();
      try
      {
        RenderContentCollection collection = RenderContentCollectionReader;
        if (null == collection)
          return;
        PreviewSettings preview_settings = PreviewSettingsReader;
        if (null == preview_settings)
          return;
        Dictionary<Guid, RenderContent> remainingContents = new Dictionary<Guid, RenderContent>();
        ThumbDataCollection.DisposeAndClear(m_collection);
        m_collection = new ObservableCollection<InternalThumbData>();
        m_shown_contents = 0;
        m_filtered_contents = 0;
        // Runs before any item is added, so AddContentData's SetHidden uses the current filter and
        // search pattern.
        bool update_selection = CheckFilterAndSearchPattern(collection);
        foreach (var content in collection)
        {
          if (ContentNeedsPreviewThumbnail(content, Mode == Modes.Tree) && FilterContent(content))
          {
            remainingContents.Add(content.Id, content);
          }
        }
        preview_settings.ResetMetaDataIterator();
        MetaData md = preview_settings.NextMetaData();
        while (null != md)
        {
          Guid id = md.ContentInstanceId();
          // Must copy exactly once to handle duplicate IDs and also the case
          // where there's nothing in the color cache but there is in the settings
          remainingContents.TryGetValue(id, out var content);
          if (null != content && ContentNeedsPreviewThumbnail(content, Mode == Modes.Tree))
          {
            AddContentRecursive(content);
            remainingContents.Remove(id);
          }
          md = preview_settings.NextMetaData();
        }
        //Add the remainders... might not contain any material which was properly attached to a swatch object!
        foreach (KeyValuePair<Guid, RenderContent> pair in remainingContents)
        {
          RenderContent content = pair.Value;
          AddContentRecursive(content);
        }

        // In Tree mode the rebuilt list is announced only when the caller reports an order change,
        // as the PreviewSettings Order event does.
        if (Mode != Modes.Tree)
        {
          OnPropertyChanged(nameof(Collection));// Rebind the observable collection
        }
        else if ((Mode == Modes.Tree) && OrderChanged)
        {
          OnPropertyChanged(nameof(Collection));// Rebind the observable collection
        }
        // When the filter or search changed, items that are now hidden are dropped from the
        // selection and the filter counter display is refreshed.
        if (update_selection)
        {
          CheckSelectionDueToFilterChange();
          OnPropertyChanged(nameof(Filter));// update the Filter message box at the bottom of the UI
        }
      }
      catch { }
      finally
      {
        RegisterControlEvents();
      }
    }

    /// <summary>
    /// Copies the filter and search pattern from the display collection and reports whether
    /// visibility must be recomputed. A null pattern becomes empty, so null and "" count as equal.
    /// CurrentlyInUse always reports true, because use counts can change while the filter stays the
    /// same.
    /// </summary>
    bool CheckFilterAndSearchPattern(RenderContentCollection collection)
    {
      bool update_selection = false;
      FilterContentByUsage filter = collection.GetFilterContentByUsage();
      if (filter != m_filter)
      {
        m_filter = filter;
        update_selection = true;
      }
      string search = collection.GetSearchPattern();
      if (search == null)
        search = String.Empty;
      if (!m_search_pattern.Equals(search))
      {
        m_search_pattern = search;
        update_selection = true;
      }
      if (m_filter == Rhino.Render.FilterContentByUsage.CurrentlyInUse)
        update_selection = true;
      return update_selection;
    }

    /// <summary>
    /// Only asks the content browser whether the content's factory may be listed; without a browser
    /// everything passes.
    /// </summary>
    bool FilterContent(RenderContent content)
    {
      var contentBrowser = m_content_browser;
      if (null == contentBrowser)
        return true;

      if (!contentBrowser.FactoryCanBeListed(content.Factory()))
        return false;
      return true;
    }

    /// <summary>
    /// Caches the selection reader's collection and raises "Selection". Exceptions are swallowed.
    /// </summary>
    public void SelectData()
    {
      UnRegisterControlEvents();
      try
      {
        RenderContentCollection provider = RenderContentCollectionSelectionReader;
        m_selected_contents = provider;
        OnPropertyChanged("Selection");
      }
      catch
      {
      }
      finally
      {
        RegisterControlEvents();
      }
    }
    /*
      HashData is used to check, if we have to update a preview because the content's hash changed.
      If the content hash is the same as before, we can reuse the existing preview and don't have
      to update it. The timer to check for a hash update was removed, in favor for the async mode,
      meaning, the ContentPreviewRendered event.
    */
    public void ResetPreviewRequest(InternalThumbData thumb_data)
    {
      // Does nothing until CreatePreviewImage has given the item a hash.
      if (thumb_data.Hash != null)
        thumb_data.Hash.DisposePreviewData();
    }

    /// <summary>
    /// Replaces the whole selection with the UI's collection. The commit happens even when no
    /// writable selection exists.
    /// </summary>
    public void  SelectContents(RenderContentCollection ui_selectedContent)
    {
      RenderContentCollection selection = RenderContentCollectionSelectionWriter;
      if (null != selection)
      {
        selection.Clear();
        selection.Add(ui_selectedContent);
      }
      Commit(ProviderIds.ContentSelection);
    }

    /// <summary>
    /// Keeps only top-level items that are both selected and still visible, then replaces the
    /// provider's selection with them.
    /// </summary>
    void CheckSelectionDueToFilterChange()
    {
      using (var selectedContent = new RenderContentCollection())
      {
        for (int index = 0; index < m_collection.Count; index++)
        {
          if (m_collection[index].Selected && !m_collection[index].Hidden)
            selectedContent.Append(m_collection[index].Content);
        }
        RenderContentCollection selection = RenderContentCollectionSelectionWriter;
        selection.Clear();
        selection.Add(selectedContent);
        Commit(ProviderIds.ContentSelection);
      }
    }

    /// <summary>
    /// Events for another content kind are ignored. Otherwise each top-level item's InUse flag is
    /// recomputed from UseCount() &gt; 0, and one notification follows.
    /// </summary>
    void UpdateInUseMarkers(RenderContentKind kind)
    {
      // Update the inUse markers for this object's content kind
      if (kind != Kind)
        return;
      UnRegisterControlEvents();
      foreach (InternalThumbData data in m_collection)
        data.InUse = data.Content.UseCount() > 0;
      OnPropertyChanged(nameof(InUseMarkerStateContent));
      RegisterControlEvents();
    }

    /// <summary>
    /// Searches children too, through the default argument, so child contents get their labels
    /// refreshed as well.
    /// </summary>
    void UpdateThumbnailData(RenderContent content)
    {
      var data = GetInternalThumbDataFromCollection(content.Id);
      UpdateInternalThumbnailData(data, content);
    }

    void UpdateInternalThumbnailData(InternalThumbData data, RenderContent content)
    {
      if (null == data)
        return;

      if (null == content)
        return;


      // Items that no longer need a thumbnail keep their old labels and are not announced.
      if (ContentNeedsPreviewThumbnail(data.Content, Mode == Modes.Tree))
      {
        UpdateStringsAndTinyIcons(data, content);
        UpdateContent = data;
      }
    }

    /// <summary>
    /// Looks the content up again by id to pick up display-name changes. The name is then copied
    /// from the item's own content, and tags are re-split only when both contents have tags. Empty
    /// tokens are dropped: for example "wood;;oak;" gives ["wood","oak"].
    /// </summary>
    void UpdateStringsAndTinyIcons(InternalThumbData data, RenderContent content)
    {
      if (null == data)
        return;
      if (null == content)
        return;
      var lookup = RenderContentLookupReader;
      content = lookup.LookUpContent(content.Id); // to catch displaynames changes!
      if (null == content)
        return;
      UnRegisterControlEvents();

      data.Name = data.Content.Name;

      if (null != content.Tags)
      {
        if (null != data.Content.Tags)
        {
          string[] tokens = data.Content.Tags.Split(';');
          data.Tags = new List<string>();
          foreach (string tag in tokens)
          {
            if (!tag.Equals(string.Empty))
              data.Tags.Add(tag);
          }
        }
      }
      RegisterControlEvents();
    }

    /// <summary>
    /// Clears the image first and then renders without forcing. A new image is announced only if
    /// the hash differs or is new and rendering succeeded.
    /// </summary>
    void CreatePreviewImage(RenderContent content)
    {
      InternalThumbData data = GetInternalThumbDataFromCollection(content.Id, true);
      if (null != data)
      {
        data.Image = null;
        CreatePreviewImage(data, false, true);
      }
    }

    /// <summary>
    /// Reuses the item's PreviewAppearance or creates one for its content, and always reloads it
    /// from the combined scene and color metadata so that edits to settings take effect.
    /// </summary>
    public PreviewAppearance GetAndSetPreviewAppearance(InternalThumbData data)
    {
      PreviewSettings preview_settings = PreviewSettingsReader;
      MetaData combined_metaData = preview_settings.MetaDataForContent(data.Content); // Combined scenemetadata+color
 
      PreviewAppearance pa;
      if (data.PreviewAppearance != null)
      {
        pa = data.PreviewAppearance;
      }
      else
      {
        pa = new PreviewAppearance(data.Content.CppPointer);
        data.PreviewAppearance = pa;
      }
      pa.FromMetaData(combined_metaData);
      return pa;
    }

    /// <summary>
    /// Renders one image synchronously without updating the item's hash or image. It returns null
    /// when hidden (after marking the item dirty), when the content or settings are missing, or
    /// when rendering did not produce Rendered. No quick-preview fallback is tried.
    /// </summary>
    public Eto.Drawing.Bitmap RequestRenderedPreview(InternalThumbData td)
    {
      ContentHash hash = new ContentHash();
      int width_loc = ThumbWidth;
      int height_loc = ThumbHeigth;

      if (m_hidden)
      {
        td.IsDirty = true;
        return null;
      }

      RenderContent c = GetRenderContentCollection(td.Id);
      if (null == c)
        return null;

      PreviewSettings preview_settings = PreviewSettingsReader;
      if (null == preview_settings)
        return null;

      // In List mode environments use the grid width; in Tree mode their width is doubled, for
      // example 114 becomes 228 before screen scaling.
      if (Mode == Modes.List && Kind == RenderContentKind.Environment)
      {
        //On EnvironmentGrid, the width is set to make a square preview. 
        width_loc = ThumbWidthEnvironmentGrid;
      }
      if (Mode == Modes.Tree && Kind == RenderContentKind.Environment)
      {
        //Enviornement tree shows two thumbnails.
        width_loc = width_loc * 2;
      }

      hash.Hash = c.RenderHash;
      using (PreviewJobSignature pjs = new PreviewJobSignature())
      {
        MetaData combined_metaData = preview_settings.MetaDataForContent(c); // Combined scenemetadata+color

        PreviewAppearance pa;
        if (null != td.PreviewAppearance)
        {
          pa = td.PreviewAppearance;
        }
        else
        {
          pa = new PreviewAppearance(c.CppPointer);
          td.PreviewAppearance = pa;
        }
        pa.FromMetaData(combined_metaData);

        // Starts as DoNotTryAgain so that a disabled preview path, which returns null without
        // touching the value, is treated as not rendered.
        PreviewRenderResult rValue = Rhino.Render.Utilities.PreviewRenderResult.DoNotTryAgain;
        var bitmap = GenerateRendercontentPreview(c, width_loc, height_loc, true, pjs, pa, ref rValue);
        Eto.Drawing.Bitmap returnBitmap = null;

        if (rValue == Rhino.Render.Utilities.PreviewRenderResult.Rendered)
        {
          returnBitmap = Rhino.UI.EtoExtensions.ToEto(bitmap);
        }
        return returnBitmap;
      }
    }

    /// <summary>
    /// A _width or _height of 0 means ThumbWidth or ThumbHeigth. Rendering happens when forced,
    /// when no hash exists yet, or when the content's RenderHash differs from the stored one;
    /// otherwise the existing image stays. Hidden lists only mark the item dirty.
    /// </summary>
    public void CreatePreviewImage(InternalThumbData td, bool force = false, bool notify = false, int _width = 0, int _height = 0)
    {
      ContentHash hash = td.Hash;
      bool new_hash = false;
      int width = (_width == 0) ? ThumbWidth : _width;
      int height = (_height == 0) ? ThumbHeigth : _height;
      if (m_hidden)
      {
        td.IsDirty = true;
        return;
      }

      RenderContent c = GetRenderContentCollection(td.Id);
      if (null == c)
        return;

      // List mode uses the grid width for environments, while Tree and New modes double the width,
      // because the modes are exclusive; the two branches never both apply.
      if (Mode == Modes.List && Kind == RenderContentKind.Environment)
      {
        //On EnvironmentGrid, the width is set to make a square preview. 
        width = ThumbWidthEnvironmentGrid;
      }
      if (Mode == Modes.Tree || Mode == Modes.New)
      {
        if (Kind == RenderContentKind.Environment)
        {
          //Enviornement tree shows two thumbnails.
          width = width * 2;
        }
      }
      // The first call gives the item a hash, which forces a render below.
      if (null == hash)
      {
        hash = new ContentHash();
        c = td.Content;
        hash.Hash = c.RenderHash;
        hash.Id = td.Id;
        new_hash = true;
        td.Hash = hash;
      }

      if (force | new_hash | (hash.Hash != c.RenderHash))
      {
        hash.Hash = c.RenderHash;
        // The signature is kept in the hash so that a later ContentPreviewRendered event can be
        // matched back to this item.
        PreviewJobSignature pjs = hash.PJS;
        if (null == pjs)
          pjs = new PreviewJobSignature();
        PreviewAppearance pa = GetAndSetPreviewAppearance(td);

        PreviewRenderResult rValue = Rhino.Render.Utilities.PreviewRenderResult.DoNotTryAgain;
        var bitmap = GenerateRendercontentPreview(c, width, height, true, pjs, pa, ref rValue);
        Eto.Drawing.Bitmap returnBitmap = null;

        if (rValue == Rhino.Render.Utilities.PreviewRenderResult.Rendered)
        {
          returnBitmap = Rhino.UI.EtoExtensions.ToEto(bitmap);
          td.Image = returnBitmap;
        }
        else
        {
          // Fallback quick preview. If it also fails, td.Image keeps its previous value, which is
          // null when reached through the content overload.
          Result result = Result.Nothing;
          bitmap = GenerateQuickContentPreview(c, true, pa, SceneServerDataUsage.Synchronous, 99, ref result, width, height, force);
          returnBitmap = Rhino.UI.EtoExtensions.ToEto(bitmap);
          if (result == Result.Success)
          {
            td.Image = returnBitmap;
          }
        }

        hash.PJS = pjs;
        // Resetting to Unknown lets any asynchronously delivered preview of higher quality replace
        // this image in ContentPreviewRenderForContent.
        hash.Quality = PreviewQuality.Unknown;
        hash.Bitmap = returnBitmap;
        // Only a non-null image is announced, so failed renders produce no notification.
        if (notify && null != td.Image)
        {
          PreviewInternalThumbData = td;
        }
      }
    }

    /// <summary>
    /// Renders nothing itself: it marks every top-level item dirty and raises
    /// "LazyUpdateAllPreviews" for the UI to re-render on its own schedule.
    /// </summary>
    void LazyUpdateAllPreviews()
    {
      foreach (InternalThumbData data in m_collection)
        data.IsDirty = true;
      OnPropertyChanged(nameof(LazyUpdateAllPreviews));
    }

    /// <summary>
    /// Reloads thumbnail sizes and modes before asking the UI to mark items dirty.
    /// </summary>
    void OnLazyPreviewUpdateElapsed()
    {
      GetPreviewSettings();
      CreatePreviewImagesAll(false /* no force */);
    }

    /// <summary>
    /// Only raises "MarkItemsDirty"; rendering is left to whoever handles that notification.
    /// </summary>
    void CreatePreviewImagesAll(bool force = false)
    {
      OnPropertyChanged("MarkItemsDirty");
    }

    /// <summary>
    /// Renders each top-level item synchronously on the calling thread; children are not visited.
    /// </summary>
    public void CreatePreviewImagesAllTask(bool force = false)
    {
      foreach (InternalThumbData td in m_collection)
      {
        CreatePreviewImage(td, force);
      }
    }

    /// <summary>
    /// Returns null when no preview settings provider is available.
    /// </summary>
    public MetaData MetaDataForContent(RenderContent content)
    {
      PreviewSettings preview_settings = PreviewSettingsReader;
      if (null == preview_settings)
        return null;
      return preview_settings.MetaDataForContent(content);
    }
    /**
      <summary>Generate a (rendered) preview image for the current content item.</summary>
      <param name="width">Width of the image to generate</param>
      <param name="height">Height of the image to generate</param>
      <param name="bSuppressLocalMapping">Set this to true to stop contents rendering their local mappings</param>
      <param name="pjs">The preview job signature to use when cacheing the image</param>
      <param name="result">RC</param>
    */
      public System.Drawing.Bitmap GenerateRendercontentPreview(RenderContent c, int width, int heigth, bool bSuppressLocalMapping, PreviewJobSignature pjs, PreviewAppearance pa, ref PreviewRenderResult rValue)
    {
      // Two gates: the global preview switch and CreatePreviews. When either is off it returns
      // null and leaves rValue as the caller set it. Sizes are multiplied by the screen scale just
      // before rendering.
      if (RDK.Utilities.RdkUtilities.EnablePreview())
      {
        if (true == CreatePreviews)
        {
          width = (int)(m_screen_scale * width);
          heigth = (int)(m_screen_scale * heigth);

          LinearWorkflow linear_workflow = null;
          linear_workflow = RenderContentLinearWorkflowReader;
          var bitmap = RenderContent.GenerateRenderContentPreview(linear_workflow, c, width, heigth, bSuppressLocalMapping, pjs, pa, ref rValue);

          return bitmap;
        }
      }
      return null;
    }
      /// <summary>Generate a Wireframe(OpenGL shaded) preview image for the current content item.</summary>
      /// <param name="width">Width of the image to generate</param>
      /// <param name="height">Height of the image to generate</param>
      /// <param name="bSuppressLocalMapping">Set this to true to stop contents rendering their local mappings</param>
      /// <param name="pjs">The preview job signature to use when cacheing the image</param>
      /// <param name="result">RC</param>
      public System.Drawing.Bitmap GenerateQuickContentPreview(RenderContent c, bool bSuppressLocalMapping, PreviewAppearance pa, SceneServerDataUsage usage, int reason, ref Result rValue, int width = 0, int heigth = 0, bool force = false)
    {
      // force bypasses CreatePreviews but not the GL preview switch. A width or height of 0 is
      // resolved exactly as in CreatePreviewImage before the screen scale is applied.
      if (RDK.Utilities.RdkUtilities.EnableGLPreview())
      {
        if (force || true == CreatePreviews )
        {
          if (width == 0)
          {
            width = ThumbWidth;

            if (Mode == Modes.List && Kind == RenderContentKind.Environment)
            {
              //On EnvironmentGrid, the width is set to make a square preview. 
              width = ThumbWidthEnvironmentGrid;
            }
            if (Mode == Modes.Tree || Mode == Modes.New)
            {
              if (Kind == RenderContentKind.Environment)
              {
                //Enviornement tree shows two thumbnails.
                width = width * 2;
              }
            }
          }
          if (heigth == 0)
          {
            heigth = ThumbHeigth;
          }

          using (var serverData = new SceneServerData(pa, usage))
          {
            using (var sceneServer = c.NewPreviewSceneServer(serverData))
            {
              // Rotation and scene scale are applied only when a scene server was created;
              // rendering is attempted even when it was not.
              if (null != sceneServer)
              {
                sceneServer.ApplyRotation(pa.RotationX(), pa.RotationY(), pa.RotationType());
                sceneServer.SetSceneScale(pa.SceneScale);
              }
              width = (int)(m_screen_scale * width);
              heigth = (int)(m_screen_scale * heigth);
              LinearWorkflow linear_workflow = RenderContentLinearWorkflowReader;
              return RenderContent.GenerateQuickContentPreview(linear_workflow, c, width, heigth, sceneServer, bSuppressLocalMapping, reason, ref rValue);
            }
          }
        }
      }
      return null;
    }

    /// <summary>
    /// A top-level content of the shown kind is inserted at the position of its metadata entry, or
    /// appended when it has none or that position is past the end. A child is added under its
    /// parent's thumbnail wherever that sits in the tree. The UI learns of it through the merging
    /// timer.
    /// </summary>
    void OnDataChanged_ContentDatabase_Attached(RenderContent content)
    {
      if (content.TopLevel)
      {
        if (ContentNeedsPreviewThumbnail(content, Mode == Modes.Tree) && Kind == GetKindFromContent(content))
        {
          UnRegisterControlEvents();
          int index = 0;
          bool has_metaData = false;
          PreviewSettings preview_settings = PreviewSettingsReader;
          if (null != preview_settings)
          {
            preview_settings.ResetMetaDataIterator();
            MetaData metaData = preview_settings.NextMetaData();
            while (null != metaData)
            {
              if (metaData.ContentInstanceId().Equals(content.Id))
              {
                has_metaData = true;
                break;
              }
              index++;
              metaData = preview_settings.NextMetaData();
            }
          }
          // The index counts metadata entries, so it matches a list position only while the list
          // follows metadata order; AddContentData appends when it is out of range.
          if (has_metaData)
            AddContentRecursive(content, index);
          else
            AddContentRecursive(content);

          RegisterControlEvents();
          StartUiUpdateTimer(content);
        }
      }
      else
      {
        UnRegisterControlEvents();
        InternalThumbData data = null;
        if (null != content.Parent)
        {
          data = GetInternalThumbDataFromCollection(content.Parent.Id, true /* search children */);
          AddChild(data, content);
        }
        RegisterControlEvents();
        // When no parent thumbnail was found, nothing was added and nothing is announced.
        if (null != data)
          StartUiUpdateTimer(content);
      }
    }

    /// <summary>
    /// Removes the matching top-level item before the content goes away. Children are handled by
    /// the Detached event, because Remove only matches items without a parent.
    /// </summary>
    void OnDataChanged_ContentDatabase_Detaching(RenderContent content)
    {
      if (ContentNeedsPreviewThumbnail(content, Mode == Modes.Tree))
      {
        UnRegisterControlEvents();
        RemoveDeletedContents(content);
        RegisterControlEvents();
        StartUiUpdateTimer(null);
      }
    }

    /// <summary>
    /// Removes a detached child from its parent's direct children. An array-instance child is
    /// matched through its underlying instances, so detaching any one of them removes the whole
    /// array entry. Deeper descendants are not searched.
    /// </summary>
    void OnDataChanged_ContentDatabase_Detached(RenderContent content)
    {
      if (!content.TopLevel)
      {
        UnRegisterControlEvents();
        InternalThumbData found = GetInternalThumbDataFromCollection(content.Parent.Id, true /* search children */);
        InternalThumbData child_to_remove = null;
        if (null != found)
        {
          foreach (InternalThumbData child in found.Children)
          {
            if (child.Content.ProxyType == ProxyTypes.ArrayInstance)
            {
              using (RenderContentCollection underlying_children = new RenderContentCollection())
              {
                if (child.Content.GetUnderlyingInstances(underlying_children))
                {
                  foreach (RenderContent c in underlying_children)
                  {
                    if (c.Id.Equals(content.Id))
                    {
                      child_to_remove = child;
                      break;
                    }
                  }
                }
              }
            }
            else if (child.Id.Equals(content.Id))
            {
              child_to_remove = child;
              break;
            }
          }
          if (null != child_to_remove)
            found.Children.Remove(child_to_remove);
        }
        RegisterControlEvents();
        if (null != found)
          StartUiUpdateTimer();
      }
    }

    void OnDataChanged_ContentDatabase_Replacing(RenderContent content)
    {
    }

    void OnDataChanged_ContentDatabase_Replaced(RenderContent content)
    {
    }

    /// <summary>
    /// Any hidden content of the shown kind triggers a full rebuild.
    /// </summary>
    void OnDataChanged_ContentDatabase_Hidden(RenderContent content)
    {
      if (Kind == GetKindFromContent(content))
      {
        DisplayData();
      }
    }

    /// <summary>
    /// Wraps the native event pointer for the duration of dispatch; events without a content are
    /// ignored.
    /// </summary>
    void OnDataChanged_ContentDatabase(DataSource.EventInfoArgs args)
    {
      using (var eventInfo = new ContentDatabaseEventInfo(args.EventInfoPtr))
      {
        RenderContent content = eventInfo.Content();
        if (null == content)
          return;

        ContentDatabaseEventInfo.Types type = eventInfo.Type();

        if (type == ContentDatabaseEventInfo.Types.Attached)
        {
          OnDataChanged_ContentDatabase_Attached(content);
        }
        else if (type == ContentDatabaseEventInfo.Types.Detaching)
        {
          OnDataChanged_ContentDatabase_Detaching(content);
        }
        else if (type == ContentDatabaseEventInfo.Types.Detached)
        {
          OnDataChanged_ContentDatabase_Detached(content);
        }
        else if (type == ContentDatabaseEventInfo.Types.Replacing)
        {
          OnDataChanged_ContentDatabase_Replacing(content);
        }
        else if (type == ContentDatabaseEventInfo.Types.Replaced)
        {
          OnDataChanged_ContentDatabase_Replaced(content);
        }
        else if (type == ContentDatabaseEventInfo.Types.Hidden)
        {
          OnDataChanged_ContentDatabase_Hidden(content);
        }
      }
    }

    void OnDataChanged_UpdatePreview(DataSource.EventInfoArgs args)
    {
      using (var eventInfo = new ContentUpdatePreviewEventInfo(args.EventInfoPtr))
      {
        RenderContent content = eventInfo.Content();
        // Only update if we're showing the right sort of contents
        if (Kind == GetKindFromContent(content))
        {
          // Update the preview in case it has changed
          CreatePreviewImage(content);

          // Update the stored label and internal thumbnail data
          UpdateThumbnailData(content);
        }
      }
    }

    /// <summary>
    /// The settings are always reloaded. Only an Order event triggers a full rebuild, with the
    /// order flag set so that tree mode announces it too.
    /// </summary>
    void OnDataChanged_PreviewSettings(DataSource.EventInfoArgs args)
    {
      GetPreviewSettings();
      if (IntPtr.Zero != args.EventInfoPtr)
      {
        using (var eventInfo = new PreviewSettingsEventInfo(args.EventInfoPtr))
        {
          if (null != eventInfo && eventInfo.Type == PreviewSettingsEventInfo.Types.Order)
            DisplayData(true);
        }
      }
    }

    void OnDataChanged_ContentDisplayCollection(DataSource.EventInfoArgs args)
    {
      // Only refilters when the filter or search pattern changed, or the in-use filter is active;
      // the item list itself is not rebuilt.
      if (CheckFilterAndSearchPattern(RenderContentCollectionReader))
      {
        FilterContents();
      }
    }

    void OnDataChanged_ContentParam(DataSource.EventInfoArgs args)
    {
      using (var eventInfo = new ContentParamEventInfo(args.EventInfoPtr))
      {
        ContentParamEventInfo.Types type = eventInfo.Type();

        // Only label-related parameter changes refresh item data; other parameter events are
        // ignored.
        switch (type)
        {
          case ContentParamEventInfo.Types.ChildSlotName:
          case ContentParamEventInfo.Types.PlugInExtension:
          case ContentParamEventInfo.Types.DisplayName:
          case ContentParamEventInfo.Types.Tags:
          case ContentParamEventInfo.Types.Name:
            // Update the mark(label) and internal thumbnail data
            UpdateThumbnailData(eventInfo.Content());
            break;
        }
      }
    }

    /// <summary>
    /// Routes each controller event by its provider id. Events not listed here fall through without
    /// action.
    /// </summary>
    void OnDataChanged(object sender, DataSource.EventInfoArgs args)
    {
      Guid evenType = args.DataType;
      if (evenType == ProviderIds.ContentUpdatePreview)
      {
        // Here args.Data is a ContentUpdatePreviewEventInfo
        OnDataChanged_UpdatePreview(args);
        return;
      }
      if (evenType == ProviderIds.ContentPreviewRendered)
      {
        OnDataChanged_PreviewRendered();
        return;
      }
      if (evenType == ProviderIds.ContentSelection)
      {
        SelectData();
      }
      else if (evenType == ProviderIds.ContentDatabase)
      {
        // Here args.Data is a ContentDatabaseEventInfo
        OnDataChanged_ContentDatabase(args);
        return;
      }
      else if (evenType == ProviderIds.ContentDisplayCollection)
      {
        OnDataChanged_ContentDisplayCollection(args);
        return;
      }
      else if (evenType == ProviderIds.ContentParam)
      {
        OnDataChanged_ContentParam(args);
        return;
      } 
      else if (evenType == ProviderIds.PreviewSettings)
      {
        OnDataChanged_PreviewSettings(args);
        return;
      }
      else if (evenType == ProviderIds.ContentUpdatePreviewMarkersEventInfo)
      {
        using (var eventInfo = new ContentUpdatePreviewMarkersEventInfo(args.EventInfoPtr))
        {
          UpdateInUseMarkers(eventInfo.Kind());
        }
      }
      else if (evenType == ProviderIds.ContentEditorSettings)
      {
        // Listeners receive the type name "ContentEditorSettings" as the notification.
        OnPropertyChanged(nameof(ContentEditorSettings));
      }
      else if (evenType == ProviderIds.LinearWorkflow)
      {
        // Linear workflow changes affect every preview, so all items are marked dirty.
        LazyUpdateAllPreviews();
      }
      else if (evenType == ProviderIds.DragDropTopLevel)
      {
        // After a drag-drop change the list is rebuilt from the provider rather than patched.
        DisplayData();
      }

    }

    /// <summary>
    /// Attaches the controller's DataChanged handler, the collection's change handler and,
    /// recursively, each item's PropertyChanged handler. The m_hook flag makes repeated calls
    /// harmless.
    /// </summary>
    public void RegisterControlEvents()
    {
      if (!m_hook)
      {
        DataChanged += OnDataChanged;
        
        m_collection.CollectionChanged += OnCollectionChanged;
        foreach (InternalThumbData data in m_collection)
        {
          RegisterChildren(data, true);
        }
        m_hook = true;
      }
    }
    public void UnRegisterControlEvents()
    {
      if (m_hook)
      {
        DataChanged -= OnDataChanged;
        
        m_collection.CollectionChanged -= OnCollectionChanged;
        foreach (InternalThumbData data in m_collection)
        {
          RegisterChildren(data, false);
        }
        m_hook = false;
      }
    }

    /// <summary>
    /// While hidden, CreatePreviewImage and RequestRenderedPreview only set IsDirty, so the UI can
    /// render the items once it is shown again.
    /// </summary>
    public void SetHidden(bool hidden)
    {
      m_hidden = hidden;
    }

    /// <summary>
    /// Treats a missing display collection as "no thumbnail needed", which keeps every caller from
    /// adding or updating items.
    /// </summary>
    bool ContentNeedsPreviewThumbnail(RenderContent c, bool bIncludeChildren)
    {
      RenderContentCollection provider = RenderContentCollectionReader;
      if (null == provider)
        return false;
      return provider.ContentNeedsPreviewThumbnail(c, bIncludeChildren);
    }

    /// <summary>
    /// Walks the item and all its descendants depth-first, adding or removing the name-change
    /// handler on each.
    /// </summary>
    InternalThumbData RegisterChildren(InternalThumbData node, bool register)
    {
      if (register)
        node.PropertyChanged += InternalThumbDataElementViewModelPropertyChanged;
      else
        node.PropertyChanged -= InternalThumbDataElementViewModelPropertyChanged;
      if (null == node.Children)
        return null;
      foreach (InternalThumbData child in node.Children)
      {
        InternalThumbData found = RegisterChildren(child, register);
        if (null != found)
          return found;
      }
      return null;
    }

    /// <summary>
    /// Only external edits reach this handler, because internal edits happen while it is detached.
    /// Removed items lose their name handler before the list is rebuilt from the provider.
    /// </summary>
    void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      if (e.Action == NotifyCollectionChangedAction.Remove)
      {
        foreach (InternalThumbData item in e.OldItems)
        {
          item.PropertyChanged -= InternalThumbDataElementViewModelPropertyChanged;
        }
      }
      DisplayData();
    }

    /// <summary>
    /// A rename typed into the UI is written to the document content inside an undo record. The
    /// name the content actually accepted is then copied back to the item.
    /// </summary>
    void InternalThumbDataElementViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      InternalThumbData data = (InternalThumbData)sender;
      string name = data.Name;
      Guid id = data.Id;
      if (e.PropertyName.CompareTo(nameof(data.Name)) == 0)
      {
        using (NewUndoHelper("Content name changed"))
        {
          var lookup = RenderContentLookupWriter;
          RenderContent c = lookup.LookUpContent(id);
          c.SetName(name, true, true);
          Commit(ProviderIds.ContentLookup);
          data.Name = c.Name;
        }
      }
    }
    /// <summary>
    /// Checked in the order texture, material, environment; any other type, or null, gives None.
    /// </summary>
    RenderContentKind GetKindFromContent(RenderContent content)
    {
      if (content is RenderTexture) { return RenderContentKind.Texture; }
      if (content is RenderMaterial) { return RenderContentKind.Material; }
      if (content is RenderEnvironment) { return RenderContentKind.Environment; }
      return Rhino.Render.RenderContentKind.None;
    }

    /// <summary>
    /// Applies an asynchronously finished preview to the first item whose job signature matches,
    /// searching top-level items and, in Tree mode, their descendants depth-first, then stops.
    /// Events are re-hooked through finally on every exit path.
    /// </summary>
    bool OnDataChanged_PreviewRendered()
    {
      UnRegisterControlEvents();
      try
      {
        var preview_rendered = ContentPreviewRenderedReader;
        var pjs = preview_rendered.JobSignature();
        foreach (InternalThumbData data in m_collection)
        {
          bool needs_invalidation = ContentPreviewRenderForContent(data, preview_rendered, pjs);
          if (needs_invalidation)
            return true;

          if (Mode == Modes.Tree)
          {
            needs_invalidation = ContentPreivewRenderForChild(data, preview_rendered, pjs);
            if (needs_invalidation)
              return true;
          }
        }
      }
      finally
      {
        RegisterControlEvents();
      }
      return false;
    }

    /// <summary>
    /// Depth-first over all descendants; returns true as soon as one item has been updated.
    /// </summary>
    bool ContentPreivewRenderForChild(InternalThumbData data, ContentPreviewRendered content_preview, PreviewJobSignature pjs)
    {
      foreach (InternalThumbData child in data.Children)
      {
        bool needs_invalidation = ContentPreviewRenderForContent(child, content_preview, pjs);
        if (needs_invalidation)
          return true;
        needs_invalidation = ContentPreivewRenderForChild(child, content_preview, pjs);
        if (needs_invalidation)
          return true;
      }
      return false;
    }

    /// <summary>
    /// Updates only when the job signature matches. The image is replaced when the delivered
    /// quality is higher than the stored one, or when Final replaces Final. For example, a hash
    /// reset to Unknown by CreatePreviewImage accepts any higher quality. Returns false when the
    /// preview has no bitmap.
    /// </summary>
    bool ContentPreviewRenderForContent(InternalThumbData data, ContentPreviewRendered content_preview, PreviewJobSignature pjs)
    {
      ContentHash hash = data.Hash;
      if (null == hash)
        return false;
      if (null != hash.PJS && pjs.Compare(hash.PJS))
      {
        PreviewQuality quality = content_preview.Quality();
        PreviewQuality currentQ = hash.Quality;
        if ((quality > currentQ) ||
          ((quality == PreviewQuality.Final) && (currentQ == PreviewQuality.Final)))
        {
          System.Drawing.Bitmap bitmap = content_preview.Dib();
          if (bitmap != null)
          {
            data.Image = Rhino.UI.EtoExtensions.ToEto(bitmap);
            hash.Quality = content_preview.Quality();
            PreviewInternalThumbData = data;
            RegisterControlEvents();
            return true; //Data was changed
          }
        }
      }
      return false; //Data was not changed
    }

    #region Collections

    /// <summary>
    /// Returns the top-level content whose id matches, or whose underlying array instances include
    /// the id, so an instance resolves to its array.
    /// </summary>
    RenderContent FindTopLevelContent(Guid uuid)
    {
      foreach (InternalThumbData data in m_collection)
      {
        if (data.Content.Id == uuid)
        {
          return data.Content;
        }
        if (data.Content.ProxyType == ProxyTypes.ArrayInstance)
        {
          using (RenderContentCollection underlying_issues = new RenderContentCollection())
          {
            if (data.Content.GetUnderlyingInstances(underlying_issues))
            {
              foreach (RenderContent c in underlying_issues)
              {
                if (c.Id.Equals(uuid))
                {
                  return data.Content;
                }
              }
            }
          }
        }
      }
      return null;
    }

    /// <summary>
    /// Finds the RenderContent with the given id among the top-level contents and their content
    /// child chains, depth-first via FirstChild and NextSibling, rather than among the thumbnail
    /// children.
    /// </summary>
    RenderContent GetRenderContentCollection(Guid uuid)
    {
      foreach (InternalThumbData data in m_collection)
      {
        // Is this one the content we're looking for at the top level
        if (data.Content.Id == uuid)
        {
          return data.Content;
        }
        for (RenderContent c = data.Content.FirstChild; null != c; c = c.NextSibling)
        {
          RenderContent found = Find(c, uuid);
          if (null != found)
          {
            return found;
          }
        }
      }
      return null;
    }

    /// <summary>
    /// Returns the index of the removed top-level item, or -1. Returning straight after the removal
    /// is what keeps the foreach from continuing over the modified list.
    /// </summary>
    int RemoveDeletedContents(RenderContent content)
    {
      {
        int i = 0;
        foreach (InternalThumbData data in m_collection)
        {
          if (Remove(data, content.Id))
          {
            return i;
          }
          i++;
        }
      }
      return (-1);
    }

    /// <summary>
    /// Matches only items without a parent, disposes their preview data and adjusts the visible or
    /// hidden counter the item was counted in.
    /// </summary>
    bool Remove(InternalThumbData node, Guid uuid)
    {
      if (node.Id == uuid)
      {
        if (node.Parent == null)
        {
          m_collection.Remove(node);
          node.DisposePreviewData();

          if (node.Hidden)
            --m_filtered_contents;
          else
            --m_shown_contents;
          OnPropertyChanged(nameof(Filter));// update the Filter message box at the bottom of the UI
          return true;
        }
        return false;
      }
      return false;
    }

    /// <summary>
    /// For each top-level item, checks its own id first, then its underlying instances, then (when
    /// requested) its descendants. It returns the first match in list order, or null.
    /// </summary>
    InternalThumbData GetInternalThumbDataFromCollection(Guid uuid, bool search_children = true)
    {
      foreach (InternalThumbData data in m_collection)
      {
        Guid data_id = data.Id;
        if (data_id.Equals(uuid))
          return data;

        using (RenderContentCollection instances = new RenderContentCollection())
        {
          if (data.Content.GetUnderlyingInstances(instances))
          {
            foreach (RenderContent c in instances)
            {
              data_id = c.Id;
              if (data_id.Equals(uuid))
                return data;
            }
          }
        }
        if (search_children)
        {
          InternalThumbData found = FindInternalThumb(data, uuid);
          if (null != found)
            return found;
        }
      }
      return null;
    }

    /// <summary>
    /// Same matching order as the top-level search, applied to one node and then recursively to its
    /// children.
    /// </summary>
    InternalThumbData FindInternalThumb(InternalThumbData node, Guid uuid)
    {
      Guid node_id = node.Id;
      if (node_id.Equals(uuid))
        return node;

      using (RenderContentCollection instances = new RenderContentCollection())
      {
        if (node.Content.GetUnderlyingInstances(instances))
        {
          foreach (RenderContent c in instances)
          {
            node_id = c.Id;
            if (node_id.Equals(uuid))
              return node;
          }
        }
      }

      if (null == node.Children)
        return null;

      foreach (InternalThumbData child in node.Children)
      {
        InternalThumbData found = FindInternalThumb(child, uuid);
        if (null != found)
          return found;
      }
      return null;
    }

    /// <summary>
    /// Depth-first search through a content's own child chain; returns the node itself when its id
    /// matches.
    /// </summary>
    RenderContent Find(RenderContent node, Guid uuid)
    {
      if (node.Id == uuid)
      {
        return node;
      }
      for (RenderContent c = node.FirstChild; null != c; c = c.NextSibling)
      {
        RenderContent found = Find(c, uuid);
        if (null != found)
          return found;
      }
      return null;
    }
    #endregion Collections

    /// <summary>
    /// Builds an item from the lookup's current copy of the content. A null name becomes "", the
    /// item starts unselected, and tags are split on ';' with empty tokens dropped.
    /// </summary>
    InternalThumbData GetContentData(RenderContent content)
    {
      InternalThumbData data;
      bool selected = false;
      string name = "";
      RdkContentLookup provider = RenderContentLookupReader;
      content = provider.LookUpContent(content.Id);
      {
        if (content.Name != null)
        {
          name = content.Name;
        }
        data = new InternalThumbData();
        data.Name = name;
        data.Id = content.Id;
        data.Selected = selected;

        data.Content = content;
      }
      if (content.Tags != null)
      {
        string[] tokens = content.Tags.Split(';');
        data.Tags = new List<string>();
        foreach(string tag in tokens)
        {
          if (!tag.Equals(string.Empty))
            data.Tags.Add(tag);
        }
      }
      return data;
    }

    public List<TinyIcon> GetTinyIcons(RenderContent content)
    {
      return RDK.Utilities.RdkUtilities.GetTinyIcons(content, TinyIconsReader);
    }

    /// <summary>
    /// Default instances are never listed and give null. An index inside the current range inserts
    /// there; anything else appends, so index 5 with 3 items appends. Visibility is computed at
    /// once and counted.
    /// </summary>
    InternalThumbData AddContentData(RenderContent content, int index = -1 /* push_back */)
    {
      if (content.IsDefaultInstance)
        return null;

      InternalThumbData data = GetContentData(content);

      {
        if (index >= 0 && index < m_collection.Count)
        {
          m_collection.Insert(index, data);
        }
        else
        {
          m_collection.Add(data);
        }
      }

      data.SetHidden(m_filter, m_search_pattern);
      if (data.Hidden)
        ++m_filtered_contents;
      else
        ++m_shown_contents;

      return data;
    }

    /// <summary>
    /// Only top-level contents are added; their content child chain becomes the item's Children
    /// tree through AddChild.
    /// </summary>
    void AddContentRecursive(RenderContent content, int index = -1 /* push_back */)
    {
      if (!content.TopLevel)
      {
        return;
      }
      RenderContent child;
      InternalThumbData data = AddContentData(content, index);
      if (null == data)
        return;
      child = content.FirstChild;
      data.Children = new List<InternalThumbData>();
      AddChild(data, child);
    }

    /// <summary>
    /// Walks the sibling chain starting at child. A sibling whose id is already among the parent's
    /// children is skipped, and its own children are not visited, so duplicates are not listed
    /// twice. A null parent adds nothing.
    /// </summary>
    void AddChild(InternalThumbData parent, RenderContent child)
    {
      if (null == parent)
        return;

      while (null != child)
      {
        InternalThumbData data = GetContentData(child);
        RenderContent next;
        if(!CheckIfContains(parent.Children, data))
        {
          parent.Children.Add(data);
          data.Parent = parent;
          next = child.FirstChild;
        }
        else
        {
          next = null;
        }
        data.Children = new List<InternalThumbData>();
        AddChild(data, next);
        child = child.NextSibling;
      }
    }

    /// <summary>
    /// Linear comparison by id over the direct children only.
    /// </summary>
    bool CheckIfContains(List<InternalThumbData> children, InternalThumbData child)
    {
      foreach(var c in children)
      {
        if (c.Id == child.Id)
          return true;
      }
      return false;
    }
    #region Protected Methods

    /// <summary>
    /// Called when a property is changed
    /// </summary>
    /// <param name="memberName"></param>
    private void OnPropertyChanged([CallerMemberName] string memberName = null)
    {
      // Without an argument the caller's member name is used; for example, the
      // PreviewInternalThumbData setter raises "PreviewInternalThumbData".
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(memberName));
    }

    #endregion
  }
}
