/*
 * Bread crumb view model that mirrors the RDK content selection and the display collection's
 * search state for the UI. It subscribes to its own DataChanged in the constructor, and
 * OnDataChanged dispatches on the provider id. Selection changes and most database changes reload
 * Collection from the preview selection, and a new parameter on a shown content re-raises
 * Collection. Display-collection changes copy the usage filter and search pattern and set
 * SearchMode. Writes go through the Writer properties followed by Commit with the matching
 * provider id, and listeners observe changes through PropertyChanged.
 */
using Rhino.UI.Controls;
using static Rhino.UI.Controls.DataSource;
using Rhino.Render;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Rhino.Render.DataSources;

namespace RDK.Controls.BreadCrumbUI
{
  using RenderContent = Rhino.Render.RenderContent;
  /// <summary>
  /// This GUID is the type GUID that BreadCrumbViewModelFactory compares requested ids against.
  /// </summary>
  [Guid("849575EC-C783-4851-976E-B62AADA686D6")]
  class RdkBreadCrumbViewModel : GenericController
  {
    string m_type;
    /// <summary>
    /// Contents last read by DisplayData; the collection is replaced as a whole, never edited in
    /// place here.
    /// </summary>
    RenderContentCollection m_collection;
    List<Guid> m_selected;
    bool m_search_mode;
    FilterContentByUsage m_filter;
    /// <summary>
    /// Starts empty; CheckFilterAndSearchPattern turns a null pattern into an empty one before
    /// storing it.
    /// </summary>
    string m_search_pattern;

    public event PropertyChangedEventHandler PropertyChanged;

    public List<Guid> Selected
    {
      set
      {
        m_selected = value;
        SetSelected(m_selected);
      }
    }

    public RenderContentCollection Collection
    {
      get
      {
        return m_collection;
      }
    }

    public RdkBreadCrumbViewModel()
    {
      m_collection = new RenderContentCollection();
      m_search_pattern = "";
      m_filter = FilterContentByUsage.None;
      RegisterControlEvents();
    }

    /// <summary>
    /// Get current content selection for preview
    /// </summary>
    public RenderContentCollection RenderContentCollectionSelectionReader
    {
      get { return GetData(ProviderIds.ContentSelectionForPreview, false, false) as RenderContentCollection; }
    }

    /// <summary>
    /// Let's the user de/select one more RenderContents
    /// </summary>
    public RenderContentCollection RenderContentCollectionSelectionWriter
    {
      get { return GetData(ProviderIds.ContentSelection, true, false) as RenderContentCollection; }
    }

    public RenderContentCollection DisplayCollectionWriter
    {
      get { return GetData(ProviderIds.ContentDisplayCollection, true, true) as RenderContentCollection; }
    }

    /// <summary>
    /// Get LookupBase, to determine which RenderContent is assigned to what.
    /// </summary>
    public RdkContentLookup RenderContentLookupReader
    {
      get { return GetData(ProviderIds.ContentLookup, false, false) as RdkContentLookup; }
    }

    public RdkContentLookup RenderContentLookupWriter
    {
      get { return GetData(ProviderIds.ContentLookup, true, true) as RdkContentLookup; }
    }

    public string Type
    {
      get
      {
        return m_type;
      }
      set
      {
        if (value != m_type)
        {
          m_type = value;
          OnPropertyChanged("Type");
        }
      }
    }

    public bool SearchMode
    {
      get
      {
        return m_search_mode;
      }
      set
      {
        if (m_search_mode != value)
        {
          m_search_mode = value;
          OnPropertyChanged("SearchMode");
        }
      }
    }

    public string SearchPattern
    {
      get
      {
        return m_search_pattern;
      }
      set
      {
        if (!m_search_pattern.Equals(value))
        {
          m_search_pattern = value;
          OnPropertyChanged("SearchPattern");
        }
      }
    }

