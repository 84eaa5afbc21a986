using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Rhino.Runtime;
using Rhino.UI.Controls;
using static Rhino.UI.Controls.DataSource;
using Rhino.Render;
using static Rhino.Render.Utilities;
using Rhino.Render.DataSources;
using RDK.Controls.ThumbnailUI;
using Rhino.UI;
using RDK.DataSources;
using RDK.Utilities;
using System.Drawing;
using System.Runtime.CompilerServices;
using RDK.Controls.NewContentControlUI;

namespace RDK.Controls.NewContentControl
{
  using RenderContent = Rhino.Render.RenderContent;
  /// <summary>
  /// Derives from GenericController, so every Reader and Writer property below goes through its
  /// GetData. Throughout this class, changes made through a Writer are followed by Commit with the
  /// same provider id.
  /// </summary>
  [Guid("1A786909-783E-40D3-8CEB-D01BDAE342A2")]
  class NewContentCtrlViewModel : GenericController, INewContentControlViewModel
  {
    /// <summary>
    /// Multiplier applied to every preview width and height just before rendering; it is set only
    /// through the write-only ScreenScale property. Example: 1.5 with a 100x100 thumb renders
    /// 150x150.
    /// </summary>
    float m_screen_scale = 1.0f;

    string m_type;
    /// <summary>
    /// Kind compared with GetKindFromContent to decide whether a content change concerns this
    /// control. It also decides whether selecting records an undo step, and its flags pick the ids
    /// treated as defaults in the drop-down.
    /// </summary>
    RenderContentKind m_kind;
    /// <summary>
    /// Thumbs for the current selection, rebuilt by DisplayData and RefreshSelectedInUI. Only index
    /// 0 gets a preview and is matched against finished renders.
    /// </summary>
    ObservableCollection<InternalThumbData> m_collection;
    /// <summary>
    /// Thumbs for every content in the display collection. DisplayDropDownContents fills it and
    /// FilterContents sets each thumb's Hidden flag.
    /// </summary>
    ObservableCollection<InternalThumbData> m_dropdown_content_collection;
    /// <summary>
    /// Holds the RenderContent added with each drop-down thumb, in the same order, and is used to
    /// look contents up by id when creating previews and removing thumbs.
    /// </summary>
    List<RenderContent> m_dropdown_render_content_collection;
    /// <summary>
    /// One ContentHash per rendered drop-down thumb, found by Id. CreateDropDownPreviewImagesAll
    /// prunes entries whose thumb no longer exists.
    /// </summary>
    List<ContentHash> m_dropdown_content_hash_collection;
    /// <summary>
    /// Number of contents in the selection when it was last displayed; zero skips preview creation.
    /// </summary>
    int m_nmbofselected;

    /// <summary>
    /// Preview settings copied from the PreviewSettings provider by GetDropDownPreviewSettings. The
    /// setters below only store values and raise no event.
    /// </summary>
    Rhino.Render.DataSources.Sizes m_size;
    Rhino.Render.DataSources.Modes m_mode;
    Rhino.Render.DataSources.Shapes m_shape;
    bool m_show_units;
    bool m_show_labels;

    /// <summary>
    /// Drop-down preview size, also used as the default by GenerateQuickContentPreview when it is
    /// passed zero for width or height.
    /// </summary>
    int m_dropdown_thumb_height;
    int m_dropdown_thumb_width;

    /// <summary>
    /// Selection preview size. Zero in either dimension makes CreatePreviewImagesAll and
    /// RequestRenderedPreview return without rendering.
    /// </summary>
    int m_thumb_width;
    int m_thumb_height;

    /// <summary>
    /// When true, DisplayData rebuilds the selection thumbs without rendering a preview;
    /// RefreshSelectedInUI ignores it.
    /// </summary>
    public bool NoImage
    {
      get { return m_no_image; }
      set { m_no_image = value; }
    }

    public bool Varies
    {
      // Reads the forced-varies flag from the selection provider, and gives false when no
      // selection provider is available.
      get
      {
        RenderContentCollection selection = RenderContentCollectionSelectionReader;
        if (selection != null)
          return selection.GetForcedVaries();

        return false;
      }
      // Writes the flag through the selection writer and then commits ContentSelection.
      set
      {
        RenderContentCollection selection = RenderContentCollectionSelectionWriter;
        selection.SetForcedVaries(value);
        Commit(ProviderIds.ContentSelection);
      }
    }

    public float ScreenScale
    {
      set
      {
        m_screen_scale = value;
      }
    }

    public RenderContentKind Kind
    {
      get { return m_kind; }
      set { m_kind = value; }
    }

    public int ThumbWidth
    {
      get { return m_thumb_width; }
      set
      {
        if (m_thumb_width != value)
          m_thumb_width = value;
      }
    }

    public int ThumbHeight
    {
      get { return m_thumb_height; }
      set
      {
        if (m_thumb_height != value)
          m_thumb_height = value;
      }
    }

    public int DropDownThumbWidth
    {
      get { return m_dropdown_thumb_width; }
      set
      {
        if (m_dropdown_thumb_width != value)
          m_dropdown_thumb_width = value;
      }
    }

    public int DropDownThumbHeight
    {
      get { return m_dropdown_thumb_height; }
      set
      {
        if (m_dropdown_thumb_height != value)
          m_dropdown_thumb_height = value;
      }
    }

    public Rhino.Render.DataSources.Sizes Size
    {
      get { return m_size; }
      set
      {
        if (m_size != value)
        {
          m_size = value;
        }
      }
    }

    public Rhino.Render.DataSources.Modes Mode
    {
      get { return m_mode; }
      set
      {
        if (m_mode != value)
        {
          m_mode = value;
        }
      }
    }

    public bool ShowUnits
    {
      get { return m_show_units; }
      set
      {
        if (m_show_units != value)
        {
          m_show_units = value;
        }
      }
    }

    public bool ShowLabels
    {
      get { return m_show_labels; }
      set
      {
        if (m_show_labels != value)
        {
          m_show_labels = value;
        }
      }
    }

    public Rhino.Render.DataSources.Shapes Shape
    {
      get { return m_shape; }
      set { m_shape = value; }
    }

    /// <summary>
    /// Returns the live collection itself. Rebuilds announce it through PropertyChanged with the
    /// name Collection.
    /// </summary>
    public ObservableCollection<InternalThumbData> Collection
    {
      get { return m_collection; }
    }

    public ObservableCollection<InternalThumbData> DropDownCollection
    {
      get { return m_dropdown_content_collection; }
    }

    public int NmbOfSelected
    {
      get { return m_nmbofselected; }
    }

    /// <summary>
    /// Setting this raises PropertyChanged named PreviewInternalThumbData, which announces that a
    /// selection thumb has a new image. CreatePreviewImage and HandleContentPreviewRender set it.
    /// </summary>
    public InternalThumbData PreviewInternalThumbData
    {
      get
      {
        return m_preview_thumb_data;
      }
      set
      {
        m_preview_thumb_data = value;
        OnPropertyChanged();
      }
    }

    /// <summary>
    /// Set by UpdateInternalThumbnailData once name, id and content are copied, so the view can
    /// refresh that one thumb.
    /// </summary>
    public InternalThumbData UpdateContent
    {
      get
      {
        return m_content_to_update;
      }
      set
      {
        m_content_to_update = value;
        OnPropertyChanged();
      }
    }

    /// <summary>
    /// Unlike the two properties above, this raises DropDownChanged rather than PropertyChanged,
    /// because it concerns a drop-down thumb.
    /// </summary>
    public InternalThumbData DropDownPreviewInternalThumbData
    {
      get
      {
        return m_dropdown_preview_thumb_data;
      }
      set
      {
        m_dropdown_preview_thumb_data = value;
        OnDropDownChanged();
      }
    }

    //---------------------------- Assign by ----------------------------
    /// <summary>
    /// Layer and parent assignment data sources
    /// </summary>
    public ObservableCollection<InternalThumbData> AssignByLayerCollection 
    {
      // Builds a new one-item collection on every read: a placeholder thumb with no content and an
      // empty id, a layer icon, and a localized label. Both icon sides use m_thumb_width, so the
      // icon is square.
      get 
      {
        ObservableCollection<InternalThumbData> collection = new ObservableCollection<InternalThumbData>();

        InternalThumbData d = new InternalThumbData();
        d.Content = null;
        d.Children = null;
        d.ChildSelected = false;
        d.Id = Guid.Empty;
        d.InUse = false;
        d.Selected = false;
        d.Image = Rhino.Resources.Assets.Rhino.Eto.Bitmaps.TryGet(Rhino.Resources.ResourceIds.LayerSvg, new Eto.Drawing.Size(m_thumb_width, m_thumb_width));
        d.Name = Localization.LocalizeString("Use Layer Material", 825);
        collection.Add(d);

        return collection; 
      } 
    }
    
