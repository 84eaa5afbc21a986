/*
 * Builds the thumbnails for a content picker, with a main list of the currently selected render
 * contents and a drop-down list of every top-level content in the content database. Data changes
 * arrive through OnDataChanged: a selection change rebuilds the main list, a finished render puts
 * its image on the matching thumb, and a preview-settings change re-renders both lists. Previews
 * are cached per thumb in ContentHash records, keyed by content Id and holding the render hash,
 * the preview job signature and the last image. A later "preview rendered" notification is matched
 * to its thumb through that job signature. Every rebuild runs between UnRegisterControlEvents and
 * RegisterControlEvents, so the collection and item changes it makes do not call back into the
 * handlers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using Eto.Drawing;
using Rhino.Commands;
using Rhino.Render;
using Rhino.Render.DataSources;
using static Rhino.Render.Utilities;
using Rhino.UI;
using Rhino.UI.Controls;
using RDK.Controls.ThumbnailUI;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using Size = Rhino.Render.DataSources.Sizes;
using AssignBy = Rhino.Render.DataSources.AssignBys;
using RDK.Utilities;

using Bitmap = System.Drawing.Bitmap;
using Point = System.Drawing.Point;
using RDK.DataSources;

namespace RDK.Controls.NewContentControlUI
{
  using RenderContent = Rhino.Render.RenderContent;
  #region RDK NewbContentControl ViewModel
    [Guid("9AC560F5-DBBE-47DE-8F5D-6C92BD79C945")]
  internal partial class RdkNewContentCtrlViewModel  : InternalRdkViewModel, INewContentControlViewModel
  {
    #region Private feilds
    private string m_type;
    /// <summary>
    /// Main list; it holds one thumb per selected content, and only its first element ever gets a
    /// rendered preview.
    /// </summary>
    private ObservableCollection<InternalThumbData> m_collection;
    private ObservableCollection<InternalThumbData> m_dropdown_content_collection;
    /// <summary>
    /// Top-level contents found by the last DisplayDropDownContents pass; drop-down thumbs whose Id
    /// is not in this list are removed, and previews look their content up here.
    /// </summary>
    private List<RenderContent> m_dropdown_render_content_collection;
    /// <summary>
    /// Preview cache for the drop-down, one entry per drop-down thumb Id; entries whose thumb is
    /// gone are pruned at the end of CreateDropDownPreviewImagesAll.
    /// </summary>
    private List<ContentHash> m_dropdown_content_hash_collection;
    /// <summary>
    /// Number of contents read from the selection by the last DisplayData.
    /// </summary>
    private int m_nmbofselected;
    private Size m_size;
    private Modes m_mode;
    private Shapes m_shape;
    private bool m_show_units;
    private bool m_show_labels;
    private int m_dropdown_thumb_heigth;
    private int m_dropdown_thumb_width;
    private int m_thumb_width;
    private int m_thumb_heigth;
    /// <summary>
    /// Preview cache for the first thumb of the main list; null until CreatePreviewImagesAll or
    /// CreatePreviewImage first runs.
    /// </summary>
    private ContentHash m_content_hash;
    private InternalThumbData m_preview_thumb_data;
    private InternalThumbData m_dropdown_preview_thumb_data;
    /// <summary>
    /// Insert position for new drop-down thumbs during one DisplayDropDownContents pass; it is
    /// reset to zero and advances once per top-level content.
    /// </summary>
    private int m_counter;
    #endregion

    #region Property changed 
    /// <summary>
    /// Raised for main-list changes; OnDataChanged re-renders the main previews on a settings
    /// change only while this has subscribers.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;
    /// <summary>
    /// Raised for drop-down changes; DisplayDropDownContents and the settings refresh in
    /// OnDataChanged do nothing for the drop-down while this has no subscribers.
    /// </summary>
    public event PropertyChangedEventHandler DropDownChanged;
    /// <summary>
    /// The size, mode and flag setters only store the value and raise no event, so a new size takes
    /// effect at the next render. While either main dimension is zero, RequestRenderedPreview and
    /// CreatePreviewImagesAll return without rendering.
    /// </summary>
    public int ThumbWidth
    {
      get { return m_thumb_width; }
      set
      {
        if (m_thumb_width != value)
        {
          m_thumb_width = value;
        }
      }
    }

    public int ThumbHeight
    {
      get { return m_thumb_heigth; }
      set
      {
        if (m_thumb_heigth != value)
        {
          m_thumb_heigth = value;
        }
      }
    }

    /// <summary>
    /// Written directly by GetDropDownPreviewSettings from the preview settings. These values are
    /// also the default size that GenerateQuickContentPreview uses when it is passed zero.
    /// </summary>
    public int DropDownThumbWidth
    {
      get { return m_dropdown_thumb_width; }
      set
      {
        if (m_dropdown_thumb_width != value)
        {
          m_dropdown_thumb_width = value;
        }
      }
    }

    public int DropDownThumbHeight
    {
      get { return m_dropdown_thumb_heigth; }
      set
      {
        if (m_dropdown_thumb_heigth != value)
        {
          m_dropdown_thumb_heigth = value;
        }
      }
    }

    public Size Size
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

    public Modes Mode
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

    /// <summary>
    /// Used with the size and size percentage in GetDropDownPreviewSettings to compute the
    /// drop-down thumb dimensions; the constructor starts it at Square.
    /// </summary>
    public Shapes Shape
    {
      get { return m_shape; }
      set { m_shape = value; }
    }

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
    /// The setter raises PropertyChanged even when the same thumb is assigned again, which is how
    /// HandleContentPreviewRender announces a new image on the existing first thumb.
    /// </summary>
    public InternalThumbData PreviewInternalThumbData
    {
      get { return m_preview_thumb_data; }
      set
      {
        m_preview_thumb_data = value;
        OnPropertyChanged();
      }
    }

    /// <summary>
    /// Like PreviewInternalThumbData, it always raises DropDownChanged, so a finished render on a
    /// drop-down thumb is reported even if that thumb was already current.
    /// </summary>
    public InternalThumbData DropDownPreviewInternalThumbData
    {
      get { return m_dropdown_preview_thumb_data; }
      set
      {
        m_dropdown_preview_thumb_data = value;
        OnDropDownChanged();
      }
    }
    #endregion //End feilds

    #region function definitions 
    /// <summary>
    /// Only the collection hooks are attached here, because both lists start empty; thumbs get
    /// their item handlers when a later RegisterControlEvents runs.
    /// </summary>
    public RdkNewContentCtrlViewModel()
    {
      m_collection = new ObservableCollection<InternalThumbData>();
      m_dropdown_content_collection = new ObservableCollection<InternalThumbData>();
      m_dropdown_render_content_collection = new List<RenderContent>();
      m_dropdown_content_hash_collection = new List<ContentHash>();
      m_shape = Shapes.Square;
      m_mode = Modes.Render;
      m_size = Size.Medium;
      RegisterControlEvents();
    }
    #endregion

    #region Data sources
    /// <summary>
    /// Readers and writers differ only in the two flags passed to GetData; the "as" cast yields
    /// null if the provider returns another type. Writes made through a writer are published by a
    /// Commit with a provider id.
    /// </summary>
    public RenderContentCollection RenderContentCollectionSelectionReader
    {
      get { return GetData(DataSource.ProviderIds.ContentSelection, false, false) as RenderContentCollection; }
    }
    public RenderContentCollection RenderContentCollectionSelectionOverrideReader
    {
      get { return GetData(DataSource.ProviderIds.ContentSelectionOverride, false, false) as RenderContentCollection; }
    }
    public RenderContentCollection RenderContentCollectionSelectionWriter
    {
      get { return GetData(DataSource.ProviderIds.ContentSelection, true, true) as RenderContentCollection; }
    }
    public RdkContentLookup RenderContentLookupReader
    {
      get { return GetData(DataSource.ProviderIds.ContentLookup, false, false) as RdkContentLookup; }
    }
    public RdkContentLookup RenderContentLookupWriter
    {
      get { return GetData(DataSource.ProviderIds.ContentLookup, true, true) as RdkContentLookup; }
    }
    public PreviewSettings PreviewSettingsReader
    {
      get { return GetData(DataSource.ProviderIds.PreviewSettings, false, true) as PreviewSettings; }
    }

    public LinearWorkflow RenderContentLinearWorkflowReader
    {
      get { return GetData(DataSource.ProviderIds.LinearWorkflow, false, true) as LinearWorkflow; }
    }

    public ContentPreviewRendered ContentPreviewRenderedReader
    {
      get { return GetData(DataSource.ProviderIds.ContentPreviewRendered, false, true) as ContentPreviewRendered; }
    }

    public RenderContentCollection RenderContentCollectionReader
    {
      get { return GetData(DataSource.ProviderIds.ContentDatabase, false, false) as RenderContentCollection; }
    }

    public RenderContentCollection RenderContentCollectionWriter
    {
      get { return GetData(DataSource.ProviderIds.ContentDatabase, true, true) as RenderContentCollection; }
    }
    public PreviewSettings PreviewSettingsWriter
    {
      get { return GetData(DataSource.ProviderIds.PreviewSettings, true, true) as PreviewSettings; }
    }

    public NewContentControlAssignBy NewContentControlAssignByWriter
    {
      get { return GetData(DataSource.ProviderIds.NewContentControlAssignBy, true, true) as NewContentControlAssignBy; }
    }

    public TinyIcons TinyIconsReader
    {
      get { return GetData(DataSource.ProviderIds.TinyIcons, false, true) as TinyIcons; }
    }

    #endregion

    #region Interface definitions according to RdkSearchViewModel
    /// <summary>
    /// Raises PropertyChanged named "Type" only when the value really changes.
    /// </summary>
    public string Type
    {
      get { return m_type; }
      set
      {
        if (value != m_type)
        {
          m_type = value;
          OnPropertyChanged();
        }
      }
    }

    public RenderContentCollection SelectedCollection
    {
      get
      {
        return RenderContentCollectionSelectionReader;
      }
    }

    public RenderContentCollection SelectedOverrideCollection
    {
      get { return RenderContentCollectionSelectionOverrideReader; }
    }

    /// <summary>
    /// Renders one thumb on demand at the main thumb size and returns null when the size is zero,
    /// the thumb has no content, or the render does not report OK. Unlike CreatePreviewImagesAll,
    /// it does not fall back to the quick preview.
    /// </summary>
    public Eto.Drawing.Bitmap RequestRenderedPreview(InternalThumbData td)
    {
      if (ThumbWidth == 0 || ThumbHeight == 0)
      {
        return null;
      }
      ContentHash ch = new ContentHash();
      int width = ThumbWidth;
      int heigth = ThumbHeight;
      RenderContent c = td.Content;
      if (c == null)
      {
        return null;
      }

      ch.Hash = c.RenderHash;
      // The job signature lives only for this call and is disposed afterward, so a later
      // preview-rendered notification cannot be matched back to this request.
      using (PreviewJobSignature pjs = new PreviewJobSignature())
      {
        PreviewSettings ps = PreviewSettingsReader;
        MetaData md = ps.MetaDataForContent(c);
        PreviewAppearance pa;
        // The appearance is created from the content once, cached on the thumb, and then refreshed
        // from the stored per-content metadata on every call, so saved rotation and scale are
        // applied.
        if (td.PreviewAppearance != null) { pa = td.PreviewAppearance; } else { pa = new PreviewAppearance(c.CppPointer); td.PreviewAppearance = pa; }
        pa.FromMetaData(md);

        PreviewRenderResult res = PreviewRenderResult.INVALID;
        Bitmap myBitmap = GenerateRendercontentPreview(c, width, heigth, true, pjs, pa, ref res);
        Eto.Drawing.Bitmap image = null;
        if (res == PreviewRenderResult.OK)
        {
          image = EtoExtensions.ToEto(myBitmap);
        }
        return image;
      }
    }

    /// <summary>
    /// Sets the search pattern on the content-database writer, then commits the display-collection
    /// provider so the filtered view is republished.
    /// </summary>
    public void SetSearchPattern(string search_pattern)
    {
      RenderContentCollection res = RenderContentCollectionWriter;
      res.SetSearchPattern(search_pattern);
      Commit(DataSource.ProviderIds.ContentDisplayCollection);
    }
    #endregion //End Interface Methods 


    #region Event functions

    /// <summary>
    /// The three checks are independent, so one notification is tested against each data type in
    /// turn. A preview-settings change recomputes the drop-down sizes before it forces a re-render
    /// of the drop-down, and it forces a re-render of the main thumb.
    /// </summary>
    void OnDataChanged(object sender, DataSource.EventInfoArgs args) //Is registered in RegisterControlEvents()
    {
      if (args.DataType == DataSource.ProviderIds.ContentSelection)
      {
        DisplayData();
      }
      if (args.DataType == DataSource.ProviderIds.ContentPreviewRendered)
      {
        HandleContentPreviewRender();
      }
      if (args.DataType == DataSource.ProviderIds.PreviewSettings)
      {
        if (null != DropDownChanged)
        {
          GetDropDownPreviewSettings();
          CreateDropDownPreviewImagesAll(true);
        }
        if (null != PropertyChanged)
        {
          CreatePreviewImagesAll(true);
        }
      }
    }

    /// <summary>
    /// Handlers are added without a duplicate check, so each call must follow an
    /// UnRegisterControlEvents or the constructor; otherwise every event would be handled twice.
    /// Thumbs added while events were off get their item handler here.
    /// </summary>
    void RegisterControlEvents()
    {
      DataChanged += OnDataChanged;
      m_collection.CollectionChanged += OnCollectionChanged;
      foreach (InternalThumbData data in m_collection) data.PropertyChanged += InternalThumbDataElementViewModelPropertyChanged;
      m_dropdown_content_collection.CollectionChanged += OnDropDownCollectionChanged;
      foreach (InternalThumbData data in m_dropdown_content_collection) data.PropertyChanged += DropDownInternalThumbDataElementViewModelPropertyChanged;
    }

    void UnRegisterControlEvents()
    {
      DataChanged -= OnDataChanged;
      m_collection.CollectionChanged -= OnCollectionChanged;
      m_dropdown_content_collection.CollectionChanged -= OnDropDownCollectionChanged;
      foreach (InternalThumbData data in m_collection)
        data.PropertyChanged -= InternalThumbDataElementViewModelPropertyChanged;
      foreach (InternalThumbData data in m_dropdown_content_collection)
        data.PropertyChanged -= DropDownInternalThumbDataElementViewModelPropertyChanged;
    }


    /// <summary>
    /// Removed thumbs lose their handler. For an add, DisplayData runs once per new item, but
    /// rebuilds made with events detached do not reach this handler.
    /// </summary>
    void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      if (NotifyCollectionChangedAction.Remove == e.Action)
      {
        foreach (InternalThumbData data in e.OldItems) data.PropertyChanged -= InternalThumbDataElementViewModelPropertyChanged;
      }
      else if (NotifyCollectionChangedAction.Add == e.Action)
      {
        foreach (InternalThumbData data in e.NewItems) DisplayData();
      }
    }

    void OnDropDownCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      if (NotifyCollectionChangedAction.Remove == e.Action)
      {
        foreach (InternalThumbData data in e.OldItems) data.PropertyChanged -= DropDownInternalThumbDataElementViewModelPropertyChanged;
      }
      else if (NotifyCollectionChangedAction.Add == e.Action)
      {
        foreach (InternalThumbData data in e.NewItems) DisplayData();
      }
    }

      /// <summary>
      /// A thumb in the main list that becomes Selected makes its content the sole selection. Other
      /// property changes, and a thumb being deselected, change nothing, although the lookup still
      /// runs for each change.
      /// </summary>
      public void InternalThumbDataElementViewModelPropertyChanged( object sender, PropertyChangedEventArgs e)
      {
          var lookup = RenderContentLookupWriter;
          var data = (InternalThumbData)sender;
          string text = data.Name;
          Guid id = data.Id;
          var content = lookup.LookUpContent(id);
          if ((e.PropertyName.CompareTo("Selected") == 0) && (data.Selected))
          {
              SelectContent(content);
        }
      }

      /// <summary>
      /// Same rule for drop-down thumbs: choosing one replaces the content selection with that
      /// single content.
      /// </summary>
      public void DropDownInternalThumbDataElementViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
      {
          var lookup = RenderContentLookupWriter;
          var data = (InternalThumbData)sender;
          string text = data.Name;
          Guid id = data.Id;
          var content = lookup.LookUpContent(id);
          if ((e.PropertyName.CompareTo("Selected") == 0) && (data.Selected))
          {
              SelectContent(content);
        }
      }
      #endregion //End Event functions

      #region Function definitions

      /// <summary>
      /// Replaces the whole selection with the given contents and publishes it. The
      /// ContentSelection commit is the data change that OnDataChanged answers with DisplayData.
      /// </summary>
      public void SelectContents(RenderContentCollection contents)
      {
          RenderContentCollection rcc = RenderContentCollectionSelectionWriter;
          rcc.Clear();
          rcc.Add(contents);
          Commit(DataSource.ProviderIds.ContentSelection);
      }

      /// <summary>
      /// The assign-by mode is set to tree selection and committed before the selection itself, so
      /// the assignment mode is already in place when the new selection is published. The temporary
      /// collection wraps the single content for the Add call and is disposed afterward.
      /// </summary>
      private void SelectContent(RenderContent content)
      {
          NewContentControlAssignBy ncab = NewContentControlAssignByWriter;
          ncab.Set(AssignBy.ByTreeSelection);
          Commit(DataSource.ProviderIds.NewContentControlAssignBy);
          RenderContentCollection rcc = RenderContentCollectionSelectionWriter;
          rcc.Clear();
          using (var collection = new RenderContentCollection())
          {
              collection.Append(content);
              rcc.Add(collection);
              Commit(DataSource.ProviderIds.ContentSelection);
          }
      }

      public void SetSelected(List<Guid> list)
      {
          //Nothing done
      }

      /// <summary>
      /// Copies mode, size and label flags from the preview settings into the fields directly,
      /// bypassing the setters. It then recomputes only the drop-down thumb dimensions and raises
      /// DropDownChanged named "DropDownPreviewSettings".
      /// </summary>
      public void GetDropDownPreviewSettings()
      {
        try //Call might corrupt if no data is found in datasource m_thumbdata
        {
          UnRegisterControlEvents();
          PreviewSettings ps = PreviewSettingsReader;
          m_mode = ps.Mode();
          m_size = ps.Size();
          int nmb = ps.GetSizePercentage();
          // The dimensions depend on size, shape and the size percentage, so a change to any of
          // them in the settings resizes the drop-down thumbs here.
          m_dropdown_thumb_width = InternalThumbData.GetPreviewWidth(m_size, m_shape, nmb);
          m_dropdown_thumb_heigth = InternalThumbData.GetPreviewHeigth(m_size, m_shape, nmb);
          m_show_units = ps.ShowUnits();
          m_show_labels = ps.ShowLabels();

          OnDropDownChanged("DropDownPreviewSettings");
        }
        catch
        {
          // Any failure while reading the settings is swallowed, and the finally block still
          // reattaches the handlers.
          return;
        }
        finally
        {
          RegisterControlEvents();
        }
      }

      /// <summary>
      /// Matches a finished render to its thumb by the job signature saved when that render was
      /// requested. The main list is checked first, then the drop-down cache.
      /// </summary>
      private void HandleContentPreviewRender()
      {
          UnRegisterControlEvents();
          ContentPreviewRendered cpr = ContentPreviewRenderedReader;
          PreviewJobSignature pjs = cpr.JobSignature();
          // Only the first main thumb is considered, and only if it still has the Id that the
          // cache was built for; a rebuilt list with different content ignores the image.
          if ((null != m_content_hash) && (m_collection.Count > 0) && (null != m_content_hash.PJS) && (pjs.Compare(m_content_hash.PJS)))
          {
              InternalThumbData itd = m_collection[0];
              if (itd.Id == m_content_hash.Id)
              {
                  Bitmap myBitmap = cpr.Dib();
                  itd.Image = EtoExtensions.ToEto(myBitmap);
                  // Storing the image in the cache lets CreatePreviewImagesAll reuse it when the
                  // list is rebuilt for the same content without re-rendering.
                  m_content_hash.Bitmap = itd.Image;
                  PreviewInternalThumbData = itd;
              }
          }

          // A single signature belongs to one request, so the loop stops at the first cache entry
          // whose thumb is still in the drop-down. The drop-down cache's Bitmap is not updated
          // here.
          foreach (ContentHash ch in m_dropdown_content_hash_collection)
          {
              if ((null != ch.PJS) && (pjs.Compare(ch.PJS)))
              {
                  var data = GetDropDownInternalThumbDataFromCollcetion(ch.Id);
                  if (null != data)
                  {
                      Bitmap myBitmap = cpr.Dib();
                      data.Image = EtoExtensions.ToEto(myBitmap);
                      DropDownPreviewInternalThumbData = data;
                      break;
                  }
              }
          }
          RegisterControlEvents();
      }

      private InternalThumbData GetDropDownInternalThumbDataFromCollcetion(Guid uuid)
      {
          foreach (InternalThumbData data in m_dropdown_content_collection)
          {
              if (data.Id.Equals(uuid))
              {
                  return data;
              }
          }
          return null;
      }

      public void SelectInternalThumbData(Guid id)
      {
      }

      private int FindThumbByIndex(Guid id)
      {
          return -1;
      }

      /// <summary>
      /// Returns the small icons for a content, delegating to RdkUtilities with this model's
      /// TinyIcons data.
      /// </summary>
      public List<TinyIcon> GetTinyIcons(RenderContent content)
      {
          return RdkUtilities.GetTinyIcons(content, TinyIconsReader);
      }

      /// <summary>
      /// Rebuilds the drop-down in place, so existing thumbs are kept, so are their cached
      /// appearances and positions, and new ones are inserted. Only after the pass are stale thumbs
      /// removed and previews refreshed.
      /// </summary>
      public void DisplayDropDownContents()
      {
        try //might corrupt if there aren't any data in databases
        {
          UnRegisterControlEvents();
          // With no drop-down listener, nothing is rebuilt; the return still passes through
          // finally, so events are reattached.
          if (null == DropDownChanged)
          {
            return;
          }
          m_dropdown_render_content_collection.Clear();
          m_counter = 0;
          RenderContentCollection rcc = RenderContentCollectionReader;
          ContentCollectionIterator rcii = rcc.Iterator();
          RenderContent c = rcii.First();
          while (null != c)
          {
            // Child contents are skipped; only top-level contents from the database appear in the
            // drop-down.
            if (c.TopLevel)
            {
              AddDropDownContent(c);
            }
            c = rcii.Next();
          }
          rcii?.Dispose();
          // Example: drop-down [B, X] and top-level contents A, B, C. A is new and is inserted at
          // 0, giving [A, B, X]. B already exists and is kept. C is inserted at 2, giving [A, B,
          // C, X]. Then X, which is no longer listed, is removed, leaving [A, B, C].
          RemoveDeletedDropDownContents();

          CreateDropDownPreviewImagesAll();
          OnDropDownChanged("DropDownCollection");
        }
        catch
        {
          return;
        }
        finally
        {
          RegisterControlEvents();
        }
      }

      /// <summary>
      /// Unlike the drop-down, the main list is disposed and rebuilt from scratch from the current
      /// selection each time. Then the first thumb's preview is produced, and "Collection" is
      /// announced even when nothing is selected.
      /// </summary>
      public void DisplayData()
      {
        try
        {
          UnRegisterControlEvents();
          ThumbDataCollection.DisposeAndClear(m_collection);
          RenderContentCollection rcc = RenderContentCollectionSelectionReader;
          ContentCollectionIterator rcii = rcc.Iterator();
          RenderContent c = rcii.First();
          int nmb = 0;
          while (null != c)
          {
            nmb++;
            AddContent(c);
            c = rcii.Next();
          }
          rcii?.Dispose();
          // With an empty selection, no preview is requested, but listeners are still told that
          // the collection changed.
          m_nmbofselected = nmb;
          if (m_nmbofselected > 0)
          {
            CreatePreviewImagesAll();
          }
          OnPropertyChanged("Collection");
        }
        catch
        {
          return;
        }
        finally
        {
          RegisterControlEvents();
        }

      }

      /// <summary>
      /// Produces a fast preview through a preview scene server and returns null when the GL
      /// preview is disabled. The outcome is reported through rValue, not through the returned
      /// bitmap alone.
      /// </summary>
      public Bitmap GenerateQuickContentPreview(RenderContent c, bool bSuppressLocalMapping, PreviewAppearance pa, SceneServerDataUsage usage, int reason, ref Result rValue, int width = 0, int heigth = 0)
      {
          if (RdkUtilities.EnableGLPreview())
          {
              // A zero dimension means "use the drop-down thumb size", so drop-down callers can
              // omit both sizes.
              if (width == 0) { width = DropDownThumbWidth; }
              if (heigth == 0) { heigth = DropDownThumbHeight; }

              using (SceneServerData sd = new SceneServerData(pa, usage))
              {
                  using (PreviewSceneServer pss = c.NewPreviewSceneServer(sd))
                  {
                      if (null != pss)
                      {
                          // Rotation and scale from the appearance are applied only when the
                          // content supplies a scene server; otherwise the preview call receives a
                          // null server.
                          pss.ApplyRotation(pa.RotationX(), pa.RotationY(), pa.RotationType());
                          pss.SetSceneScale(pa.Scale);
                      }
                      float sf = RhinoEtoApp.MainWindow?.LogicalPixelSize ?? 1F;
                      // The cast applies to the scale factor before the multiplication, so a
                      // factor of 2.0 turns a 64-pixel side into 128, while 1.5 truncates to 1 and
                      // leaves it at 64.
                      width = (int)sf * width;
                      heigth = (int)sf * heigth;
                      return RenderContent.GenerateQuickContentPreview(RenderContentLinearWorkflowReader, c, width, heigth, pss, bSuppressLocalMapping, reason, ref rValue);
                  }
              }
          }
          else
          { return null; }
      }


      /// <summary>
      /// Clears all stored preview metadata, then stores this thumb's appearance keyed by its
      /// content instance Id. Afterward, only this content's appearance remains in the settings.
      /// </summary>
      public void SaveMetaData(InternalThumbData thumb)
      {
          UnRegisterControlEvents();
          PreviewSettings ps = PreviewSettingsWriter;
          ps.ClearMetaData();
          using (MetaDataProxy mde = new MetaDataProxy())
          {
            mde.SetContentInstanceId(thumb.Id);
            thumb.PreviewAppearance.ToMetaData(mde);
            PreviewSettingsWriter.AddMetaData(mde); //We save meta data here. 
            // Committing PreviewSettings is the change that OnDataChanged turns into a forced
            // re-render of both lists, once the handlers are attached again.
            Commit(DataSource.ProviderIds.PreviewSettings);
            RegisterControlEvents();
          }
      }

      /// <summary>
      /// Renders only the first thumb of the main list. Nothing happens while the main size is zero
      /// or the list is empty.
      /// </summary>
      public void CreatePreviewImagesAll(bool force = false)
      {
          if (ThumbWidth == 0 || ThumbHeight == 0 || m_collection.Count == 0)
          {
        return;
          }

      // The first call builds the cache and tries a full render, then falls back to the quick
      // preview when the full render does not return OK.
      if (null == m_content_hash)
          {
              m_content_hash = new ContentHash();
              InternalThumbData itd = m_collection[0];
              RenderContent c = itd.Content;
              m_content_hash.Hash = c.RenderHash;
              m_content_hash.Id = m_collection[0].Id;
              // The signature is kept in the cache so that an asynchronous render finishing later
              // can be matched in HandleContentPreviewRender.
              PreviewJobSignature pjs = new PreviewJobSignature();
              PreviewSettings ps = PreviewSettingsReader;
              MetaData md = ps.MetaDataForContent(c);
              PreviewAppearance pa;
              if (itd.PreviewAppearance != null) { pa = itd.PreviewAppearance; } else { pa = new PreviewAppearance(c.CppPointer); itd.PreviewAppearance = pa; }
              pa.FromMetaData(md);

              PreviewRenderResult res = PreviewRenderResult.INVALID;
              Bitmap myBitmap = GenerateRendercontentPreview(c, ThumbWidth, ThumbHeight, true, pjs, pa, ref res);
              Eto.Drawing.Bitmap image = null;
              if (res == PreviewRenderResult.OK)
              {
                  image = EtoExtensions.ToEto(myBitmap);
                  itd.Image = image;
              }
              else
              {
                  Result rValue = Result.Nothing;
                  // The quick preview is drawn at the main thumb size. Only a Success result gives
                  // the thumb an image, and the cached Bitmap stays null otherwise.
                  myBitmap = GenerateQuickContentPreview(c, true, pa, SceneServerDataUsage.kPreviewUsage, 99, ref rValue, ThumbWidth, ThumbHeight);
                  if (rValue == Result.Success)
                  {
                      image = EtoExtensions.ToEto(myBitmap);
                      itd.Image = image;
                  }
              }
              m_content_hash.PJS = pjs;
              m_content_hash.Bitmap = image;
              return;
          }

          InternalThumbData itdto = m_collection[0];
          RenderContent ct = itdto.Content;
          // Later calls re-render only when forced, when the thumb's Id differs, or when the
          // content's render hash differs from the cached one; otherwise the rebuilt thumb gets the
          // cached image. Unlike the first call, a failed render here gets no quick-preview
          // fallback.
          if ((force) || (m_content_hash.Hash != ct.RenderHash) || (m_content_hash.Id != itdto.Id))
          {
              m_content_hash.Hash = ct.RenderHash;
              m_content_hash.Id = itdto.Id;
              PreviewJobSignature pjs = new PreviewJobSignature();
              PreviewSettings ps = PreviewSettingsReader;
              MetaData md = ps.MetaDataForContent(ct);
              PreviewAppearance pa;
              if (itdto.PreviewAppearance != null) { pa = itdto.PreviewAppearance; } else { pa = new PreviewAppearance(ct.CppPointer); itdto.PreviewAppearance = pa; }
              pa.FromMetaData(md);

              PreviewRenderResult res = PreviewRenderResult.INVALID;
              Bitmap myBitmap = GenerateRendercontentPreview(ct, ThumbWidth, ThumbHeight, true, pjs, pa, ref res);
              Eto.Drawing.Bitmap image = null;
              if (res == PreviewRenderResult.OK)
              {
                  image = EtoExtensions.ToEto(myBitmap);
                  itdto.Image = image;
              }
              m_content_hash.PJS = pjs;
              m_content_hash.Bitmap = image;
          }
          else if (null != m_content_hash.Bitmap)
          {
              // When the cached image is null, the rebuilt thumb keeps no image until a
              // preview-rendered notification arrives.
              itdto.Image = m_content_hash.Bitmap;
          }
      }

      private void AddDropDownContent(RenderContent content)
      {
        var data = AddDropdDownContentData(content);
      }

      /// <summary>
      /// The caller's flag starts true and is cleared by GetDropDownContentData only for a newly
      /// made thumb, so existing thumbs are not inserted twice. Every content is recorded in the
      /// render-content list and advances the counter.
      /// </summary>
      private InternalThumbData AddDropdDownContentData(RenderContent content)
      {
          bool exists = true;
          InternalThumbData data = GetDropDownContentData(content, ref exists);
          if (!exists) m_dropdown_content_collection.Insert(m_counter, data);
          m_dropdown_render_content_collection.Add(content);
          m_counter++;
          return data;
      }

      /// <summary>
      /// Reuses the drop-down thumb with the same Id when one exists, otherwise makes a new one. In
      /// both cases, name, selection state and content are refreshed from the current content.
      /// </summary>
      private InternalThumbData GetDropDownContentData(RenderContent content, ref bool exists)
      {
          RenderContentCollection rcc = RenderContentCollectionSelectionReader;
          InternalThumbData thumbData;
          bool selected = false;
          string name = content.Name;
          // A thumb counts as selected when its content Id is found in the current content
          // selection.
          if (rcc.Find_Sel(content.Id) != null) selected = true;
          thumbData = GetDropDownInternalThumbDataFromCollcetion(content.Id);
          if (null == thumbData)
          {
              exists = false;
              thumbData = new InternalThumbData();
          }
          thumbData.Name = name;
          thumbData.Id = content.Id;
          thumbData.Selected = selected;
          thumbData.Content = content;
          return thumbData;
      }

      private RenderContent GetDropDownRenderContentCollection(Guid uuid)
      {
          foreach (RenderContent d in m_dropdown_render_content_collection)
          {
              if (d.Id == uuid)
              {
                  return d;
              }
          }
          return null;
      }

      /// <summary>
      /// Stale thumbs are collected first and removed afterward, because removing from an
      /// ObservableCollection while enumerating it makes the enumerator throw.
      /// </summary>
      private void RemoveDeletedDropDownContents()
      {
          List<InternalThumbData> removed = new List<InternalThumbData>();
          foreach (InternalThumbData data in m_dropdown_content_collection)
          {
              var content = GetDropDownRenderContentCollection(data.Id);
              if (content == null)
              {
                  removed.Add(data);
              }
          }
          foreach (InternalThumbData d in removed)
          {
              foreach (InternalThumbData data in m_dropdown_content_collection)
              {
                  // The inner loop stops right after a removal, so it never continues enumerating
                  // a collection that has just changed.
                  if (RemoveDropDownThumb(data, d.Id)) { break; }
              }
          }
      }

      private bool RemoveDropDownThumb(InternalThumbData node, Guid uuid)
      {
          // Only a thumb with no parent is removed, and its preview data is disposed as it leaves
          // the list.
          if (node.Id == uuid && node.Parent == null)
          {
              m_dropdown_content_collection.Remove(node);
              node.DisposePreviewData();
              return true;
          }
          return false;
      }

      public AssignBy GetAssignBys()
      {
          return GetAssignBy();
      }


      /// <summary>
      /// Expects a cached entry for the thumb's Id; it disposes that entry's preview data and
      /// leaves the entry in the cache.
      /// </summary>
      public void ResetDropDownPreviewRequest(InternalThumbData thumb_data)
      {
          ContentHash ch = GetDropDownContentHashFromCollection(thumb_data.Id);
          ch.DisposePreviewData();
      }

      /// <summary>
      /// Acts on the main cache regardless of the thumb passed, so it requires a preview to have
      /// been created for the main list already.
      /// </summary>
      public void ResetPreviewRequest(InternalThumbData thumb_data)
      {
          m_content_hash.DisposePreviewData();
      }

      private ContentHash GetDropDownContentHashFromCollection(Guid uuid)
      {
          foreach (ContentHash e in m_dropdown_content_hash_collection)
          {
              if (e.Id == uuid)
              {
                  return e;
              }
          }
          return null;
      }


      /// <summary>
      /// For each drop-down thumb, an uncached thumb gets a full render with a quick-preview
      /// fallback, and its cache entry is added. A cached thumb is re-rendered only when forced or
      /// when its render hash changed, and then with no fallback. Each thumb's Id must be present
      /// in the render-content list from the last rebuild.
      /// </summary>
      private void CreateDropDownPreviewImagesAll(bool force = false)
      {
          foreach (InternalThumbData data in m_dropdown_content_collection)
          {
              ContentHash ch = GetDropDownContentHashFromCollection(data.Id);
              if (null == ch)
              {
                  ch = new ContentHash();
                  RenderContent content = GetDropDownRenderContentCollection(data.Id);
                  ch.Hash = content.RenderHash;
                  ch.Id = data.Id;
                  PreviewJobSignature pjs = new PreviewJobSignature();
                  {
                      PreviewSettings ps = PreviewSettingsReader;
                      MetaData md = ps.MetaDataForContent(content);
                      PreviewAppearance pa;
                      if (data.PreviewAppearance != null) { pa = data.PreviewAppearance; } else { pa = new PreviewAppearance(content.CppPointer); data.PreviewAppearance = pa; }
                      pa.FromMetaData(md);

                      PreviewRenderResult res = PreviewRenderResult.INVALID;
                      //Generate preview image
                      Bitmap myBitmap = GenerateRendercontentPreview(content, DropDownThumbWidth, DropDownThumbHeight, true, pjs, pa, ref res);
                      Eto.Drawing.Bitmap image = null;
                      if (res == PreviewRenderResult.OK)
                      {
                          image = EtoExtensions.ToEto(myBitmap);
                          data.Image = image;
                      }
                      else
                      {
                          Result rValue = Result.Nothing;
                          myBitmap = GenerateQuickContentPreview(content, true, pa, SceneServerDataUsage.kPreviewUsage, 99, ref rValue, DropDownThumbWidth, DropDownThumbHeight);
                          if (rValue == Result.Success)
                          {
                              image = EtoExtensions.ToEto(myBitmap);
                              data.Image = image;
                          }
                      }
                      ch.PJS = pjs;
                      ch.Bitmap = image;
                      // The entry is stored even if both renders failed, with a null image, so the
                      // next call sees it as cached and retries only when forced or when the hash
                      // changes.
                      m_dropdown_content_hash_collection.Add(ch);
                  }
              }
              else
              {
                  RenderContent content = GetDropDownRenderContentCollection(data.Id);
                  if ((force) || (ch.Hash != content.RenderHash))
                  {
                      ch.Hash = content.RenderHash;
                      PreviewJobSignature pjs = new PreviewJobSignature();
                      PreviewSettings ps = PreviewSettingsReader;
                      MetaData md = ps.MetaDataForContent(content);
                      PreviewAppearance pa;
                      if (data.PreviewAppearance != null) { pa = data.PreviewAppearance; } else { pa = new PreviewAppearance(content.CppPointer); data.PreviewAppearance = pa; }
                      pa.FromMetaData(md);

                      PreviewRenderResult res = PreviewRenderResult.INVALID;
                      //Generate preview image
                      Bitmap myBitmap = GenerateRendercontentPreview(content, DropDownThumbWidth, DropDownThumbHeight, true, pjs, pa, ref res);
                      Eto.Drawing.Bitmap image = null;
                      if (res == PreviewRenderResult.OK)
                      {
                          image = EtoExtensions.ToEto(myBitmap);
                          data.Image = image;
                      }
                      ch.PJS = pjs;
                      ch.Bitmap = image;
                  }
              }
          }
          // Discard content hash list that doesn't have a legal thumb data associated
          List<ContentHash> illegal = new List<ContentHash>();
          // Pruning runs after the render loop, so entries for thumbs removed by
          // RemoveDeletedDropDownContents leave the cache here.
          foreach (ContentHash ch in m_dropdown_content_hash_collection)
          {
              InternalThumbData data = GetDropDownInternalThumbDataFromCollcetion(ch.Id);
              if (null == data)
              {
                  illegal.Add(ch);
              }
          }
          foreach (ContentHash ch in illegal)
          {
              m_dropdown_content_hash_collection.Remove(ch);
          }
      }

      /// <summary>
      /// Always makes a new thumb and appends it, since DisplayData has cleared the main list
      /// first; selection state comes from the current content selection.
      /// </summary>
      private InternalThumbData AddContentData(RenderContent content)
      {
          RenderContentCollection rcc = RenderContentCollectionSelectionReader;
          InternalThumbData thumbData;
          bool selected = false;
          string name = content.Name;
          Guid id = content.Id;
          if (rcc.Find_Sel(id) != null) selected = true;
          thumbData = new InternalThumbData();
          thumbData.Name = name;
          thumbData.Id = content.Id;
          thumbData.Selected = selected;
          thumbData.Content = content;
          m_collection.Add(thumbData);
          return thumbData;
      }

      /// <summary>
      /// Re-renders one drop-down thumb on request and expects a cache entry for its Id. If the
      /// same content is the first main thumb, the main preview is also regenerated.
      /// </summary>
      public void CreateDropDownPreviewImage(InternalThumbData thumb_data)
      {
          ContentHash ch = GetDropDownContentHashFromCollection(thumb_data.Id);
          RenderContent content = thumb_data.Content;
          PreviewJobSignature pjs = new PreviewJobSignature();
          PreviewSettings ps = PreviewSettingsReader;
          MetaData md = ps.MetaDataForContent(content);
          // A copy of the thumb's appearance is used and disposed here, so loading metadata into
          // it does not alter the appearance cached on the thumb.
          using (PreviewAppearance pa = thumb_data.PreviewAppearance != null ? thumb_data.PreviewAppearance.Duplicate() : new PreviewAppearance(content.CppPointer))
          {
              pa.FromMetaData(md);
              PreviewRenderResult res = PreviewRenderResult.INVALID;
              //Generate preview image
              Bitmap myBitmap = GenerateRendercontentPreview(content, DropDownThumbWidth, DropDownThumbHeight, true, pjs, pa, ref res);
              Eto.Drawing.Bitmap image = null;
              if (res == PreviewRenderResult.OK)
              {
                  image = EtoExtensions.ToEto(myBitmap);
                  thumb_data.Image = image;
              }
              ch.PJS = pjs;
              // The cached image is cleared; only the new job signature is kept, for matching the
              // pending render.
              ch.Bitmap = null;
              if (m_collection.Count > 0 && thumb_data.Id == m_collection[0].Id)
              {
                  CreatePreviewImage(m_collection[0]);
              }
          }
      }
      /// <summary>
      /// Starts a new main cache holding only the Id and the new job signature, with no render hash
      /// or image. A finished render matching that signature then fills in the image through
      /// HandleContentPreviewRender.
      /// </summary>
      public void CreatePreviewImage(InternalThumbData thumb_data)
      {
        m_content_hash = new ContentHash();
        ContentHash ch = m_content_hash;
        RenderContent content = thumb_data.Content;
        PreviewJobSignature pjs = new PreviewJobSignature();
        PreviewSettings ps = PreviewSettingsReader;
        MetaData md = ps.MetaDataForContent(content);
        using (PreviewAppearance pa = thumb_data.PreviewAppearance != null ? thumb_data.PreviewAppearance.Duplicate() : new PreviewAppearance(content.CppPointer))
        {
          pa.FromMetaData(md);
          PreviewRenderResult res = PreviewRenderResult.INVALID;
          //Generate preview image
          Bitmap myBitmap = GenerateRendercontentPreview(content, ThumbWidth, ThumbHeight, true, pjs, pa, ref res);
          Eto.Drawing.Bitmap image = null;
          if (res == PreviewRenderResult.OK)
          {
            image = EtoExtensions.ToEto(myBitmap);
            thumb_data.Image = image;
          }
          ch.Id = content.Id;
          ch.PJS = pjs;
          ch.Bitmap = null;

        }
      }
      /// <summary>
      /// Returns null when previews are disabled, leaving rValue as the caller set it. Otherwise
      /// the size is scaled by the truncated logical pixel factor, as in
      /// GenerateQuickContentPreview, and the outcome is written to rValue.
      /// </summary>
      private Bitmap GenerateRendercontentPreview(RenderContent c, int width, int heigth, bool bSuppressLocalMapping, PreviewJobSignature pjs, PreviewAppearance pa, ref PreviewRenderResult rValue)
      {
        if (RdkUtilities.EnablePreview())
        {
          float sf = RhinoEtoApp.MainWindow?.LogicalPixelSize ?? 1F;
          width = (int)sf * width;
          heigth = (int)sf * heigth;

          Bitmap dib = RenderContent.GenerateRenderContentPreview(RenderContentLinearWorkflowReader, c, width, heigth,
            bSuppressLocalMapping, pjs, pa, ref rValue);
          return dib;
        }
        else
        { return null; }
      }

      private void AddContent(RenderContent content)
      {
          var data = AddContentData(content);
      }

      #endregion

      #region Property changed assisted functions
      /// <summary>
      /// CallerMemberName supplies the calling member's name; for example, the
      /// PreviewInternalThumbData setter raises a change named "PreviewInternalThumbData", while
      /// DisplayData passes "Collection" explicitly.
      /// </summary>
      private void OnPropertyChanged([CallerMemberName] string memberName = default(string))
      {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(memberName));
      }

      private void OnDropDownChanged([CallerMemberName] string memberName = default(string))
      {
        DropDownChanged?.Invoke(this, new PropertyChangedEventArgs(memberName));
      }
      #endregion
    }
    #endregion
}