    private void OnDataChanged(object sender, EventInfoArgs args)
    {
      if (args.DataType == ProviderIds.ContentParam)
      {
        using (ContentParamEventInfo info = new ContentParamEventInfo(args.EventInfoPtr))
        {
          RenderContent content = info.Content();
          if (info.Type() == ContentParamEventInfo.Types.New)
          {
            UpdateName(content);
          }
        }
      }

      if (args.DataType == ProviderIds.ContentSelection)
      {
        DisplayData();
      }

      if (args.DataType == ProviderIds.ContentDatabase)
      {
        // Cleared only when the event adds a new top-level content with Extra 0. In that case no
        // reload happens, while every other database event reloads the selection.
        bool bIsTopLevel = true;
        using (ContentDatabaseEventInfo info = new ContentDatabaseEventInfo(args.EventInfoPtr))
        {
          if ((info.Type() == ContentDatabaseEventInfo.Types.New) && (info.Extra() == 0))
          {
            RenderContent c = info.Content();
            if (c != null && c.TopLevel)
              bIsTopLevel = false;
          }
        }
        if(bIsTopLevel)
          DisplayData();
      }

      if (args.DataType == ProviderIds.ContentDisplayCollection)
      {
        // SearchMode is set from the pattern just synced: an empty pattern turns it off and
        // anything else turns it on.
        bool bChanged = CheckFilterAndSearchPattern();
        if (m_search_pattern.Equals(string.Empty))
          SearchMode = false;
        else
          SearchMode = true;
      }
    }

    void RegisterControlEvents()
    {
      DataChanged += OnDataChanged;
    }

    void UnRegisterControlEvents()
    {
      DataChanged -= OnDataChanged;
    }

    public void SetSearchPattern(string search_pattern)
    {
      var collection = DisplayCollectionWriter;
      collection.SetSearchPattern(search_pattern);

      // Commit publishes the change under the display-collection id.
      Commit(ProviderIds.ContentDisplayCollection);
    }

    public void SelectContents(RenderContentCollection ui_selectedContent)
    {
      var collection = RenderContentCollectionSelectionWriter;
      // Clear followed by Add replaces the whole selection with the given contents instead of
      // merging them.
      collection.Clear();
      collection.Add(ui_selectedContent);

      Commit(ProviderIds.ContentSelection);
    }

    public void SetSelected(List<Guid> list)
    {

    }

    public void DisplayData()
    {
      // Detaching first keeps any DataChanged raised while the selection is read from re-entering
      // OnDataChanged. The finally block reattaches the handler even when the read throws, in
      // which case m_collection and the listeners are left unchanged.
      UnRegisterControlEvents();
      try
      {
        // The cast yields null when the provider returns another type, and that null becomes
        // Collection.
        m_collection = RenderContentCollectionSelectionReader;
        OnPropertyChanged("Collection");
      }
      catch (Exception)
      {
      }
      finally
      {
        RegisterControlEvents();
      }
    }

    void UpdateName(RenderContent content)
    {
      bool contained = false;
      // Linear scan by Id; Collection is raised at most once, and only for contents that are
      // already shown.
      foreach (RenderContent rc in m_collection)
      {
        if ((rc.Id.Equals(content.Id))){
          contained = true;
          break;
        }
      }
      if(contained == true)
        OnPropertyChanged("Collection");
    }

    bool CheckFilterAndSearchPattern()
    {
      bool changed = false;
      // Both values are compared with the cached ones, so PropertyChanged for SearchPattern fires
      // only on a real change; a missing collection reports no change.
      var collection = GetData(ProviderIds.ContentDisplayCollection, false, true) as RenderContentCollection;
      if (collection != null)
      {
        var filter = collection.GetFilterContentByUsage();
        if (filter != m_filter)
        {
          m_filter = filter;
          changed = true;
        }
        string pattern = collection.GetSearchPattern();
        if (pattern == null)
          pattern = string.Empty;
        if (!SearchPattern.Equals(pattern))
        {
          SearchPattern = pattern;
          changed = true;
        }
      }
      return changed;
    }

    private void OnPropertyChanged([CallerMemberName] string memberName = null)
    {
      // Raised with the given property name; nothing happens when there are no listeners.
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(memberName));
    }
  }

}