    public ObservableCollection<InternalThumbData> AssignByParentCollection 
    {
      // Same shape as AssignByLayerCollection, with the parent icon and label; a new collection is
      // returned on each read.
      get 
      {
        ObservableCollection<InternalThumbData> collection = new ObservableCollection<InternalThumbData>();

        InternalThumbData d = new InternalThumbData();
        d.Content = null;
        d.Children = null;
        d.ChildSelected = false;
        d.Id = Guid.Empty;
        d.InUse = false;
        d.Selected = false;
        d.Image = Rhino.Resources.Assets.Rhino.Eto.Bitmaps.TryGet(Rhino.Resources.ResourceIds.UsertextMatchSvg, new Eto.Drawing.Size(m_thumb_width, m_thumb_width));
        d.Name = Localization.LocalizeString("Use Object Parent", 1026);
        collection.Add(d);

        return collection; 
      }
    }

    /// <summary>
    /// PropertyChanged carries selection-side updates and DropDownChanged carries drop-down
    /// updates. OnDataChanged refreshes a side only when its event has a subscriber, and
    /// DisplayDropDownContents returns early without a DropDownChanged subscriber.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;
    public event PropertyChangedEventHandler DropDownChanged;

    #region .................... Readers and writers ....................

    /// <summary>
    /// Readers call GetData with the provider id alone, and writers pass true as the second
    /// argument. Each result is cast with as, so a provider of another type gives null.
    /// </summary>
    public ICurrentEnvironment CurrentEnvironmentReader
    {
      get
      {
        return GetData(ProviderIds.CurrentEnvironment) as ICurrentEnvironment;
      }
    }

    // On error, returns null
    public ICurrentEnvironment CurrentEnvironmentWriter
    {
      get
      {
        return GetData(ProviderIds.CurrentEnvironment, true, true) as ICurrentEnvironment;
      }
    }

    public RenderContentCollection RenderContentCollectionSelectionReader
    {
      get
      {
        return GetData(ProviderIds.ContentSelection) as RenderContentCollection;
      }
    }

    public RenderContentCollection RenderContentCollectionSelectionOverrideReader
    {
      get
      {
        return GetData(ProviderIds.ContentSelectionOverride) as RenderContentCollection;
      }
    }

    // On error, returns null
    public RenderContentCollection RenderContentCollectionSelectionWriter
    {
      get
      {
        return GetData(ProviderIds.ContentSelection, true) as RenderContentCollection;
      }
    }

    // On error, returns null
    public RenderContentCollection RenderContentCollectionSelectionOverrideWriter
    {
      get
      {
        return GetData(ProviderIds.ContentSelectionOverride, true, true) as RenderContentCollection;
      }
    }
    
    public RdkContentLookup RenderContentLookupReader
    {
      get
      {
        return GetData(ProviderIds.ContentLookup) as RdkContentLookup;
      }
    }

    // On error, returns null
    public RdkContentLookup RenderContentLookupWriter
    {
      get
      {
        return GetData(ProviderIds.ContentLookup, true, true) as RdkContentLookup;
      }
    }
    
    public PreviewSettings PreviewSettingsReader
    {
      get
      {
        return GetData(ProviderIds.PreviewSettings, false, true) as PreviewSettings;
      }
    }

    public LinearWorkflow RenderContentLinearWorkflowReader
    {
      get
      {
        return GetData(ProviderIds.LinearWorkflow, false, true) as LinearWorkflow;
      }
    }
    
    public ContentPreviewRendered ContentPreviewRenderedReader
    {
      get
      {
        return GetData(ProviderIds.ContentPreviewRendered, false, true) as ContentPreviewRendered;
      }
    }
    
    //----- collections
    public RenderContentCollection RenderContentCollectionReader
    {
      get
      {
        return GetData(ProviderIds.ContentDisplayCollection) as RenderContentCollection;
      }
    }

    // On error, returns null
    public RenderContentCollection RenderContentCollectionWriter
    {
      get
      {
        return GetData(ProviderIds.ContentDisplayCollection, true, true) as RenderContentCollection;
      }
    }

    // On error, returns null
    public PreviewSettings PreviewSettingsWriter
    {
      get
      {
        return GetData(ProviderIds.PreviewSettings, true, true) as PreviewSettings;
      }
    }

    // On error, returns null
    public NewContentControlAssignBy NewContentControlAssignByWriter
    {
      get
      {
        return GetData(ProviderIds.NewContentControlAssignBy, true, true) as NewContentControlAssignBy;
      }
    }
    
    public NewContentControlAssignBy NewContentControlAssignByReader
    {
      get
      {
        return GetData(ProviderIds.NewContentControlAssignBy) as NewContentControlAssignBy;
      }
    }

    // On error, returns null
    public RdkEdit RdkEditWriter
    {
      get
      {
        return GetData(ProviderIds.RdkEdit, true, true) as RdkEdit;
      }
    }

    public TinyIcons TinyIconsReader
    {
      get
      {
        return GetData(ProviderIds.TinyIcons, false, true) as TinyIcons;
      }
    }

    #endregion

    #region ....................... Public methods ............................

    /// <summary>
    /// True while the listeners are attached. It guards RegisterControlEvents and
    /// UnRegisterControlEvents, so repeated calls neither subscribe twice nor unsubscribe twice.
    /// </summary>
    bool m_viewmodel_hook;    

    /// <summary>
    /// Counts of drop-down thumbs left visible and hidden by the last FilterContents pass; together
    /// they equal the drop-down count.
    /// </summary>
    int m_shown_contents;
    int m_filtered_contents;

    /// <summary>
    /// Filter last applied. CheckFilterAndSerachPattern compares the collection's current filter
    /// with this value to decide whether a refilter is needed.
    /// </summary>
    FilterContentByUsage m_filter;
    /// <summary>
    /// Set only by the kind-and-document constructor, whose native call adds the data sources;
    /// Dispose then deletes them through CppPointer.
    /// </summary>
    bool m_owns_all_controller_data_sources;

    public string Type
    {
      get
      {
        return m_type;
      }

      // Raises PropertyChanged named Type only when the value actually changes.
      set
      {
        if (value != m_type)
        {
          m_type = value;
          OnPropertyChanged();
        }
      }
    }

    public RenderContentCollection SelectedOverrideCollection
    {
      get { return RenderContentCollectionSelectionOverrideReader; }
    }

    public RenderContentCollection SelectedCollection
    {
      get { return RenderContentCollectionSelectionReader; }
    }
    
    /// <summary>
    /// Starts empty, so a collection whose pattern is null or empty does not count as a change on
    /// the first check.
    /// </summary>
    string m_search_pattern = "";
    /// <summary>
    /// Writes the pattern into the display collection and commits ContentDisplayCollection; nothing
    /// happens when no writer is available. When that change comes back as a
    /// ContentDisplayCollection event, OnDataChanged refilters only if the pattern or filter
    /// differs from the stored values.
    /// </summary>
    public void SetSearchPattern(string search_pattern)
    {
      RenderContentCollection coll = RenderContentCollectionWriter;
      if (coll != null)
      {
        coll.SetSearchPattern(search_pattern);
        Commit(ProviderIds.ContentDisplayCollection);
      }
    }

    public void HookListeners()
    {
      RegisterControlEvents();
    }

    public void UnHookListeners()
    {
      UnRegisterControlEvents();
    }


    /// <summary>
    /// Renders one thumb's preview at selection size on demand and returns it as an Eto bitmap. It
    /// returns null when either size is zero, the thumb has no content, or rendering does not
    /// return Ok. It uses a fresh job signature that is disposed on return, has no quick-preview
    /// fallback, and does not store the hash it builds.
    /// </summary>
    public Eto.Drawing.Bitmap RequestRenderedPreview(RDK.Controls.ThumbnailUI.InternalThumbData td)
    {
      if (ThumbWidth == 0 || ThumbHeight == 0)
        return null;

      var hash = new ContentHash();
      int width = ThumbWidth;
      int heigth = ThumbHeight;

      RenderContent c = td.Content;
      if (c == null)
          return null;

      hash.Hash = c.RenderHash;

      using (PreviewJobSignature pjs = new PreviewJobSignature())
      {
        // Reuses the thumb's PreviewAppearance or creates and stores one, then loads the content's
        // saved preview metadata into it so the render matches the saved appearance.
        PreviewSettings prevSets = PreviewSettingsReader;
        MetaData md = prevSets.MetaDataForContent(c);
        PreviewAppearance pa;

        if (td.PreviewAppearance != null)
        {
          pa = td.PreviewAppearance;
        }
        else
        {
          pa = new PreviewAppearance(c.CppPointer);
          td.PreviewAppearance = pa;
        }

        pa.FromMetaData(md);

        PreviewRenderResult rValue = PreviewRenderResult.Failed;
        Bitmap bitmap = GenerateRendercontentPreview(c, width, heigth, true, pjs, pa, ref rValue);

        Eto.Drawing.Bitmap etoBitmap = null;
        if (rValue == PreviewRenderResult.Ok)
        {
          etoBitmap = bitmap.ToEto();
        }

        return etoBitmap;
      }
    }

    #endregion

    #region ....................... Internal methods ............................

    /// <summary>
    /// Passes the TinyIcons provider to the shared helper that builds the small status icons for a
    /// content.
    /// </summary>
    public List<TinyIcon> GetTinyIcons(RenderContent content)
    {
        return RdkUtilities.GetTinyIcons(content, TinyIconsReader);
    }

