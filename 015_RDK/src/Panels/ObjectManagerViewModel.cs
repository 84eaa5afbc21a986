/*
 * Mirrors the RDK object manager's items for one document into an Eto tree-grid collection, and
 * writes edits made on those items back to the object manager. Listener events and search changes
 * all go through DisplayData, which restarts a 0.1 s timer so that a burst of events gives one
 * rebuild. The timer callback runs the rebuild on the UI thread: it caches expand/collapse state,
 * clears and refills the collection, prunes it by the search pattern, and raises PropertyChanged
 * for Collection. Collapsed-item hashes live in a static dictionary keyed by document serial
 * number, so every view model for the same document shares them.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Eto.Forms;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Rhino.Render;
using System.Collections.Specialized;

namespace RDK.Panels
{
  [Guid("50477CDF-5902-4453-BC8B-A02CF2E4549C")]
  internal class ObjectManagerViewModel : INotifyPropertyChanged, IDisposable
  {
    public event PropertyChangedEventHandler PropertyChanged;
    #region Data members
    /// <summary>
    /// The same collection instance is kept for the object's lifetime; each rebuild clears and
    /// refills it rather than replacing it.
    /// </summary>
    public TreeGridItemCollection Collection { get { return m_collection; } }
    private TreeGridItemCollection m_collection;
    private string m_search_pattern = "";
    private UITimer m_timer_lazy_update;
    private UITimer m_timer_selection_update;
    private bool m_events_enabled;
    private uint m_document_id;
    /// <summary>
    /// Static and shared by all instances, keyed by document runtime serial number, so collapse
    /// state outlives a single view model.
    /// </summary>
    private static Dictionary<uint, HashSet<int>> m_expand_collapse_state = new Dictionary<uint, HashSet<int>>();
    /// <summary>
    /// Normally the very set stored in the static dictionary, so edits made through it persist for
    /// the document.
    /// </summary>
    private HashSet<int> m_collapsed_items;
    private bool disposed;
    #endregion

    public ObjectManagerViewModel(Rhino.RhinoDoc doc)
    {
      m_document_id = doc.RuntimeSerialNumber;

      // The first view model for a document creates and stores the set; later ones reuse it. The
      // TryGetValue fallback set is not stored in the dictionary.
      if (!m_expand_collapse_state.ContainsKey(m_document_id))
      {
        m_collapsed_items = new HashSet<int>();
        m_expand_collapse_state.Add(m_document_id, m_collapsed_items);
      }
      else
      {
        if (!m_expand_collapse_state.TryGetValue(m_document_id, out m_collapsed_items))
          m_collapsed_items = new HashSet<int>();
      }

      m_collection = new TreeGridItemCollection();

      // Eto UITimer intervals are in seconds, so both timers wait 100 ms.
      m_timer_lazy_update = new UITimer() { Interval = 0.1d };
      m_timer_lazy_update.Elapsed += OnTimerLazyUpdate;
      
      m_timer_selection_update = new UITimer() { Interval = 0.100d};
      m_timer_selection_update.Elapsed += OnTimerSelectionUpdate;

      // Must follow creation of m_collection, because registration subscribes to its
      // CollectionChanged event.
      RegisterControlEvents();
    }

    ~ObjectManagerViewModel()
    {
      // With disposing false, nothing is released here; only the disposed flag is set.
      Dispose(false);
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
      if (!disposed)
      {
        // Runs only on the explicit Dispose path, and the timers are set to null so a
        // second call does nothing.
        if (disposing)
        {
          UnRegisterControlEvents();
          DisposeTimers();
        }

        disposed = true;
      }
    }

    private void DisposeTimers()
    {
      if (m_timer_lazy_update != null)
      {
        m_timer_lazy_update.Elapsed -= OnTimerLazyUpdate;
        m_timer_lazy_update.Stop();
        m_timer_lazy_update.Dispose();
        m_timer_lazy_update = null;
      }

      if (m_timer_selection_update != null)
      {
        m_timer_selection_update.Elapsed -= OnTimerSelectionUpdate;
        m_timer_selection_update.Stop();
        m_timer_selection_update.Dispose();
        m_timer_selection_update = null;
      }
    }
    public uint DocumentId { get { return m_document_id; } }
    
    /// <summary>
    /// Only detaches events; the timers are left in place.
    /// </summary>
    public void RhinoDocClosed()
    {
      UnRegisterControlEvents();
    }

    /// <summary>
    /// Events are always detached first; they are re-attached and a refresh scheduled only when a
    /// document with that serial number exists. The refresh still uses the stored m_document_id.
    /// </summary>
    public void ActiveRhinoDocChanged(uint documentSerialNumber)
    {
      UnRegisterControlEvents();

      if ((null != Rhino.RhinoDoc.FromRuntimeSerialNumber(documentSerialNumber)))
      {
        RegisterControlEvents();
        DisplayData();
      }
    }

    /// <summary>
    /// The m_events_enabled flag makes this idempotent, which matters because every rebuild calls
    /// it in its finally block.
    /// </summary>
    public void RegisterControlEvents()
    {
      // Don't register events if we have them.
      if (m_events_enabled)
        return;

      m_collection.CollectionChanged += OnCollectionChanged;

      // These listener events are static, so they keep this instance reachable until
      // UnRegisterControlEvents runs.
      RdkObjectManagerListener.ItemAdded += OnItemAdded;
      RdkObjectManagerListener.ItemDeleted += OnItemDeleted;
      RdkObjectManagerListener.ItemChanged += OnItemChanged;
      RdkObjectManagerListener.DataChanged += OnDataChanged;

      m_events_enabled = true;
    }

    /// <summary>
    /// Every listener event schedules a full, debounced rebuild; nothing is updated incrementally.
    /// </summary>
    void OnItemAdded(object sender, Rhino.Render.ObjectManagerItemEventArgs e)
    {
      // add item
      DisplayData();
    }

    void OnItemDeleted(object sender, Rhino.Render.ObjectManagerItemEventArgs e)
    {
      // remove item
      DisplayData();
    }

    void OnItemChanged(object sender, Rhino.Render.ObjectManagerItemEventArgs e)
    {
      DisplayData();
    }

    void OnDataChanged(object sender, Rhino.Render.ObjectManagerItemEventArgs e)
    {
      DisplayData();
    }


    public void UnRegisterControlEvents()
    {
      // Don't unregister events if we don't have them.
      if (!m_events_enabled)
        return;

      m_collection.CollectionChanged -= OnCollectionChanged;

      RdkObjectManagerListener.ItemAdded -= OnItemAdded;
      RdkObjectManagerListener.ItemDeleted -= OnItemDeleted;
      RdkObjectManagerListener.ItemChanged -= OnItemChanged;
      RdkObjectManagerListener.DataChanged -= OnDataChanged;

      m_events_enabled = false;
    }

    /// <summary>
    /// Only the Add action is handled. The document node is fully built before it is added to the
    /// collection, which is why all its descendants are subscribed here recursively.
    /// </summary>
    private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      if (e.Action == NotifyCollectionChangedAction.Add)
      {
        // add new collection/subscribe property changed
        foreach (ObjectManagerItem item in e.NewItems)
        {
          item.OnObjectManagerItemChanged += ItemViewModelPropertyChanged;

          foreach (ObjectManagerItem node in item.Children)
            AddNodePropertyChanged(node);
        }
      }
    }

    private void AddNodePropertyChanged(ObjectManagerItem node)
    {
      node.OnObjectManagerItemChanged += ItemViewModelPropertyChanged;

      foreach (ObjectManagerItem item in node.Children)
        AddNodePropertyChanged(item);
    }

    /// <summary>
    /// Pushes an edit on a tree item back to the object manager: finds the client by vm.Client,
    /// then the item by document id and vm.Id. A "Name" change sets the name; any other change
    /// needs a VariantProperty, whose value is written before the client finalizes. A missing
    /// client or item makes the edit vanish without notice.
    /// </summary>
    public void ItemViewModelPropertyChanged(object sender, ObjectManagerItem.ObjectManagerItemEventArgs e)
    {
      ObjectManagerItem vm = sender as ObjectManagerItem;
      if (vm == null)
        return;

      using (RdkObjectManager o = new RdkObjectManager())
      {
        RdkObjectManagerClient c = o.FindClient(vm.Client);
        if (c != null)
        {
          RdkObjectManagerItem item = c.FindItem(this.DocumentId, vm.Id);
          if (item != null)
          {
            if (e.ValueName.Equals("Name"))
              item.Name = vm.Name;
            else
            {
              VariantProperty p = e.Property as VariantProperty;
              if (p != null)
              {
                item.SetPropertyValue(p.Id, p.GetValue());
                c.FinalizeSelectionChangeOfItems(m_document_id);
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Stop then Start restarts the countdown. For example, five events 20 ms apart produce one
    /// rebuild, 100 ms after the last event.
    /// </summary>
    public void DisplayData()
    {
      m_timer_lazy_update.Stop();
      m_timer_lazy_update.Start();
    }

    private void OnTimerLazyUpdate(object sender, EventArgs e)
    {
      // Stopping first makes each burst fire once; Invoke moves the rebuild onto the UI thread.
      m_timer_lazy_update.Stop();
      Application.Instance.Invoke(() => DisplayDataOnUiThread());
    }

    /// <summary>
    /// Only stops itself; the selection timer performs no other work.
    /// </summary>
    private void OnTimerSelectionUpdate(object sender, EventArgs e)
    {
      m_timer_selection_update.Stop();
    }

    /// <summary>
    /// Rebuilds the whole tree. The cache must run before Clear, since Clear throws away the items'
    /// Expanded values. Any exception ends the rebuild early and is swallowed, but the finally
    /// block still raises the Collection change.
    /// </summary>
    private void DisplayDataOnUiThread()
    {
      try
      {
        // Cache expanded state of all nodes
        CacheExpandedTreeItemsStateRecursive(m_collection, ref m_collapsed_items);
        m_collection.Clear();

        // synchronize object list
        using (RdkObjectManager object_manager = new RdkObjectManager())
        {
          if (object_manager == null)
            return;

          // get document of current session
          RdkObjectManagerItem document = object_manager.GetDocument(this.m_document_id);

          // if there is no item in the current session, return
          if (document == null)
            return;

          // Rows are numbered in pre-order: document 0, its first child 1, that child's first
          // child 2, the next sibling after that subtree 3.
          int row = 0;
          // Keyed by InstanceId. A duplicate id makes map.Add throw, which ends this rebuild
          // through the catch below.
          Dictionary<string, ObjectManagerItem> map = new Dictionary<string, ObjectManagerItem>();
          
          // create document node with row count, set its expand state
          ObjectManagerItem document_node = CreateItem(document, row);
          AddItemToTreeX(document_node, document, ref row, map);
          m_collection.Add(document_node);
          
          // In case user is filtering
          if (!string.IsNullOrEmpty(m_search_pattern))
          {
            // The collection was just cleared, so its first element is document_node itself; the
            // search starts with the document node as both parent and item.
            using (var root = m_collection.GetEnumerator())
            {
              if (root.MoveNext() == true)
              {
                PerformRecursiveSearch(document_node, root.Current as ObjectManagerItem);
                root.Dispose();
              }
              else
                root.Dispose();
            }
          }
        }
      }
      catch
      {
      }
      finally
      {
        // Unregistering control events just in case to avoid infinite recursion
        UnRegisterControlEvents();
        // Registering back control events
        OnPropertyChanged("Collection");
        RegisterControlEvents();
      }
    }

    /// <summary>
    /// Cache item expanded state recursively.
    /// </summary>
    /// <param name="collection">Items whose state is cached, including their sub items.</param>
    /// <param name="collapsed_items">Hashes of the ids of collapsed items.</param>
    private void CacheExpandedTreeItemsStateRecursive(TreeGridItemCollection collection, ref HashSet<int> collapsed_items)
    {
      // State is keyed by the hash of Id, so two ids with equal hashes share one state. Items left
      // untouched in the UI keep their entry unchanged, because CreateItem set Expanded from this
      // same set.
      foreach (ObjectManagerItem item in collection)
      {
        // Check if item is in list of collapsed items
        int item_hash = item.Id.GetHashCode();
        if (collapsed_items.Contains(item_hash))
        {
          // Check if item has changed expanded state to be expanded
          if (item.Expanded)
            collapsed_items.Remove(item_hash);
        }
        else
        {
          // Check if item has changed expanded state to be collapsed
          if (!item.Expanded)
            collapsed_items.Add(item_hash);
        }
        // Go for its sub items
        CacheExpandedTreeItemsStateRecursive(item.Children, ref collapsed_items);
      }
    }

    /// <summary>
    /// Returns true when the item's name or any descendant's name matches, case-insensitively.
    /// Non-matching items with no matching descendants are removed from their parent. The loop runs
    /// backwards because the recursive call can remove item.Children[i], which would shift later
    /// indices. Example, pattern "mat": under "Lights", "Sun" is removed, "Matte lamp" stays, and
    /// "Lights" stays because a child matched.
    /// </summary>
    private bool PerformRecursiveSearch(ObjectManagerItem parent, ObjectManagerItem item)
    {
      bool has_children = false;

      int count = item.Children.Count;
      for(int i = count - 1;i>=0;i--)
      {
        ITreeGridItem child = item.Children[i];
        
        if (PerformRecursiveSearch(item, child as ObjectManagerItem))
          has_children = true;
      }

      if (!has_children)
      {
        if (!string.IsNullOrEmpty(m_search_pattern))
        {
          if (ContainsFilterPattern(item.Name, m_search_pattern))
          {
            has_children = true;
          }
          else
          {
            parent.Children.Remove(item);
          }
        }
        else
          has_children = true;
      }

      return has_children;
    }

    private bool ContainsFilterPattern(string to_be_searched, string pattern)
    {
      // ToLower uses the current culture. A null name throws here, and the rebuild's catch absorbs
      // it.
      to_be_searched = to_be_searched.ToLower();
      pattern = pattern.ToLower();
      return to_be_searched.Contains(pattern);
    }

    /// <summary>
    /// Depth-first build. row is passed by ref so numbering continues across recursion levels.
    /// KeepAlive keeps sub_item reachable until its subtree has been built.
    /// </summary>
    private void AddItemToTreeX(ObjectManagerItem parent, RdkObjectManagerItem item, ref int row, Dictionary<string, ObjectManagerItem> map)
    {
      ObjectManagerItemIterator itr = item.NewIterator();
      RdkObjectManagerItem sub_item = itr.Next();
      while (sub_item != null)
      {
        row++;
        ObjectManagerItem node = AddItemToTree(parent, sub_item, row, map);
        if (node != null)
          AddItemToTreeX(node, sub_item, ref row, map);
        GC.KeepAlive(sub_item);
        sub_item = itr.Next();
      }
      itr.Dispose();
    }

    /* Create item that's related to object manager item */
    private ObjectManagerItem CreateItem(RdkObjectManagerItem itemObjMgr, int row)
    {
      ObjectManagerItem resultItem = new ObjectManagerItem(itemObjMgr, m_document_id);
      resultItem.Index = row;

      // Items are expanded unless their id hash is in the collapsed set, so newly seen items start
      // expanded.
      resultItem.Expanded = !m_collapsed_items.Contains(resultItem.Id.GetHashCode());
      return resultItem;
    }

    /* search item in dictionary */
    private bool IsItemInTree(RdkObjectManagerItem itemObjMgr, Dictionary<string, ObjectManagerItem> map)
    {
      return map.ContainsKey(itemObjMgr.InstanceId());
    }

    /* get item from dictionary */
    private ObjectManagerItem GetItemFromTree(RdkObjectManagerItem itemObjMgr, Dictionary<string, ObjectManagerItem> map)
    {
      // TryGetValue overwrites the newly constructed item, so the result is the mapped item, or
      // null when the id is absent.
      ObjectManagerItem objManagerItem = new ObjectManagerItem(itemObjMgr, m_document_id);
      map.TryGetValue(itemObjMgr.InstanceId(), out objManagerItem);
      return objManagerItem;
    }

    /* add row to tree */
    private ObjectManagerItem AddItemToTree(ObjectManagerItem parent, RdkObjectManagerItem itemObjMgr, int row, Dictionary<string, ObjectManagerItem> map)
    {
      ObjectManagerItem resultItem;
      resultItem = CreateItem(itemObjMgr, row);
      parent.Children.Add(resultItem);
      // Tag carries the InstanceId, the same key used in the map and in selection sets.
      resultItem.Tag = itemObjMgr.InstanceId();
      map.Add(itemObjMgr.InstanceId(), resultItem);
      return resultItem;
    }
    
    /// <summary>
    /// Clears selection only on selectable items, but recurses into every child either way.
    /// </summary>
    private void DeselectItemInModel(RdkObjectManagerItem item)
    {
      ObjectManagerItemIterator itr = item.NewIterator();
      RdkObjectManagerItem sub_item = itr.Next();
      while (sub_item != null)
      {
        if (sub_item.IsSelectable() && sub_item.Selected == true)
          sub_item.Selected = false;

        DeselectItemInModel(sub_item);
        sub_item = itr.Next();
      }
      itr.Dispose();
    }

    /* schedule a selection update */
    public void SelectionInPanelChanged(HashSet<string> selected_items)
    {
      if (m_timer_selection_update != null)
      {
        if (!m_timer_selection_update.Started)
          m_timer_selection_update.Start();
      }
    }

    /// <summary>
    /// Listener handlers are detached while selection is rewritten, so changes made here schedule
    /// no rebuild from this view model. Everything is deselected first; then items whose InstanceId
    /// is in the set are selected, client by client.
    /// </summary>
    private void SelectionInPanelChangedInternal(HashSet<string> selected_items)
    {
      UnRegisterControlEvents();
      DeselectAllItems();

      using (RdkObjectManager object_manager = new RdkObjectManager())
      {
        using(ObjectManagerIterator top_level_items_iterator = object_manager.NewIterator())
        {
          RdkObjectManagerClient item = top_level_items_iterator.Next();
          while (item != null)
          {
            // set selection phase inside item and its all child items
            RdkObjectManagerItem root_item = item.RootItem(m_document_id);
            if (root_item != null)
            {
              ItemSelectionChanged(root_item, selected_items);
            }
            // Called for every client, including those with no root item for this document.
            item.FinalizeSelectionChangeOfItems(m_document_id);
            item = top_level_items_iterator.Next();
          }
        }
      }
      RegisterControlEvents();
    }


    /* set selection of item according to its uuid position in list of selected items */
    private void ItemSelectionChanged(RdkObjectManagerItem item, HashSet<string> selected_items)
    {
      // compare uuid of item in set of selected items
      if (selected_items.Contains(item.InstanceId()) == true)
        item.Selected = true;

      // check its all children
      ObjectManagerItemIterator itr = item.NewIterator();
      RdkObjectManagerItem pItemHelper = itr.Next();

      while (pItemHelper != null)
      {
        ItemSelectionChanged(pItemHelper, selected_items);
        pItemHelper = itr.Next();
      }
      itr.Dispose();
    }

    /* set all items to deselected state */
    private void DeselectAllItems()
    {
      using (RdkObjectManager object_manager = new RdkObjectManager())
      {
        using(ObjectManagerIterator top_level_items_iterator = object_manager.NewIterator())
        {
          RdkObjectManagerClient item = top_level_items_iterator.Next();
          while (item != null)
          {
            RdkObjectManagerItem root_item = item.RootItem(m_document_id);
            if (root_item != null)
            {
              DeselectItem(root_item);
            }
            item = top_level_items_iterator.Next();
          }
        }
      }
    }

    // set item deselected
    private void DeselectItem(RdkObjectManagerItem item)
    {
      // Unlike DeselectItemInModel, this clears every item without checking IsSelectable.
      item.Selected = false;

      // check its all children
      ObjectManagerItemIterator itr = item.NewIterator();
      RdkObjectManagerItem pItemHelper = itr.Next();
      while (pItemHelper != null)
      {
        DeselectItem(pItemHelper);
        pItemHelper = itr.Next();
      }
      itr.Dispose();
    }

    /// <summary>
    /// An empty or null pattern turns filtering off on the next rebuild.
    /// </summary>
    public void SetSearchPattern(string pattern)
    {
      m_search_pattern = pattern;
      DisplayData();
    }

    /// <summary>
    /// Writes directly into the shared per-document set, so the state survives the next rebuild's
    /// Clear.
    /// </summary>
    public void OnItemExpandedCollapsedStateChanged(int item_hash, bool expanded)
    {
      if (expanded)
        m_collapsed_items.Remove(item_hash);
      else
        m_collapsed_items.Add(item_hash);
    }

    /// <summary>
    /// CallerMemberName fills in the calling member's name when no name is passed.
    /// </summary>
    void OnPropertyChanged([CallerMemberName] string memberName = null)
    {
      if (PropertyChanged != null)
        PropertyChanged(this, new PropertyChangedEventArgs(memberName));
    }
  }
}