    /// <summary>
    /// Dispatches on the provider id of the change. The checks are independent ifs, and each id
    /// triggers its own refresh: selection or environment changes rebuild the selection thumbs,
    /// parameter changes rename or re-render, rendered previews are attached to their thumbs,
    /// preview-setting changes re-render everything, and display-collection changes refilter.
    /// </summary>
    void OnDataChanged(Object sender, Rhino.UI.Controls.DataSource.EventInfoArgs args)
    {
      if (args.DataType == ProviderIds.NewContentControlAssignBy)
      {
        OnPropertyChanged("AssignBy");
      }

      if (args.DataType == ProviderIds.CurrentEnvironment)
      {
        DisplayData();
      }

      if (args.DataType == ProviderIds.ContentSelection || args.DataType == ProviderIds.ContentSelectionForChangeType)
      {
        DisplayData();
      }

      if (args.DataType == ProviderIds.ContentParam)
      {
        // The event info wraps a native pointer and is disposed after use. A Kind change
        // re-renders only when the content's kind matches this control's Kind.
        using (ContentParamEventInfo cpei = new ContentParamEventInfo(args.EventInfoPtr))
        {
          RenderContent content = cpei.Content();
          if (cpei.Type() == ContentParamEventInfo.Types.Name)
          {
            UpdateName(content);
          }

          if (cpei.Type() == ContentParamEventInfo.Types.Kind && Kind == GetKindFromContent(content))
          {
            CreatePreviewImageForNewContentControlAndDropDown(content);
          }
        }
      }

      if (args.DataType == ProviderIds.ContentUpdatePreview)
      {
        using (ContentUpdatePreviewEventInfo cupei = new ContentUpdatePreviewEventInfo(args.EventInfoPtr))
        {
          RenderContent content = cupei.Content();
          if (Kind == GetKindFromContent(content))
          {
            CreatePreviewImageForNewContentControlAndDropDown(content);
          }
        }
      }

      // Asynchronous preview renders finish here, and HandleContentPreviewRender matches them to
      // thumbs by job signature.
      if (args.DataType == ProviderIds.ContentPreviewRendered)
      {
        HandleContentPreviewRender();
      }

      // Only the sides that have subscribers are refreshed. Passing true forces a re-render even
      // when render hashes are unchanged.
      if (args.DataType == ProviderIds.PreviewSettings)
      {
        if (DropDownChanged != null)
        {
          GetDropDownPreviewSettings();
          CreateDropDownPreviewImagesAll(true);
        }

        if (PropertyChanged != null)
        {
          CreatePreviewImagesAll(true);
        }
      }

      // Refilters only when the filter or pattern really changed, so other display-collection
      // updates leave the Hidden flags as they are.
      if (args.DataType == ProviderIds.ContentDisplayCollection)
      {
        RenderContentCollection collection = RenderContentCollectionReader;
        if (collection != null && CheckFilterAndSerachPattern(collection))
        {
          FilterContents();
        }
      }
    }

    /// <summary>
    /// Copies the collection's filter and search pattern into m_filter and m_search_pattern and
    /// returns true if either differed. A null pattern counts as empty, so null after empty is not
    /// a change. Because the new values are stored, a second call with an unchanged collection
    /// returns false.
    /// </summary>
    bool CheckFilterAndSerachPattern(RenderContentCollection collection)
    {
      bool filter_changed = false;

      // check filter
      FilterContentByUsage new_filter = collection.GetFilterContentByUsage(); ;
      if(new_filter != m_filter)
      {
        m_filter = new_filter;
        filter_changed = true;
      }

      string search_pattern = collection.GetSearchPattern();
      if (search_pattern == null)
        search_pattern = string.Empty;

      // check search pattern
      if (!m_search_pattern.Equals(search_pattern))
      {
        m_search_pattern = search_pattern;
        filter_changed = true;
      }

      return filter_changed;
    }

    /// <summary>
    /// Recomputes Hidden on every drop-down thumb from the stored filter and pattern, and recounts
    /// both groups. Example: five thumbs with two hidden give m_filtered_contents 2 and
    /// m_shown_contents 3. It raises PropertyChanged, not DropDownChanged, for Filter and
    /// DropDownCollection.
    /// </summary>
    public void FilterContents()
    {
      // reset collections to check again
      m_shown_contents = 0;
      m_filtered_contents = 0;

      // check senseful content configuration per usage
      foreach (InternalThumbData thumb in m_dropdown_content_collection)
      {
        thumb.SetHidden(m_filter, m_search_pattern);
        if (thumb.Hidden)
        {
          // count the filtered contents
          m_filtered_contents++;
        } 
        else
        {
          // count the shown contents
          m_shown_contents++;
        }
      }

      OnPropertyChanged("Filter");
      OnPropertyChanged("DropDownCollection");
    }

    /// <summary>
    /// determines the kind of a content based on its type
    /// </summary>
    /// <param name="content">the content to check</param>
    /// <returns>the kind of the content</returns>
    RenderContentKind GetKindFromContent(RenderContent content)
    {
      // Texture is tested before Material and Environment. A null content fails every is test and
      // yields None.
      if (content is RenderTexture)
        return RenderContentKind.Texture;
      else if (content is RenderMaterial)
        return RenderContentKind.Material;
      else if (content is RenderEnvironment)
        return RenderContentKind.Environment;

      return RenderContentKind.None;
    }

    /// <summary>
    /// Attaches OnDataChanged and the per-item PropertyChanged handlers for both collections.
    /// Thumbs added during a rebuild get their handlers here, when the rebuild re-registers.
    /// </summary>
    void RegisterControlEvents()
    {
      if (!m_viewmodel_hook)
      {
        DataChanged += OnDataChanged;
        m_collection.CollectionChanged += OnCollectionChanged;
        foreach (InternalThumbData d in m_collection)
        {
          d.PropertyChanged += InternalThumbDataElementViewModelPropertyChanged;
        }

        m_dropdown_content_collection.CollectionChanged += OnDropDownCollectionChanged;
        foreach (InternalThumbData d in m_dropdown_content_collection)
        {
          d.PropertyChanged += DropDownInternalThumbDataElementViewModelPropertyChanged;
        }

        m_viewmodel_hook = true;
      }
    }

    /// <summary>
    /// Detaches the same handlers. Rebuilds call this first, so the thumbs they add, remove or edit
    /// trigger none of this class's handlers until RegisterControlEvents runs again.
    /// </summary>
    void UnRegisterControlEvents()
    {
      if (m_viewmodel_hook)
      {
        DataChanged -= OnDataChanged;
        m_collection.CollectionChanged -= OnCollectionChanged;
        m_dropdown_content_collection.CollectionChanged -= OnDropDownCollectionChanged;
        foreach (InternalThumbData d in m_collection)
        {
          d.PropertyChanged -= InternalThumbDataElementViewModelPropertyChanged;
        }
        foreach (InternalThumbData d in m_dropdown_content_collection)
        {
          d.PropertyChanged -= DropDownInternalThumbDataElementViewModelPropertyChanged;
        }

        m_viewmodel_hook = false;
      }
    }

    /// <summary>
    /// On Remove, each removed thumb's handler is detached. On Add, DisplayData runs once per added
    /// item. Rebuilds in this class add thumbs while unhooked, so their additions do not reach this
    /// handler.
    /// </summary>
    void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      // Handle added and Removed events from Collection
      if (e.Action == NotifyCollectionChangedAction.Remove)
      {
        foreach (InternalThumbData d in e.OldItems)
        {
          d.PropertyChanged -= InternalThumbDataElementViewModelPropertyChanged;
        }
      }

      if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
      {
        foreach (InternalThumbData d in e.NewItems)
        {
          DisplayData();
        }
      }
    }

    /// <summary>
    /// Same as OnCollectionChanged but for drop-down thumbs and their handler; an addition also
    /// calls DisplayData, which rebuilds the selection side.
    /// </summary>
    void OnDropDownCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      // Handle added and Removed events from DropDownCollection
      if (e.Action == NotifyCollectionChangedAction.Remove)
      {
        foreach (InternalThumbData d in e.OldItems)
        {
          d.PropertyChanged -= DropDownInternalThumbDataElementViewModelPropertyChanged;
        }
      }

      if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
      {
        foreach (InternalThumbData d in e.NewItems)
        {
          DisplayData();
        }
      }
    }

    /// <summary>
    /// Reacts only when Selected turns true: it looks the thumb's content up by id and writes it as
    /// a one-item selection through SelectContents. Deselection and other property changes are
    /// ignored.
    /// </summary>
    public void InternalThumbDataElementViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      RdkContentLookup rcl = RenderContentLookupReader;
      InternalThumbData td = (InternalThumbData)sender;

      string name = td.Name;
      Guid id = td.Id;
      RenderContent t = rcl.LookUpContent(id);

      if (e.PropertyName.CompareTo("Selected") == 0 && td.Selected == true)
      {
        using (RenderContentCollection selectedcollection = new RenderContentCollection())
        {
          selectedcollection.Append(t);
          SelectContents(selectedcollection);
        }
      }
    }

    /// <summary>
    /// Same selection logic as the handler above, wrapped in an undo step. The undo label is chosen
    /// by m_usage; a usage other than the four listed keeps the empty label.
    /// </summary>
    public void DropDownInternalThumbDataElementViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      string undostr1 = Localization.LocalizeString("Skylight content changed", 1122);
      string undostr2 = Localization.LocalizeString("Reflection content changed", 1123);
      string undostr3 = Localization.LocalizeString("Background content changed", 1124);
      string undostr4 = Localization.LocalizeString("Content changed", 1125);
      string undostr = "";
      if (m_usage == Usage.kAny)
        undostr = undostr4;
      if (m_usage == Usage.kBackground)
        undostr = undostr3;
      if (m_usage == Usage.kReflection)
        undostr = undostr2;
      if (m_usage == Usage.kSkylighting)
        undostr = undostr1;

      using (NewUndoHelper(undostr))
      {
        RdkContentLookup rcl = RenderContentLookupReader;
        InternalThumbData td = (InternalThumbData)sender;

        string name = td.Name;
        Guid id = td.Id;
        RenderContent t = rcl.LookUpContent(id);

        if (e.PropertyName.CompareTo("Selected") == 0 && td.Selected == true)
        {
          using (RenderContentCollection selectedcollection = new RenderContentCollection())
          {
            selectedcollection.Append(t);
            SelectContents(selectedcollection);
          }
        }
      }
    }

    /// <summary>
    /// Stores the assign-by mode in its provider and commits it; the resulting AssignBy
    /// notification is raised from OnDataChanged.
    /// </summary>
    public void SetAssignBy(Rhino.Render.DataSources.AssignBys assign)
    {
      NewContentControlAssignBy nccab = NewContentControlAssignByWriter;

      if (nccab != null)
      {
        nccab.Set(assign);
        Commit(ProviderIds.NewContentControlAssignBy);
      }
    }

    /// <summary>
    /// Falls back to Contents when the assign-by provider is absent.
    /// </summary>
    public Rhino.Render.DataSources.AssignBys GetAssignBy()
    {
      NewContentControlAssignBy nccab = NewContentControlAssignByReader;
      if (nccab != null)
      {
        return nccab.Get();
      }
      return Rhino.Render.DataSources.AssignBys.Contents;
    }

    /// <summary>
    /// In the general kAny usage with an assign-by mode other than Contents, returns a new empty
    /// collection so that nothing shows as selected. Otherwise returns the selection provider's
    /// collection.
    /// </summary>
    public RenderContentCollection GetSelection()
    {
      RenderContentCollection selected_contents = new RenderContentCollection();
      if (m_usage == Usage.kAny && GetAssignBy() != Rhino.Render.DataSources.AssignBys.Contents)
        return selected_contents;

      selected_contents?.Dispose();
      return RenderContentCollectionSelectionReader;
    }

    public void SelectContentsSelectionOverride(RenderContentCollection ui_selected_contents)
    {
      // UI.Controls.DataSource.ProviderIds.ContentSelectionOverride can only hold one content
      // For environments this provider only holds the selection state e.g. skylighting is selected
      // This information is used for drawing a checkmark in the preview. Unless the content is set here, the preview is drawn without a check

      RenderContentCollection override_selected_contents = RenderContentCollectionSelectionOverrideWriter;
      if (override_selected_contents != null)
      {
        // Clears before Set so the single slot holds only the new content.
        override_selected_contents.Clear();
        override_selected_contents.Set(ui_selected_contents);
        Commit(ProviderIds.ContentSelectionOverride);
      }
    }

    /// <summary>
    /// Copies the incoming contents into a new collection. It then either clears the selection
    /// provider, for empty input, or hands the copy over with Set, and commits ContentSelection.
    /// Environment controls wrap this in an undo step; for other kinds the conditional using
    /// receives null, which C# accepts, so no undo step is recorded.
    /// </summary>
    public void SelectContents(RenderContentCollection ui_selected_contents)
    {
      RenderContentCollection selected_contents = new RenderContentCollection();

      for (int i = 0; i < ui_selected_contents.Count(); i++)
      {
        RenderContent content = ui_selected_contents.ContentAt(i);
        selected_contents.Append(content);
      }

      // Lets keep the selected_contents here, we must give it to write_collection
      RenderContentCollection write_collection = RenderContentCollectionSelectionWriter;
      bool undo_requried = m_kind == RenderContentKind.Environment;
      using (undo_requried ? NewUndoHelper(Localization.LocalizeString("Change environment", 211)) : null)
      {
        if (selected_contents.Count() == 0)
        {
          write_collection.Clear();
        }
        else
        {
          write_collection.Set(selected_contents);
          // from HERE one must not use or touch selected_contents !!! write_collection has els transferred ownership of content.
          // ... and that's why we use Set here instead of Append.
          selected_contents = null;
        }
        Commit(ProviderIds.ContentSelection);
      }
      // Disposes the copy only when it was not handed over, that is when the input was empty.
      selected_contents?.Dispose();
    }

    /// <summary>
    /// Runs the RdkEdit action on a one-item collection inside an undo step.
    /// </summary>
    public void OnContentEdit(RenderContent content)
    {
      using (NewUndoHelper(Localization.LocalizeString("Content edit", 259)))
      {
        RdkEdit rdk_edit = RdkEditWriter;
        using (RenderContentCollection selected_contents = new RenderContentCollection())
        {
          selected_contents.Append(content);
          rdk_edit.Execute(selected_contents);
          Commit(ProviderIds.RdkEdit);
        }
      }
      // display name changes
      DisplayData();
    }

    public void SetSelected(List<Guid> list)
    {
    }

    /// <summary>
    /// Copies size, units and labels from the preview settings into the fields, forces Mode to
    /// Preview, and raises DropDownChanged named DropDownPreviewSettings. Listeners are detached
    /// meanwhile and reattached in finally, even when the body throws and the catch swallows the
    /// exception.
    /// </summary>
    public void GetDropDownPreviewSettings()
    {
      UnRegisterControlEvents();
      try
      {
        PreviewSettings ps = PreviewSettingsReader;
        m_mode = Rhino.Render.DataSources.Modes.Preview;
        m_size = ps.Size();
        m_show_units = ps.ShowUnits();
        m_show_labels = ps.ShowLabels();
        OnDropDownChanged("DropDownPreviewSettings");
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
    /// Copies name, id and content reference from the content onto an existing thumb.
    /// </summary>
    void UpdateStrings(InternalThumbData data, RenderContent content)
    {
      data.Name = content.Name;
      data.Id = content.Id;
      data.Content = content;
    }

    /// <summary>
    /// Scans the whole selection collection by id; if nothing matches, the update is skipped.
    /// </summary>
    void UpdateThumbnailData(RenderContent content)
    {
      InternalThumbData itd = GetInternalThumbDataFromCollcetion(content.Id);
      UpdateInternalThumbnailData(itd, content);
    }

    void UpdateInternalThumbnailData(InternalThumbData data, RenderContent content)
    {
      if (data == null)
        return;

      UpdateStrings(data, content);
      UpdateContent = data;
    }

    /// <summary>
    /// Compares the finished render's job signature first with the selection hash. That case
    /// applies only to thumb 0, and only if its id still equals the hash id. It then compares the
    /// signature with the drop-down hashes and stops at the first drop-down thumb that exists. Each
    /// matching thumb gets the rendered bitmap and is announced through PreviewInternalThumbData or
    /// DropDownPreviewInternalThumbData.
    /// </summary>
    void HandleContentPreviewRender()
    {
      UnRegisterControlEvents();
      ContentPreviewRendered cpr = ContentPreviewRenderedReader;
      PreviewJobSignature pjs = cpr.JobSignature();

      if (m_content_hash != null && m_collection.Count > 0 && m_content_hash.PJS != null && pjs.Compare(m_content_hash.PJS))
      {
        InternalThumbData itd = m_collection[0];
        if (itd.Id == m_content_hash.Id)
        {
          Bitmap bitmap = cpr.Dib();
          if (bitmap != null)
          {
            itd.Image = bitmap.ToEto();
            PreviewInternalThumbData = itd;
          }
        }
      }

      foreach (ContentHash hash in m_dropdown_content_hash_collection)
      {
        if (hash.PJS != null && pjs.Compare(hash.PJS))
        {
          InternalThumbData itd = GetDropDownInternalThumbDataFromCollection(hash.Id);
          if (itd != null)
          {
            Bitmap bitmap = cpr.Dib();
            itd.Image = bitmap.ToEto();
            DropDownPreviewInternalThumbData = itd;
            break;
          }
        }
      }
      RegisterControlEvents();
    }

    /// <summary>
    /// Checks only index 0, the one selection thumb that gets previews.
    /// GetInternalThumbDataFromCollcetion scans every thumb instead.
    /// </summary>
    InternalThumbData GetInternalThumbDataFromCollection(Guid uuid)
    {
      if (m_collection.Count > 0 && m_collection[0].Id == uuid)
        return m_collection[0];

      return null;
    }

    InternalThumbData GetDropDownInternalThumbDataFromCollection(Guid uuid)
    {
      foreach (InternalThumbData d in m_dropdown_content_collection)
      {
        if (d.Id.Equals(uuid))
          return d;
      }
      return null;
    }

    public void SelectInternalThumbData(Guid id)
    {
    }

    int FindThumbByIndex(Guid id)
    {
      return -1;
    }

    #endregion

    #region .................... Internal stuff ....................

    /// <summary>
    /// Standalone control for one document. The native call adds the controller's data sources
    /// using the document's runtime serial number, and the ownership flag makes Dispose delete them
    /// again. Shape starts as Sphere and usage as kAny.
    /// </summary>
    public NewContentCtrlViewModel(RenderContentKind kind, Rhino.RhinoDoc doc)
    {
      m_collection = new ObservableCollection<InternalThumbData>();
      m_dropdown_content_collection = new ObservableCollection<InternalThumbData>();
      m_dropdown_render_content_collection = new List<RenderContent>();
      m_dropdown_content_hash_collection = new List<ContentHash>();
      m_shape = Rhino.Render.DataSources.Shapes.Sphere;
      m_mode = Rhino.Render.DataSources.Modes.Preview;
      m_usage = Usage.kAny;
      m_size = Rhino.Render.DataSources.Sizes.Large;

      UnsafeNativeMethods.RdkNewContentCtrl_AddDataSources(doc.RuntimeSerialNumber, CppPointer, (UInt32)kind);
      m_owns_all_controller_data_sources = true;
    }

    /// <summary>
    /// Environment slot inside a render-settings section. Usages other than kAny get a Rectangle
    /// preview shape. The two native data sources created here are kept so Dispose can delete them.
    /// </summary>
    public NewContentCtrlViewModel(
      Rhino.UI.Controls.EtoCollapsibleSection section, 
      Usage usage, 
      Rhino.Render.DataSources.RdkRenderSettingsBackEnd BackEnd
    )
    {
      m_collection = new ObservableCollection<InternalThumbData>();
      m_dropdown_content_collection = new ObservableCollection<InternalThumbData>();
      m_dropdown_render_content_collection = new List<RenderContent>();
      m_dropdown_content_hash_collection = new List<ContentHash>();

      if (usage == Usage.kAny)
        m_shape = Rhino.Render.DataSources.Shapes.Sphere;
      else
        m_shape = Rhino.Render.DataSources.Shapes.Rectangle;

      m_mode = Rhino.Render.DataSources.Modes.Preview;
      m_usage = usage;
      m_size = Rhino.Render.DataSources.Sizes.Large;

      m_pDataSource_SelectionToCurrEnvConverter = UnsafeNativeMethods.RdkEnvironmentNCCDatasource((int)m_usage, 1, section.CppPointer, CppPointer, BackEnd.CppPointer);
      m_pDataSource_SelectionOverride = UnsafeNativeMethods.RdkEnvironmentNCCSelectionOverrideDatasource(CppPointer, BackEnd.CppPointer);
    }

    /// <summary>
    /// Attaches to an existing native controller. No data-source pointer is kept and the ownership
    /// flag stays false, so Dispose deletes no data sources.
    /// </summary>
    public NewContentCtrlViewModel(IntPtr controller, Usage usage)
    {
      m_collection = new ObservableCollection<InternalThumbData>();
      m_dropdown_content_collection = new ObservableCollection<InternalThumbData>();
      m_dropdown_render_content_collection = new List<RenderContent>();
      m_dropdown_content_hash_collection = new List<ContentHash>();

      if (usage == Usage.kAny)
        m_shape = Rhino.Render.DataSources.Shapes.Sphere;
      else
        m_shape = Rhino.Render.DataSources.Shapes.Rectangle;

      m_mode = Rhino.Render.DataSources.Modes.Preview;
      m_usage = usage;
      m_size = Rhino.Render.DataSources.Sizes.Large;

      UnsafeNativeMethods.RdkNCCDatasource((int)m_usage, 1, controller, CppPointer);
    }

    /// <summary>
    /// Runs its body once, guarded by bDispose. It deletes the native data sources this instance
    /// holds, disposes every thumb in both collections and the preview data of every hash, and then
    /// calls the base Dispose.
    /// </summary>
    protected override void Dispose(bool isDisposing)
    {
      if (!bDispose)
      {
        if (m_pDataSource_SelectionToCurrEnvConverter != IntPtr.Zero)
        {
          UnsafeNativeMethods.IRhinoUiDataSource_DeleteThis(m_pDataSource_SelectionToCurrEnvConverter);
        }

        if (m_pDataSource_SelectionOverride != IntPtr.Zero)
        {
          UnsafeNativeMethods.IRhinoUiDataSource_DeleteThis(m_pDataSource_SelectionOverride);
          m_pDataSource_SelectionOverride = IntPtr.Zero;
        }

        if (m_owns_all_controller_data_sources)
        {
          UnsafeNativeMethods.RdkNewContentCtrl_DeleteDataSources(CppPointer);
        }

        RDK.Controls.ThumbnailUI.ThumbDataCollection.DisposeAndClear(m_collection);
        RDK.Controls.ThumbnailUI.ThumbDataCollection.DisposeAndClear(m_dropdown_content_collection);

        if (m_content_hash != null)
        {
          m_content_hash.DisposePreviewData();
        }

        foreach (ContentHash ch in m_dropdown_content_hash_collection)
        {
          ch?.DisposePreviewData();
        }
        base.Dispose(isDisposing);
        bDispose = true;
      }
    }

    /// <summary>
    /// Hash and job signature of the single selection preview. Null makes CreatePreviewImagesAll
    /// build a new one; DisplayData and RefreshSelectedInUI reset it to force that path.
    /// </summary>
    RDK.Controls.ThumbnailUI.ContentHash m_content_hash; // makina hash for preview image
    RDK.Controls.ThumbnailUI.InternalThumbData m_dropdown_preview_thumb_data;

    /// <summary>
    /// Slot this control serves. It picks the preview shape and the undo label, and decides whether
    /// assign-by affects the selection shown in the drop-down.
    /// </summary>
    Usage m_usage;
    RDK.Controls.ThumbnailUI.InternalThumbData m_preview_thumb_data;
    RDK.Controls.ThumbnailUI.InternalThumbData m_content_to_update;
        
    /// <summary>
    /// Native data sources created by the section constructor; IntPtr.Zero means there is nothing
    /// to delete.
    /// </summary>
    IntPtr m_pDataSource_SelectionToCurrEnvConverter = IntPtr.Zero;
    IntPtr m_pDataSource_SelectionOverride = IntPtr.Zero;
    private bool bDispose;
    private bool m_no_image;
    
    /// <summary>
    /// Rebuilds the drop-down thumbs from the display collection in a fixed order. First come
    /// contents whose id is in the kind-dependent default list. Next come contents in the order of
    /// the preview settings' metadata entries, then all the rest. Example: a collection of default
    /// D plus A, B and C, with metadata for C then A, gives D, C, A, B. Afterwards it refilters and
    /// raises DropDownChanged named DropDownCollection.
    /// </summary>
    public void DisplayDropDownContents()
    {
      UnRegisterControlEvents();
      try
      {
        if (DropDownChanged == null) return; // no using when its null
        
        m_dropdown_render_content_collection.Clear();
        ThumbDataCollection.DisposeAndClear(m_dropdown_content_collection);

        RenderContentCollection rcc = RenderContentCollectionReader;

        // Non-default contents wait here by id until they are placed by metadata order or by the
        // final pass.
        Dictionary<Guid, RenderContent> content_for_meta_in_preview = new Dictionary<Guid, RenderContent>();
        List<Guid> default_material_ids = new List<Guid>();
        // One fixed id is added for each of the three kind flags set in m_kind; contents with
        // those ids are placed first.
        if(m_kind.HasFlag(RenderContentKind.Material))
         default_material_ids.Add(new Guid("defadefa-defa-defa-defa-defadefadefa"));
        if (m_kind.HasFlag(RenderContentKind.Environment))
          default_material_ids.Add(new Guid("defaeeee-defa-eeee-defa-eeeedefaeeee"));
        if (m_kind.HasFlag(RenderContentKind.Texture))
          default_material_ids.Add(new Guid("00000000-0000-0000-0000-000000000000"));

        List<RenderContent> defaults = new List<RenderContent>();

        foreach (RenderContent rc in rcc)
        {
          if (!default_material_ids.Contains(rc.Id))
            content_for_meta_in_preview.Add(rc.Id, rc);
          else
            defaults.Add(rc);
        }

        if (defaults != null)
        {
          foreach (RenderContent rc in defaults)
          {
            AddDropDownContent(rc);
          }
        }

        PreviewSettings preview_settings = PreviewSettingsReader;
        if (preview_settings != null)
        {
          // Walks the metadata from the start. Entries for default ids, or for ids missing from
          // the collection, are skipped. Each placed content is removed from the dictionary so the
          // final pass does not add it again.
          preview_settings.ResetMetaDataIterator();
          MetaData md = preview_settings.NextMetaData();
          while (md != null)
          {
            Guid uuid = md.ContentInstanceId();
            if (!default_material_ids.Contains(uuid))
            {
              RenderContent rc;
              content_for_meta_in_preview.TryGetValue(uuid, out rc);
              if (rc != null)
              {
                AddDropDownContent(rc);
                content_for_meta_in_preview.Remove(uuid);
              }
            }
            md = preview_settings.NextMetaData();
          }
        }

        // all the rest
        foreach (KeyValuePair<Guid, RenderContent> entry in content_for_meta_in_preview)
        {
          // Whatever is left has no metadata entry and is appended in the dictionary's enumeration
          // order.
          AddDropDownContent(entry.Value);
        }

        // Check filter and search pattern and collections
        bool filter_changed = false;
        // The counters are reset here and recounted by FilterContents below.
        m_shown_contents = 0;
        m_filtered_contents = 0;
        // Stores the current filter and pattern so that FilterContents applies them.
        filter_changed = CheckFilterAndSerachPattern(rcc);
        if (filter_changed)
        {
          OnPropertyChanged("Filter");
        }
        FilterContents();

        OnDropDownChanged("DropDownCollection");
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
    /// Rebuilds the selection thumbs unless the first selected content is already the thumb at
    /// index 0, in which case nothing changes. On a rebuild it renders a preview with a fresh hash
    /// unless NoImage is set, then raises PropertyChanged named Collection.
    /// </summary>
    public void DisplayData()
    {
      UnRegisterControlEvents();
      try
      {
        // There are two cases, we need to update from outside and from the NCC because of a selection change in the NCC
        RenderContent new_selected = GetSelectionFromDatasource();
        bool update_from_ncc = true;
        if (new_selected != null && m_collection.Count > 0)
        {
          if (new_selected.Id == m_collection[0].Id)
            update_from_ncc = false;
        }

        if(update_from_ncc)
        {
          ThumbDataCollection.DisposeAndClear(m_collection);
          int count = 0;
          count = GetDisplayContent();
          m_nmbofselected = count;

          if (m_nmbofselected > 0)
          {
            if (!m_no_image)
            {
              m_content_hash = null;
              CreatePreviewImagesAll(true);
            }
          }

          OnPropertyChanged("Collection");
        }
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
    /// Returns the first content in the selection, or null when no selection provider is available;
    /// the iterator is disposed before returning.
    /// </summary>
    RenderContent GetSelectionFromDatasource()
    {
      RenderContentCollection selection = RenderContentCollectionSelectionReader;
      if (selection == null)
        return null;

      ContentCollectionIterator ccl = selection.Iterator();
      RenderContent content = ccl.First();
      ccl?.Dispose();

      return content;
    }

    /// <summary>
    /// Like DisplayData, but takes the contents from the argument, always rebuilds and ignores
    /// NoImage. Each thumb is added in collection order.
    /// </summary>
    public void RefreshSelectedInUI(RenderContentCollection collection)
    {
      UnRegisterControlEvents();
      try
      {
        ThumbDataCollection.DisposeAndClear(m_collection);

        m_nmbofselected = collection.Count();

        for (int i = 0; i < collection.Count(); i++)
        {
          AddContentData(collection.ContentAt(i));
        }

        if (m_nmbofselected > 0)
        {
          m_content_hash = null;
          CreatePreviewImagesAll(true);
        }

        OnPropertyChanged("Collection");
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
    /// Adds one thumb per selected content in iteration order and returns how many were added, or 0
    /// when there is no selection provider.
    /// </summary>
    int GetDisplayContent()
    {
      int count = 0;
      RenderContentCollection selection = RenderContentCollectionSelectionReader;
      if (selection == null)
        return count;

      ContentCollectionIterator ccl = selection.Iterator();
      RenderContent content = ccl.First();
      while (content != null)
      {
        count++;
        AddContent(content);
        content = ccl.Next();
      }

      ccl?.Dispose();
      return count;
    }

    /// <summary>
    /// Fallback renderer that returns null unless GL preview is enabled and both pa and c are
    /// present. Zero sizes default to the drop-down size. The scene server gets the appearance's
    /// rotation and scale, and sizes are multiplied by m_screen_scale just before rendering, so 96
    /// at scale 2.0 gives 192. The outcome is reported through rValue.
    /// </summary>
    public Bitmap GenerateQuickContentPreview(RenderContent c, bool bSuppressLocalMapping, PreviewAppearance pa, SceneServerDataUsage usage, int reason, ref Rhino.Commands.Result rValue, int width = 0, int heigth = 0)
    {
      if (RdkUtilities.EnableGLPreview())
      {
        if (pa == null || c == null)
          return null;

        if (width == 0)
          width = DropDownThumbWidth;
        if (heigth == 0)
          heigth = DropDownThumbHeight;

        using (SceneServerData ssd = new SceneServerData(pa, usage))
        {
          using (PreviewSceneServer pss = c.NewPreviewSceneServer(ssd))
          {
            if (pss != null)
            {
              pss.ApplyRotation(pa.RotationX(), pa.RotationY(), pa.RotationType());
              pss.SetSceneScale(pa.Scale);
            }

            width = (int)(m_screen_scale * width);
            heigth = (int)(m_screen_scale * heigth);

            return RenderContent.GenerateQuickContentPreview(RenderContentLinearWorkflowReader, c, width, heigth, pss, bSuppressLocalMapping, reason, ref rValue);
          }
        }
      }
      return null;
    }
    /// <summary>
    /// Replaces all stored preview metadata with one entry for the given thumb, or with none when
    /// the thumb or its appearance is null, then commits PreviewSettings. Listeners stay detached
    /// through the commit and are reattached afterwards.
    /// </summary>
    public void SaveMetaData(RDK.Controls.ThumbnailUI.InternalThumbData thumb)
    {
      UnRegisterControlEvents();

      PreviewSettings ps = PreviewSettingsWriter;
      if (ps == null)
      {
        return;
      }

      ps.ClearMetaData();

      using (MetaDataProxy md = new MetaDataProxy())
      {
        if (thumb != null && thumb.PreviewAppearance != null)
        {
          md.SetContentInstanceId(thumb.Id);
          thumb.PreviewAppearance.ToMetaData(md);
          PreviewSettingsWriter.AddMetaData(md);
        }

        Commit(ProviderIds.PreviewSettings);

        // after the changes, register the events
        RegisterControlEvents();
      }
    }
            
    /// <summary>
    /// Renders the preview of the first selection thumb only. Without a hash it builds one, renders
    /// with the full renderer, falls back to the quick swatch preview, and stores the hash. With a
    /// hash it re-renders only when force is set or the render hash changed, and that branch has no
    /// quick fallback. The job signature kept in the hash is what HandleContentPreviewRender
    /// compares later.
    /// </summary>
    public void CreatePreviewImagesAll(bool force = false)
    {
      if (ThumbWidth == 0 || ThumbHeight == 0)
        return;

      if (m_collection.Count == 0)
        return;

      if (m_content_hash == null)
      {
        ContentHash hash = new ContentHash();

        InternalThumbData itd = m_collection[0];
        RenderContent c = itd.Content;

        hash.Hash = c.RenderHash;
        hash.Id = m_collection[0].Id;

        PreviewJobSignature pjs = null;
        PreviewSettings prevSets = PreviewSettingsReader;
        MetaData md = prevSets.MetaDataForContent(c);

        PreviewAppearance pa;
        if (itd.PreviewAppearance != null)
        {
          pa = itd.PreviewAppearance;
        }
        else
        {
          pa = new PreviewAppearance(c.CppPointer);
          itd.PreviewAppearance = pa;
        }

        pa.FromMetaData(md);

        if (hash.PJS == null)
        {
          pjs = new PreviewJobSignature();
        }
        else
        {
          pjs = hash.PJS;
        }

        PreviewRenderResult rValue = PreviewRenderResult.Failed;
        Bitmap bitmap = GenerateRendercontentPreview(c, ThumbWidth, ThumbHeight, true, pjs, pa, ref rValue);

        Eto.Drawing.Bitmap etoBitmap = null;
        if (rValue == PreviewRenderResult.Ok) // ok
        {
          etoBitmap = bitmap.ToEto();
          itd.Image = etoBitmap;
        }
        else
        {
          Rhino.Commands.Result result = Rhino.Commands.Result.Nothing;
          bitmap = GenerateQuickContentPreview(c, true, pa, SceneServerDataUsage.swatch, reason: 99, ref result, ThumbWidth, ThumbHeight);
          if (result == Rhino.Commands.Result.Success)
          {
            etoBitmap = bitmap.ToEto();
            itd.Image = etoBitmap;
          }
        }

        hash.PJS = pjs;
        hash.Bitmap = etoBitmap;
        m_content_hash = hash;
      }
      else
      {
        InternalThumbData itd = m_collection[0];
        RenderContent c = itd.Content;
        // Example: after a material edit changes RenderHash, this branch re-renders even when
        // force is false; with the same hash and force false it does nothing.
        if (force || m_content_hash.Hash != c.RenderHash)
        {
          m_content_hash.Hash = c.RenderHash;

          PreviewJobSignature pjs = null;
          PreviewSettings prevSets = PreviewSettingsReader;
          MetaData md = prevSets.MetaDataForContent(c);
          PreviewAppearance pa;
          if (itd.PreviewAppearance != null)
          {
            pa = itd.PreviewAppearance;
          }
          else
          {
            pa = new PreviewAppearance(c.CppPointer);
            itd.PreviewAppearance = pa;
          }

          pa.FromMetaData(md);

          if (m_content_hash.PJS == null)
          {
            pjs = new PreviewJobSignature();
          }
          else
          {
            pjs = m_content_hash.PJS;
          }

          PreviewRenderResult rValue = PreviewRenderResult.Failed;
          Bitmap bitmap = GenerateRendercontentPreview(c, ThumbWidth, ThumbHeight, true, pjs, pa, ref rValue);

          Eto.Drawing.Bitmap etoBitmap = null;
          if (rValue == PreviewRenderResult.Ok)
          {
            etoBitmap = bitmap.ToEto();
            itd.Image = etoBitmap;
          }

          m_content_hash.PJS = pjs;
          m_content_hash.Bitmap = etoBitmap;
        }
      }

      return;
    }

    void AddDropDownContent(RenderContent content)
    {
      InternalThumbData itd = AddDropdDownContentData(content);
    }

    /// <summary>
    /// Keeps the two lists in step: the thumb goes into the observable collection and its content
    /// into the list beside it, at the same position.
    /// </summary>
    InternalThumbData AddDropdDownContentData(RenderContent content)
    {
      InternalThumbData itd = GetDropDownContentData(content);
      m_dropdown_content_collection.Add(itd);
      m_dropdown_render_content_collection.Add(content);
      return itd;
    }

    /// <summary>
    /// Marks the thumb selected when its content is first in the selection. This always applies to
    /// the three environment usages, and applies to kAny only while assign-by is Contents.
    /// </summary>
    InternalThumbData GetDropDownContentData(RenderContent content)
    {
      InternalThumbData itd;
      bool selected = false;
      string name = content.Name;

      bool bSelected = CheckIfContentSelected(content);
      if (m_usage == Usage.kBackground || m_usage == Usage.kReflection || m_usage == Usage.kSkylighting)
      {
        selected = bSelected;
      }
      else if (m_usage == Usage.kAny)
      {
        Rhino.Render.DataSources.AssignBys assign_by = GetAssignBy();
        if (assign_by == Rhino.Render.DataSources.AssignBys.Contents)
        {
          selected = bSelected;
        }
      }

      itd = new InternalThumbData();
      itd.Name = name;
      itd.Id = content.Id;
      itd.Selected = selected;
      itd.Content = content;
      return itd;
    }

    /// <summary>
    /// Compares only against the first content of the selection, which matches the single-selection
    /// use of this control.
    /// </summary>
    bool CheckIfContentSelected(RenderContent content)
    {
      bool bSelected = false;
      RenderContentCollection selection = RenderContentCollectionSelectionReader;
      ContentCollectionIterator cci = selection.Iterator();
      RenderContent rc = cci.First();
      if (rc != null)
      {
        if (rc.Id == content.Id)
        {
          bSelected = true;
        }
      }
      cci?.Dispose();
      return bSelected;
    }


    InternalThumbData GetDropDownDataFromCollcetion(Guid uuid)
    {
      foreach (InternalThumbData d in m_dropdown_content_collection)
      {
        if (d.Id.Equals(uuid))
          return d;
      }
      return null;
    }

    /// <summary>
    /// Finds a drop-down content by id in the list filled by AddDropdDownContentData.
    /// </summary>
    RenderContent GetDropDownRenderContentCollection(Guid uuid)
    {
      foreach (RenderContent d in m_dropdown_render_content_collection)
      {
        if (d.Id == uuid)
          return d;
      }
      return null;
    }

    /// <summary>
    /// Collects the thumbs whose id has no entry in the content list, then removes each top-level
    /// one and disposes its preview data. Removal happens in a second pass because a collection
    /// cannot change while it is being enumerated; the inner loop breaks right after a removal for
    /// the same reason.
    /// </summary>
    void RemoveDeletedDropDownContents()
    {
      List<InternalThumbData> list = new List<InternalThumbData>();
      foreach (InternalThumbData d in m_dropdown_content_collection)
      {
        RenderContent rc = GetDropDownRenderContentCollection(d.Id);
        if (rc == null)
          list.Add(d);
      }

      foreach (InternalThumbData td in list)
      {
        foreach (InternalThumbData d in m_dropdown_content_collection)
        {
          bool ret = RemoveDropDownThumb(d, td.Id);
          if (ret == true)
            break;
        }
      }
    }

    bool RemoveDropDownThumb(InternalThumbData node, Guid uuid)
    {
      // Only thumbs without a Parent are removed; a matching child thumb returns false.
      if (node.Id == uuid && node.Parent == null)
      {
        m_dropdown_content_collection.Remove(node);
        node.DisposePreviewData();
        return true;
      }
      return false;
    }

    /// <summary>
    /// Frees the preview data of the thumb's drop-down hash but keeps the hash entry, so its id and
    /// signature stay available for matching.
    /// </summary>
    public void ResetDropDownPreviewRequest(InternalThumbData thumb_data)
    {
      ContentHash hash = GetDropDownContentHashFromCollection(thumb_data.Id);
      if (hash != null)
      {
        hash.DisposePreviewData();
      }
    }

    /// <summary>
    /// Frees the preview data of the single selection hash; the argument is not consulted.
    /// </summary>
    public void ResetPreviewRequest(InternalThumbData thumb_data)
    {
      if (m_content_hash != null)
        m_content_hash.DisposePreviewData();
    }

    ContentHash GetDropDownContentHashFromCollection(Guid uuid)
    {
      foreach (ContentHash c in m_dropdown_content_hash_collection)
      {
        if (c.Id == uuid)
          return c;
      }
      return null;
    }

    /// <summary>
    /// For each drop-down thumb, this creates a hash and renders with a quick fallback when none
    /// exists. When a hash exists, it re-renders only if force is set or the render hash changed.
    /// Thumbs whose content is not in the content list are skipped, as is the render step when
    /// preview settings are missing; a new hash is stored only after rendering. Finally it drops
    /// hashes whose thumb is gone.
    /// </summary>
    void CreateDropDownPreviewImagesAll(bool force = false)
    {
      foreach (InternalThumbData itd in m_dropdown_content_collection)
      {
        if (itd != null)
        {
          ContentHash hash = GetDropDownContentHashFromCollection(itd.Id);
          if (hash == null)
          {
            hash = new ContentHash();
            RenderContent c = GetDropDownRenderContentCollection(itd.Id);
            if (c != null)
            {
              hash.Hash = c.RenderHash;
              hash.Id = itd.Id;

              PreviewJobSignature pjs = null;
              PreviewSettings prevSets = PreviewSettingsReader;
              if (prevSets != null)
              {
                MetaData md = prevSets.MetaDataForContent(c);
                PreviewAppearance pa;
                if (itd.PreviewAppearance != null)
                {
                  pa = itd.PreviewAppearance;
                }
                else
                {
                  pa = new PreviewAppearance(c.CppPointer);
                  itd.PreviewAppearance = pa;
                }

                pa.FromMetaData(md);

                if (hash.PJS == null)
                {
                  pjs = new PreviewJobSignature();
                }
                else
                {
                  pjs = hash.PJS;
                }

                PreviewRenderResult rValue = PreviewRenderResult.Failed;
                Bitmap bitmap = GenerateRendercontentPreview(c, DropDownThumbWidth, DropDownThumbHeight, true, pjs, pa, ref rValue);

                Eto.Drawing.Bitmap etoBitmap = null;
                if (rValue == PreviewRenderResult.Ok) // ok
                {
                  etoBitmap = bitmap.ToEto();
                  itd.Image = etoBitmap;
                }
                else
                {
                  Rhino.Commands.Result result = Rhino.Commands.Result.Nothing;
                  bitmap = GenerateQuickContentPreview(c, true, pa, SceneServerDataUsage.swatch, reason: 99, ref result, DropDownThumbWidth, DropDownThumbHeight);
                  if (result == Rhino.Commands.Result.Success)
                  {
                    etoBitmap = bitmap.ToEto();
                    itd.Image = etoBitmap;
                  }
                }

                hash.PJS = pjs;
                hash.Bitmap = etoBitmap;

                m_dropdown_content_hash_collection.Add(hash);
              }
            }
          }
          else
          {
            RenderContent c = GetDropDownRenderContentCollection(itd.Id);
            if (c != null)
            {
              if (force || hash.Hash != c.RenderHash)
              {
                hash.Hash = c.RenderHash;

                PreviewJobSignature pjs = null;
                PreviewSettings prevSets = PreviewSettingsReader;
                if (prevSets != null)
                {
                  MetaData md = prevSets.MetaDataForContent(c);

                  PreviewAppearance pa;
                  if (itd.PreviewAppearance != null)
                  {
                    pa = itd.PreviewAppearance;
                  }
                  else
                  {
                    pa = new PreviewAppearance(c.CppPointer);
                    itd.PreviewAppearance = pa;
                  }

                  pa.FromMetaData(md);

                  if (hash.PJS == null)
                  {
                    pjs = new PreviewJobSignature();
                  }
                  else
                  {
                    pjs = hash.PJS;
                  }

                  PreviewRenderResult rValue = PreviewRenderResult.Failed;
                  Bitmap bitmap = GenerateRendercontentPreview(c, DropDownThumbWidth, DropDownThumbHeight, true, pjs, pa, ref rValue);

                  Eto.Drawing.Bitmap etoBitmap = null;
                  if (rValue == PreviewRenderResult.Ok) // ok
                  {
                    etoBitmap = bitmap.ToEto();
                    itd.Image = etoBitmap;
                  }

                  hash.PJS = pjs;
                  hash.Bitmap = etoBitmap;
                }
              }
            }
          }
        }
      }

      // Removal happens in a second pass because the hash list is being enumerated.
      List<ContentHash> remove_list = new List<ContentHash>();
      foreach (ContentHash h in m_dropdown_content_hash_collection)
      {
        if (h != null)
        {
          InternalThumbData itd = GetDropDownInternalThumbDataFromCollection(h.Id);
          if (itd == null)
          {
            remove_list.Add(h);
          }
        }
      }

      foreach (ContentHash h in remove_list)
      {
        m_dropdown_content_hash_collection.Remove(h);
      }
    }

    InternalThumbData AddContentData(RenderContent content)
    {
      InternalThumbData itd = CreateInternalThumbData(content);
      m_collection.Add(itd);

      return itd;
    }

    /// <summary>
    /// Selection thumbs always start unselected; only drop-down thumbs carry the selected state.
    /// </summary>
    InternalThumbData CreateInternalThumbData(RenderContent content)
    {
      InternalThumbData itd;
      bool bSelected = false;
      string name = content.Name;

      itd = new InternalThumbData();
      itd.Name = name;
      itd.Id = content.Id;
      itd.Selected = bSelected;
      itd.Content = content;

      return itd;
    }

    /// <summary>
    /// Renders one drop-down preview, registering a hash first if there is none. Metadata is
    /// optional here: without preview settings the appearance keeps its current state. The image is
    /// stored on the thumb and hash.Bitmap is cleared. DropDownChanged fires only when a bitmap
    /// came back from either renderer.
    /// </summary>
    public void CreateDropDownPreviewImage(InternalThumbData thumb_data)
    {
      if (thumb_data == null)
        return;

      ContentHash hash = GetDropDownContentHashFromCollection(thumb_data.Id);

      RenderContent this_content = thumb_data.Content;
      if (this_content == null)
        return;

      if (hash == null)
      {
        hash = new ContentHash();
        hash.Hash = this_content.RenderHash;
        hash.Id = thumb_data.Id;
        m_dropdown_content_hash_collection.Add(hash);
      }

      PreviewJobSignature pjs = null;
      PreviewSettings prevSets = PreviewSettingsReader;
      MetaData md = null;
      if (prevSets != null)
      {
        md = prevSets.MetaDataForContent(this_content);
      }

      PreviewAppearance pa;
      if (thumb_data.PreviewAppearance != null)
      {
        pa = thumb_data.PreviewAppearance;
      }
      else
      {
        pa = new PreviewAppearance(this_content.CppPointer);
        thumb_data.PreviewAppearance = pa;
      }

      if (md != null)
      {
        pa.FromMetaData(md);
      }

      if (hash.PJS == null)
      {
        pjs = new PreviewJobSignature();
      }
      else
      {
        pjs = hash.PJS;
      }

      PreviewRenderResult rValue = PreviewRenderResult.Failed;
      Bitmap bitmap = GenerateRendercontentPreview(this_content, DropDownThumbWidth, DropDownThumbHeight, true, pjs, pa, ref rValue);

      Eto.Drawing.Bitmap etoBitmap = null;
      if (rValue == PreviewRenderResult.Ok)
      {
        etoBitmap = bitmap.ToEto();
        thumb_data.Image = etoBitmap;
      }
      else
      {
        Rhino.Commands.Result result = Rhino.Commands.Result.Nothing;
        bitmap = GenerateQuickContentPreview(this_content, true, pa, SceneServerDataUsage.swatch, reason: 99, ref result, DropDownThumbWidth, DropDownThumbHeight);
        if (result == Rhino.Commands.Result.Success)
        {
          etoBitmap = bitmap.ToEto();
          thumb_data.Image = etoBitmap;
        }
      }

      hash.Id = this_content.Id;
      hash.PJS = pjs;
      hash.Bitmap = null;
      if (bitmap != null)
      {
        DropDownPreviewInternalThumbData = thumb_data;
      }

      return;
    }

    /// <summary>
    /// Only the thumb at index 0 can be renamed here; PropertyChanged named Collection tells the
    /// view to redraw.
    /// </summary>
    void UpdateName(RenderContent content)
    {
      UnRegisterControlEvents();
      InternalThumbData itd = GetInternalThumbDataFromCollection(content.Id);
      if (itd != null)
      {
        itd.Name = content.Name;
        OnPropertyChanged("Collection");
      }
      RegisterControlEvents();
    }

    /// <summary>
    /// Re-renders the selection preview when the content is the thumb at index 0. Drop-down thumbs
    /// are not touched here.
    /// </summary>
    void CreatePreviewImageForNewContentControlAndDropDown(RenderContent content)
    {
      UnRegisterControlEvents();
      InternalThumbData itd = GetInternalThumbDataFromCollection(content.Id);

      if (itd != null)
      {
        CreatePreviewImage(itd);
      }
      RegisterControlEvents();
    }

    /// <summary>
    /// Same as the method above, but scans every selection thumb by id instead of checking only
    /// index 0.
    /// </summary>
    void CreatePreviewImage(RenderContent content)
    {
      UnRegisterControlEvents();
      InternalThumbData itd = GetInternalThumbDataFromCollcetion(content.Id);

      if (itd != null)
      {
        CreatePreviewImage(itd);
      }
      RegisterControlEvents();
    }

    InternalThumbData GetInternalThumbDataFromCollcetion(Guid uuid)
    {
      foreach (InternalThumbData d in m_collection)
      {
        if (d.Id.Equals(uuid))
          return d;
      }
      return null;
    }
    
    /// <summary>
    /// Replaces m_content_hash with a new hash on every call and renders at selection size. The
    /// quick fallback uses the preview scene usage, where the bulk methods use swatch. The job
    /// signature is then stored so that HandleContentPreviewRender can match later results, and
    /// PreviewInternalThumbData fires only when some bitmap came back.
    /// </summary>
    public void CreatePreviewImage(InternalThumbData thumb_data)
    {
      m_content_hash = new ContentHash();
      ContentHash hash = m_content_hash;
      RenderContent c = thumb_data.Content;
      PreviewJobSignature pjs = null;
      PreviewSettings prevSets = PreviewSettingsReader;
      MetaData md = prevSets.MetaDataForContent(c);
      PreviewAppearance pa;

      if (thumb_data.PreviewAppearance != null)
      {
        pa = thumb_data.PreviewAppearance;
      }
      else
      {
        pa = new PreviewAppearance(c.CppPointer);
        thumb_data.PreviewAppearance = pa;
      }

        pa.FromMetaData(md);
      

      if (hash.PJS == null)
      {
        pjs = new PreviewJobSignature();
      }
      else
      {
        pjs = hash.PJS;
      }

      PreviewRenderResult rValue = PreviewRenderResult.Failed;
      Bitmap bitmap = GenerateRendercontentPreview(c, ThumbWidth, ThumbHeight, true, pjs, pa, ref rValue);

      Eto.Drawing.Bitmap etoBitmap = null;
      if (rValue == PreviewRenderResult.Ok)
      {
        etoBitmap = bitmap.ToEto();
        thumb_data.Image = etoBitmap;
      }
      else
      {
        Rhino.Commands.Result result = Rhino.Commands.Result.Nothing;
        bitmap = GenerateQuickContentPreview(c, true, pa, SceneServerDataUsage.preview, reason: 2, ref result, ThumbWidth, ThumbHeight);
        if (result == Rhino.Commands.Result.Success)
        {
          etoBitmap = bitmap.ToEto();
          thumb_data.Image = etoBitmap;
        }
      }

      hash.Id = c.Id;
      hash.PJS = pjs;
      hash.Bitmap = null;
      if (bitmap != null)
      {
        PreviewInternalThumbData = thumb_data;
      }

      return;
    }

    /// <summary>
    /// Returns null without touching rValue when previews are disabled, so callers keep their
    /// initial Failed. Sizes are scaled by m_screen_scale and truncated, so 75 at 1.25 gives 93.
    /// </summary>
    Bitmap GenerateRendercontentPreview(RenderContent c, int width, int heigth, bool bSuppressLocalMapping, PreviewJobSignature pjs, PreviewAppearance pa, ref PreviewRenderResult rValue)
    {
      if (RdkUtilities.EnablePreview())
      {
        width = (int)(m_screen_scale * width);
        heigth = (int)(m_screen_scale * heigth);
        return RenderContent.GenerateRenderContentPreview(RenderContentLinearWorkflowReader, c, width, heigth, bSuppressLocalMapping, pjs, pa, ref rValue);
      }

      return null;
    }
    
    void AddContent(RenderContent content)
    {
      InternalThumbData itd = AddContentData(content);
    }

    /// <summary>
    /// CallerMemberName fills in the calling property's name, such as Type from its setter. Methods
    /// pass names like Collection or Filter explicitly.
    /// </summary>
    private void OnPropertyChanged([CallerMemberName] string memberName = null)
    {
      if (PropertyChanged != null)
      {
        PropertyChanged(this, new PropertyChangedEventArgs(memberName));
      }
    }

    /// <summary>
    /// Same as OnPropertyChanged but raises DropDownChanged, and does nothing when it has no
    /// subscriber.
    /// </summary>
    private void OnDropDownChanged([CallerMemberName] string memberName = null)
    {
      if (DropDownChanged != null)
      {
        DropDownChanged(this, new PropertyChangedEventArgs(memberName));
      }
    }
    #endregion
  }
}
