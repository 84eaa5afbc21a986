using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.UI;
using Rhino.Display;
using Rhino.Commands;
using Rhino.DocObjects;
using Eto.Drawing;
using Rhino.Input;
using Rhino.Input.Custom;

namespace Commands.Commands.Layouts
{
  /// <summary>
  /// Layouts Panel ViewModel
  /// </summary>
  class LayoutsPanelViewModel: Rhino.UI.ViewModel
  {
    public int PageNumberBeingCopied { get; set; } = -1;

    public LayoutsPanelViewModel(uint documentSerialNumber)
    {
      DocumentSerialNumber = documentSerialNumber;
      // Rows are ordered by page number through SortProc, so every renumbering must be followed by
      // Layouts.Refresh() to show up.
      Layouts = new LayoutCollection
      {
        Sort = SortProc
      };
      SelectedLayouts = new List<Layout>();
      m_undo = new Stack<UndoRedoRecord>();
      m_redo = new Stack<UndoRedoRecord>();
      ProcessEvents = true;
      // The handlers are static and hooked only once per process. Each one finds its view model
      // through the document's RuntimeData, so this instance gets events only once it is stored
      // there.
      HookRhinoEvents();
      FillCollection();
    }

    public string Title
    {
      get { return Localization.LocalizeString("Layouts", 1493); }
    }

    #region Document

    public uint DocumentSerialNumber { get; private set; }
    public RhinoDoc Document => RhinoDoc.FromRuntimeSerialNumber(DocumentSerialNumber);
    public bool DocumentIsAvailable => Document?.IsAvailable == true;

    #endregion

    #region Event Handling

    public bool ProcessEvents { get; set; }


    #endregion

    #region Layouts

    private string m_filter_text = string.Empty;
    private int m_thumbnail_width = 256;

    public bool ThumbnailView
    {
      get { return false; }
      set {     }
    }

    public LayoutCollection Layouts { get; }
    private List<Layout> SelectedLayouts { get; }

    public IEnumerable<int> SelectedRows
    {
      get
      {
        if (SelectedLayouts.Count == 0)
          return Enumerable.Empty<int>();

        var r = new List<int>();
        foreach (var layout in SelectedLayouts)
        {
          r.Add(Layouts.IndexOf(layout));
        }

        return r;
      }
      set
      {
        SelectedLayouts.Clear();
        try
        {
          if (value != null)
          {
            // If an index is out of range, the indexer throws and the catch below ends the loop.
            // Layouts added before that index stay selected.
            foreach (var i in value.OfType<int>())
              SelectedLayouts.Add(Layouts[i]);
          }
        }
        catch
        {
          // casting value to IEnumerable<int> might throw an exception
        }

        RaiseControlPropertyChanged();
      }
    }

    public void OnCustomUndo(object sender, CustomUndoEventArgs e)
    {
      if (null == e.Document)
        return;

      // The callback registered by RecordUndo or RecordRedo consumes the matching stack entry.
      // Each undo or redo then records the current order on the opposite stack, so the step can be
      // reversed again.
      var record = e.CreatedByRedo ? m_redo.Pop() : m_undo.Pop();
      if (null == record)
        return;

      if (e.CreatedByRedo)
        RecordUndo(e.Document);
      else
        RecordRedo(e.Document);

      foreach (var layout in Layouts)
      {
        var pv = layout.PageView;
        // Records are keyed by runtime serial number, so pages created after the record was taken
        // keep their current number.
        if (null != pv && record.TryGetValue(layout.PageViewSerialNumber, out int index))
          pv.PageNumber = index;
      }

      Layouts.Refresh();
    }

    private UndoRedoRecord CreateUndoRedoRecord(RhinoDoc doc)
    {
      // Stays null when there is no document or fewer than two layouts. No undo step is then
      // registered, because one page has no order to restore.
      UndoRedoRecord r = null;

      if (null != doc && Layouts.Count > 1)
      {
        r = new UndoRedoRecord();
        var pagesList = Layouts.Select(x => x.PageView).OrderBy(y => y.PageName).ToList();
        foreach (var page in pagesList)
        {
          r[page.RuntimeSerialNumber] = page.PageNumber;
        }
      }

      return r;
    }

    private void RecordUndo(RhinoDoc doc)
    {
      if (null != doc)
      {
        var rec = CreateUndoRedoRecord(doc);
        if (null != rec)
        {
          // The record is pushed before the custom undo event is added, so OnCustomUndo always
          // finds it on the stack when that event fires.
          m_undo.Push(rec);

          string message = Localization.LocalizeString("Layouts - sort", 733);
          uint undoRecord = doc.BeginUndoRecord(message);
          doc.AddCustomUndoEvent(message, OnCustomUndo);
          // A zero serial from BeginUndoRecord means no record was opened, so there is nothing to
          // end.
          if (0 < undoRecord)
            doc.EndUndoRecord(undoRecord);
        }
      }
    }

    private void RecordRedo(RhinoDoc doc)
    {
      if (null != doc)
      {
        var rec = CreateUndoRedoRecord(doc);
        if (null != rec)
        {
          m_redo.Push(rec);

          string message = Localization.LocalizeString("Layouts - sort", 735);
          uint undoRecord = doc.BeginUndoRecord(message);
          doc.AddCustomUndoEvent(message, OnCustomUndo);
          if (0 < undoRecord)
            doc.EndUndoRecord(undoRecord);
        }
      }
    }

    public void SortAscending()
    {
      // The current order is captured before renumbering, so undo restores the order from before
      // the sort.
      RecordUndo(Document);
      var pagesList = Layouts.Select(x => x.PageView).OrderBy(y => y.PageName).ToList();
      // Pages are renumbered 0..n-1 in name order; for example, names C, A, B get A=0, B=1, C=2.
      int i = 0;
      foreach (RhinoPageView page in pagesList)
      {
        page.PageNumber = i++;
      }

      Layouts.Refresh();
    }

    public void SortDescending()
    {
      RecordUndo(Document);
      var pagesList = Layouts.Select(x => x.PageView).OrderByDescending(y => y.PageName).ToList();
      int i = 0;
      foreach (RhinoPageView page in pagesList)
      {
        page.PageNumber = i++;
      }

      Layouts.Refresh();
    }

    /// <summary>
    /// Gets or sets the text that is used to filter the items.
    /// </summary>
    public string FilterText
    {
      get => m_filter_text;
      set
      {
        if (SetProperty(value, ref m_filter_text))
          Filter();
      }
    }

    public uint ActiveLayoutSerialNumber
    {
      get
      {
        // Returns 0 when there is no document or the active view is the model view. Serial 0 never
        // matches a layout.
        return Document?.Views.ActiveView is RhinoPageView pv ? pv.RuntimeSerialNumber : 0u;
      }
    }

    private void FillCollection()
    {
      Layouts.Clear();
      var doc = Document;
      if (null != doc)
      {
        var pages = doc.Views.GetPageViews();
        foreach (var page in pages)
        {
          // create a VM for each RhinoPageView
          var layout = new Layout(page);
          Layouts.Add(layout);
        }

      }

      Layouts.Refresh();
      // After rebuilding the list, the selection moves back to the active layout. The old Layout
      // instances are gone, so any previous selection would point at removed items.
      SelectActiveLayout();
    }

    private int SortProc(Layout a, Layout b)
    {
      return Layout.ComparePageNumbers(a, b);
    }

    /// <summary>
    /// Filter
    /// </summary>
    public void Filter()
    {
      // The stored text is trimmed in place, so a filter of only spaces clears the filter.
      m_filter_text = m_filter_text?.Trim();
      if (string.IsNullOrEmpty(m_filter_text))
        Layouts.Filter = null;
      else
        Layouts.Filter = filter => filter.PageName.ToLower(System.Globalization.CultureInfo.InvariantCulture).Contains(m_filter_text.ToLower(System.Globalization.CultureInfo.InvariantCulture));
      Layouts.Refresh();
    }

    /// <summary>
    /// Selects a specific layout, scrolling into view and selecting it
    /// </summary>
    /// <param name="layout">Layout instance</param>
    public void SelectLayout(Layout layout)
    {
      if (null != layout)
      {
        SelectedLayouts.Clear();
        SelectedLayouts.Add(layout);
        RaisePropertyChanged("SelectedRows");
        RaiseControlPropertyChanged();
      }
    }

    public void SelectActiveLayout()
    {
      var layout = Layouts.FirstOrDefault(s => s.PageViewSerialNumber == ActiveLayoutSerialNumber);
      if (null != layout)
        SelectLayout(layout);
    }

    #endregion

    #region Event handlers

    /// <summary>
    /// Hooks in Rhino events
    /// </summary>
    private void HookRhinoEvents()
    {
      // Each guard checks a static field, so later instances do not add the same handler a second
      // time.
      if (null == g_new_document)
        RhinoDoc.NewDocument += (g_new_document = OnNewDocument);
      if (null == g_open_document)
        RhinoDoc.EndOpenDocument += (g_open_document = OnOpenDocument);

      if (null == g_create_view)
        RhinoView.Create += (g_create_view = OnCreateView);
      if (null == g_modify_view)
        RhinoView.Modified += (g_modify_view = OnModifyView);
      if (null == g_rename_view)
        RhinoView.Rename += (g_rename_view = OnRenameView);
      if (null == g_setactive_view)
        RhinoView.SetActive += (g_setactive_view = OnSetActiveView);
      if (null == g_destroy_view)
        RhinoView.Destroy += (g_destroy_view = OnDestroyView);
    }

    /// <summary>
    /// Hooks the idle event once a documebt is opened, and subsequently unhook
    /// </summary>
    private void HookOpenDocumentIdle()
    {
      if (null == g_idle_end_open_document)
      {
        // Waits on idle because after EndOpenDocument the document may not be available yet.
        // OnOpenDocumentIdle unhooks itself once it is.
        RhinoApp.Idle += (g_idle_end_open_document = OnOpenDocumentIdle);
      }
    }

    /// <summary>
    /// Unhook the idle event which is used to check if a document is still undergoing load
    /// </summary>
    private void UnhookOpenDocumentIdle()
    {
      if (null != g_idle_end_open_document)
      {
        RhinoApp.Idle -= g_idle_end_open_document; 
        g_idle_end_open_document = null;
      }
    }

    /// <summary>
    /// Hooks the idle event to allow Bitmap generation after painting.
    /// </summary>
    public void HookUpdateThumbnailIdle()
    {
      // Thumbnails are only produced while the thumbnail view is on. ThumbnailView currently
      // always returns false, so this never hooks.
      if (ThumbnailView && Layouts.Count > 0 && DocumentIsAvailable && (null == g_thumbnail_updater))
      {
        RhinoApp.Idle += (g_thumbnail_updater = OnThumbnailUpdateIdle);
      }
    }

    /// <summary>
    /// Unhooks the idle event used to generate thumbnails.
    /// </summary>
    public void UnhookUpdateThumbnailIdle()
    {
      if (null != g_thumbnail_updater)
      {
        RhinoApp.Idle -= g_thumbnail_updater;
        g_thumbnail_updater = null;
      }
    }

    private static LayoutsPanelViewModel TryGetFromDocument(RhinoDoc document)
    {
      object o = null;
      // Returns null when no view model has been stored for the document, and the handlers then do
      // nothing.
      document?.RuntimeData.TryGetValue(typeof(LayoutsPanelViewModel), out o);
      return o as LayoutsPanelViewModel;
    }

    /// <summary>
    /// Once Rhino has created a new document, it's no longer considered open, so this will never call...
    /// </summary>
    /// <param name="sender">Event sender.</param>
    /// <param name="args">Event arguments containing the new document.</param>
    private static void OnNewDocument(object sender, DocumentEventArgs args)
    {
      TryGetFromDocument(args?.Document)?.HookOpenDocumentIdle();
    }

    /// <summary>
    /// Rhino has finished opening a new document, however the document may not be fully loaded just yet.
    /// </summary>
    /// <param name="sender">Event sender.</param>
    /// <param name="args">Event arguments containing the opened document.</param>
    private static void OnOpenDocument(object sender, DocumentOpenEventArgs args)
    {
      TryGetFromDocument(args?.Document)?.HookOpenDocumentIdle();
    }

    /// <summary>
    /// Event is raised when a view is created
    /// </summary>
    /// <param name="sender">Event Sender</param>
    /// <param name="args">Event arguments</param>
    private static void OnCreateView(object sender, ViewEventArgs args)
    {
      if ((null != args.View) && (args.View is RhinoPageView page_view))
      {
        var vm = TryGetFromDocument(args.View.Document);
        if (vm?.DocumentIsAvailable == true)
        {
          vm.FillCollection();

          // Set the pageview number when copy page layout
          if (vm.PageNumberBeingCopied >= 0)
          {
            var copy_layout = vm.Layouts.FirstOrDefault(s => s.PageViewSerialNumber == page_view.RuntimeSerialNumber);
            if (null != copy_layout)
            {
              page_view.PageNumber = vm.PageNumberBeingCopied + 1;
              vm.PageNumberBeingCopied = -1;
            }
          }
        }
      }
    }

    /// <summary>
    /// Event is raised when a view is modified
    /// </summary>
    /// <param name="sender">Event Sender</param>
    /// <param name="args">Event arguments</param>
    private static void OnModifyView(object sender, ViewEventArgs args)
    {
      if ((null != args.View) && (args.View is RhinoPageView page_view))
      {
        // Skipped while a point is being picked or the display is redrawing dynamically, so the
        // list is not refreshed repeatedly during those updates.
        if (RhinoGet.InGetPoint(args.View.Document) || args.View.DisplayPipeline.IsDynamicDisplay)
          return;   // Customers are annoyed at flickering UI when using dynamic dots, bug 35590

        var vm = TryGetFromDocument(args.View.Document);
        if (vm?.DocumentIsAvailable == true)
        {
          var layout = vm.Layouts.FirstOrDefault(s => s.PageViewSerialNumber == page_view.RuntimeSerialNumber);
          if (null != layout)
          {
            // When Update reports a change, only the view is refreshed; otherwise the whole list
            // is rebuilt from the document.
            var dirty = layout.Update(page_view);
            if (dirty)
              vm.Layouts.Refresh();
            else
              vm.FillCollection();
          }
          else
          {
            vm.FillCollection();
          }
        }
      }
    }

    /// <summary>
    /// Event is raised when a view is renamed
    /// </summary>
    /// <param name="sender">Event Sender</param>
    /// <param name="args">Event arguments</param>
    private static void OnRenameView(object sender, ViewEventArgs args)
    {
      if ((null != args.View) && (args.View is RhinoPageView page_view))
      {
        var vm = TryGetFromDocument(args.View.Document);
        if (vm?.DocumentIsAvailable == true)
        {
          var layout = vm.Layouts.FirstOrDefault(s => s.PageViewSerialNumber == page_view.RuntimeSerialNumber);
          if (null != layout)
          {
            layout.Update(page_view);
            vm.Layouts.Refresh();
          }
          else
          {
            vm.FillCollection();
          }
        }
      }
    }

    /// <summary>
    /// Event is raised when a view becomes active
    /// </summary>
    /// <param name="sender">Event Sender</param>
    /// <param name="args">Event arguments</param>
    private static void OnSetActiveView(object sender, ViewEventArgs args)
    {
      if ((null != args.View) && (args.View is RhinoPageView page_view))
      {
        var vm = TryGetFromDocument(args.View.Document);
        // Gated by ProcessEvents, which DeletePageViews clears while it activates and closes views
        // one after another.
        if (vm?.ProcessEvents == true)
        {
          var layout = vm.Layouts.FirstOrDefault(s => s.PageViewSerialNumber == page_view.RuntimeSerialNumber);
          if (null != layout)
          {
            vm.SelectLayout(layout);
            vm.Layouts.SetCollectionChanged();
          }
        }
      }
    }

    /// <summary>
    /// Event is raised when a view is destroyed
    /// </summary>
    /// <param name="sender">Event Sender</param>
    /// <param name="args">Event arguments</param>
    private static void OnDestroyView(object sender, ViewEventArgs args)
    {
      if ((null != args.View) && (args.View is RhinoPageView page_view))
      {
        var vm = TryGetFromDocument(args.View.Document);
        if (vm?.ProcessEvents == true)
        {
          var layout = vm.Layouts.FirstOrDefault(s => s.PageViewSerialNumber == page_view.RuntimeSerialNumber);
          if (null != layout)
          {
            vm.Layouts.Remove(layout);
            vm.Layouts.Refresh();
          }
          // Runs even when the destroyed view was not listed, so the selection follows whichever
          // view is now active.
          vm.SelectActiveLayout();
        }
      }
    }

    /// <summary>
    /// An idle event, where we keep waiting until the document has completed loading so the layouts can be read
    /// </summary>
    /// <param name="sender">Event Sender</param>
    /// <param name="e">Event Arguments</param>
    private void OnOpenDocumentIdle(object sender, EventArgs e)
    {
      if (DocumentIsAvailable)
      {
        // Unhooked before filling so the fill runs at most once per document open.
        UnhookOpenDocumentIdle();
        FillCollection(); 
      }
    }

    /// <summary>
    /// An idle event, where we wait until the page has been painted before trying to create any thumbnails
    /// </summary>
    /// <param name="sender">Sender</param>
    /// <param name="e">Event Arguments</param>
    private void OnThumbnailUpdateIdle(object sender, EventArgs e)
    {
      if (DocumentIsAvailable)
      {
        bool updated = false;
        foreach (var layout in Layouts)
        {
          if (layout.IsThumbnailDirty)
          {
            // Only the first dirty thumbnail is built per idle call, so the work is spread over
            // successive idle events.
            updated = layout.CreateThumbnail(ThumbnailWidth);
            break;
          }
        }
        if (updated)
          Layouts.Refresh();
      }
    }

    #endregion

    /// <summary>
    /// Attempts to make the selected layout the active one
    /// </summary>
    /// <returns>True if activation succeeded, false if not (including error conditions)</returns>
    public bool SetActivePageView()
    {
      if (1 != SelectedLayouts.Count) return false;
      return SetActivePageView(SelectedLayouts[0].PageViewSerialNumber);
    }

    /// <summary>
    /// Attempts to make the specified layout the active one
    /// </summary>
    /// <param name="serialNumber"></param>
    /// <returns>True if activation succeeded, false if not (including error conditions)</returns>
    public bool SetActivePageView(uint serialNumber)
    {
      // The command script takes no serial argument, so the target is handed over through the
      // command's shared instance before it is run.
      SetActiveLayoutCommand.Instance.PageViewRuntimeSerialNumber = serialNumber;
      return RhinoApp.RunScript("! _NoEcho _SetActiveLayout", false);
    }

    /// <summary>
    /// Creates a new layout by kicking up the Layout-New command. Note that even if the command is cancelled, the layout will still be created.
    /// </summary>
    public void CreatePageLayout()
    {
      RhinoApp.RunScript("! _NoEcho _Layout", false);
    }

    /// <summary>
    /// Creates a new layout by copying an existing one
    /// </summary>
    public void CopyPageLayout()
    {
      if (1 != SelectedLayouts.Count) return;
      var source = SelectedLayouts[0];
      if (null == source) return;

      // The source is made active first because the copy command works on the active layout.
      SetActivePageView(source.PageViewSerialNumber);
      PageNumberBeingCopied = source.PageNumber;
      RhinoApp.RunScript("! _NoEcho _CopyLayout", false);
    }

    /// <summary>
    /// Delete the selected layouts
    /// </summary>
    public void DeletePageViews()
    {
      int count = SelectedLayouts.Count;
      if (0 == count)
        return;

      string message;
      if (1 == count)
        message = Localization.LocalizeString("Permanently deleted the selected layout?", 1494);
      else
        message = Localization.LocalizeString("Permanently deleted the selected layouts?", 1495);

      string caption;
      if (1 == count)
        caption = Localization.LocalizeString("Delete Layout", 1497);
      else
        caption = Localization.LocalizeString("Delete Layouts", 1498);

      var result = Dialogs.ShowMessage(message, caption, ShowMessageButton.YesNo, ShowMessageIcon.Warning);
      if (result == ShowMessageResult.No)
        return;

      // Events are suppressed while views close so the list is not rebuilt mid-loop. A full
      // rebuild follows at the end.
      ProcessEvents = false;
      var views = SelectedLayouts.Select(x => x.PageView).ToArray();
      foreach (var pv in views)
      {
        if (null != pv)
        {
          // Each view must be active before the close command runs, because that command closes
          // the active viewport. Wait lets pending messages process between steps.
          SetActivePageView(pv.RuntimeSerialNumber);
          RhinoApp.Wait();
          RhinoApp.RunScript("! _NoEcho _-CloseViewport _Yes", false);
          RhinoApp.Wait();
        }
      }

      ProcessEvents = true;
      FillCollection();
    }

    /// <summary>
    /// Move selected layouts up
    /// </summary>
    public void MovePagesUp()
    {
      int count = SelectedLayouts.Count;
      if (0 == count)
        return;

      var pages = SelectedLayouts.Select(x => x.PageView).ToList();
      var pageNumbers = SelectedLayouts.Select(x => x.PageNumber).ToList();
      if (pages.Count != pageNumbers.Count)
        return;
      // Only the first selected layout is checked. If its page number is 0, nothing moves.
      if (pageNumbers.First() == 0)
        return; // Account for the modelview and bail out if trying to move first page up.

      RecordUndo(Document);
      // Each selected page drops by one; for example, selected pages 2 and 3 become 1 and 2.
      for (int i = 0; i < pages.Count; i++)
      {
        var page = pages[i];
        if (page != null)
          page.PageNumber = pageNumbers[i] - 1;
      }
      Layouts.Refresh(); // tells listview to repopulate the list
    }

    /// <summary>
    /// Moves selected layouts down
    /// </summary>
    public void MovePagesDown()
    {
      int count = SelectedLayouts.Count;
      if (0 == count)
        return;

      var pages = SelectedLayouts.Select(x => x.PageView).ToList();
      var pageNumbers = SelectedLayouts.Select(x => x.PageNumber).ToList();

      if (pages.Count != pageNumbers.Count)
        return;
      // Compares the last selected page number with the highest list index; for example, with 5
      // layouts, a last selection at 4 blocks the move.
      int end_index = Layouts.Count - 1;
      if (end_index == pageNumbers.Last())
        return; // if the last page is selected, then don't let the move happen

      RecordUndo(Document);
      // Walks the selection in reverse, opposite to MovePagesUp; each page gains one, so 1 and 2
      // become 2 and 3.
      for (int i = pageNumbers.Count - 1; i >= 0; i--)
      {
        var page = pages[i];
        if (page != null)
          page.PageNumber = pageNumbers[i] + 1;
      }
      Layouts.Refresh(); // tells listview to repopulate the list
    }

    public void MovePagesToIndex(int index)
    {
      int count = SelectedLayouts.Count;
      if (0 == count)
        return;

      var pages = SelectedLayouts.Select(x => x.PageView).ToList();
      // Selected pages get consecutive numbers starting at the target index, one lower when the
      // target is past a page's current number. For example, a page at 2 dropped at 5 gets 4, and
      // the next selected page gets 5.
      RecordUndo(Document);
      // Moving from low index to high update index during loop
      // Moving from high index to low downdate index during loop
      foreach (var page in pages)
      {
        if (null != page)
        {
          if (index > page.PageNumber) index--; // we only heed to insert if we're at or past the index
          page.PageNumber = index; // since pages will be sorted by page number later (temp filter) 
          // increment diff so moving page that for example is at idx 3 with drag index 4 we can stay in sequence
          index++;
        }
      }
      Layouts.Refresh(); // tells listview to repopulate the list
    }

    /// <summary>
    /// Renames a Page View
    /// </summary>
    /// <param name="serialNumber">Identifies which page view to rename</param>
    /// <param name="name">New name</param>
    /// <param name="message">Error message, if any</param>
    /// <returns></returns>
    public int RenamePageView(uint serialNumber, string name, out string message)
    {
      message = null;

      if (0 == serialNumber)
        return -1;

      // Refuses to run while events are suppressed, which also stops a rename started from inside
      // another rename or delete.
      if (!ProcessEvents) return -1;

      ProcessEvents = false;

      var doc = Document;
      bool OK = null != doc;

      var page_view = doc?.Views.GetPageViews().FirstOrDefault(s => s.RuntimeSerialNumber == serialNumber);
      OK = null != page_view;

      if (OK)
        OK = !string.IsNullOrEmpty(name);

      // A name equal to the current one, ignoring case, is treated as a failure with no message,
      // so the row text is reset.
      if (OK)
        OK = !string.Equals(page_view.PageName, name, StringComparison.OrdinalIgnoreCase);

      if (OK)
      {
        // The message is set only here; empty or unchanged names fail silently.
        OK = ModelComponent.IsValidComponentName(name);
        if (!OK)
          message = Localization.LocalizeString("The layout name you specified is not valid.", 1499);
      }

      if (OK)
        page_view.PageName = name;

      int index = -1;
      if (OK)
      {
        var layout = Layouts.FirstOrDefault(s => s.PageViewSerialNumber == serialNumber);
        if (null != layout)
        {
          var layout_index = Layouts.IndexOf(layout);
          if (layout_index >= 0)
            index = layout_index;
        }
      }
      else
      {
        var layout = Layouts.FirstOrDefault(s => s.PageViewSerialNumber == serialNumber);
        if (null != layout)
        {
          // Puts the edited row text back to the page's stored name when the rename did not
          // happen.
          layout.Text = layout.PageName; // reset to the original name
          Layouts.Refresh();
        }
      }

      ProcessEvents = true;

      // Returns the row index of the renamed layout, or -1 on any failure.
      return index;
    }

    /// <summary>
    /// Shows the page view properties for the current layout
    /// </summary>
    public void PageViewProperties()
    {
      if (1 != SelectedLayouts.Count)
        return;
      var layout = SelectedLayouts[0];
      if (null != layout)
      {
        // The properties command acts on the active layout, so the selected one is activated first
        // when needed.
        if (!layout.IsActiveLayout)
        {
          SetActivePageView(layout.PageViewSerialNumber);
          RhinoApp.Wait();
        }
        RhinoApp.RunScript("! _NoEcho _LayoutProperties", false);
      }
    }

    /// <summary>
    /// Import page views into the current document from another 3DM doc
    /// </summary>
    public void ImportPageViews()
    {
      RhinoApp.RunScript("! _NoEcho _ImportLayout", false);
      Layouts.Refresh();
    }

    public void Print()
    {
      RhinoApp.RunScript("! _Print", false);
    }

    public void Help()
    {
      RhinoHelp.Show("Commands/Layouts.htm");
    }

    #region Command bar properties

    private void RaiseControlPropertyChanged()
    {
      RaisePropertyChanged("ItemsSelected");
      RaisePropertyChanged("OneItemSelected");
      RaisePropertyChanged("CopyImage");
      RaisePropertyChanged("DeleteImage");
      RaisePropertyChanged("MoveUpImage");
      RaisePropertyChanged("MoveDownImage");
      RaisePropertyChanged("PropertiesImage");
    }

    public bool ItemsSelected => SelectedLayouts.Count > 0;

    public bool OneItemSelected => SelectedLayouts.Count == 1;

    #endregion

    #region Command bar images

    public Eto.Drawing.Image NewImage => ImageFromResource(Rhino.Resources.ResourceIds.NewPng);
    public Eto.Drawing.Image CopyImage => OneItemSelected ? 
                                          ImageFromResource(Rhino.Resources.ResourceIds.CopyPng) : 
                                          ImageFromResource(Rhino.Resources.ResourceIds.CopyGrayPng);
    public Eto.Drawing.Image DeleteImage => ItemsSelected ? 
                                          ImageFromResource(Rhino.Resources.ResourceIds.DeletePng) : 
                                          ImageFromResource(Rhino.Resources.ResourceIds.DeleteGrayPng);
    public Eto.Drawing.Image MoveUpImage => ItemsSelected ? 
                                          ImageFromResource(Rhino.Resources.ResourceIds.PluginSortUpPng) : 
                                          ImageFromResource(Rhino.Resources.ResourceIds.PluginSortUpGrayPng);
    public Eto.Drawing.Image MoveDownImage => ItemsSelected ? 
                                          ImageFromResource(Rhino.Resources.ResourceIds.PluginSortDownPng) : 
                                          ImageFromResource(Rhino.Resources.ResourceIds.PluginSortDownGrayPng);
    public Eto.Drawing.Image PropertiesImage => OneItemSelected ? 
                                          ImageFromResource(Rhino.Resources.ResourceIds.GearWhitePng) : 
                                          ImageFromResource(Rhino.Resources.ResourceIds.GearGrayPng);
    public Eto.Drawing.Image ImportImage => ImageFromResource(Rhino.Resources.ResourceIds.ImportPng);
    public Eto.Drawing.Image HelpImage => ImageFromResource(Rhino.Resources.ResourceIds.HelpPng);
    public Eto.Drawing.Image PrintImage => ImageFromResource(Rhino.Resources.ResourceIds.PrintPng);

    #endregion

    #region Tooltips

    public string NewTooltip => Localization.LocalizeString("New Layout...", 1500);
    public string CopyTooltip => Localization.LocalizeString("Copy Layout", 1543);
    public string DeleteTooltip => Localization.LocalizeString("Delete", 1544);
    public string MoveUpTooltip => Localization.LocalizeString("Move Up", 1585);
    public string MoveDownTooltip => Localization.LocalizeString("Move Down", 1749);
    public string PropertiesTooltip => Localization.LocalizeString("Properties...", 1750);
    public string ImportTooltip => Localization.LocalizeString("Import...", 1751);
    public string HelpTooltip => Localization.LocalizeString("Help", 1752);
    public string PrintTooltip => Localization.LocalizeString("Print", 725);

    #endregion

    #region Context menu labels

    public string SearchPlaceholder => Localization.LocalizeString("Search", 1753);
    public string SetCurrentMenu => Localization.LocalizeString("Set Current", 1754);
    public string CopyMenu => Localization.LocalizeString("Copy Layout", 1755);
    public string DeleteMenu => Localization.LocalizeString("Delete", 1756);
    public string RenameMenu => Localization.LocalizeString("Rename", 1757);
    public string PropertiesMenu => Localization.LocalizeString("Properties...", 1758);
    public string CreateMenu => Localization.LocalizeString("New Layout...", 1759);
    public string SortMenu => Localization.LocalizeString("Sort", 1855);
    public string SortAscendingMenu => Localization.LocalizeString("Sort Ascending", 1857);
    public string SortDecendingMenu => Localization.LocalizeString("Sort Descending", 1896);
    public string ListViewMenu => Localization.LocalizeString("List", 1898);
    public string ThumbViewMenu => Localization.LocalizeString("Thumbnail", 1899);
    #endregion

    public string NameColumnHeaderText => Localization.LocalizeString("Layout", 1900);
    public string SizeColumnHeaderText => Localization.LocalizeString("Size", 1901);

    private Eto.Drawing.Image ImageFromResource(string resource)
    {
      return Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(resource);
    }

    #region Settings

    private static string Key => "Layouts";

    private static bool GetSetting(string property, bool defaultValue)
    {
      // A null property name is stored under an empty key.
      return CommandsPlugIn.Instance.Settings.AddChild(Key).GetBool($"{property ?? ""}", defaultValue);
    }

    public static bool SetSetting(string property, bool value)
    {
      bool settingChanged = false;

      // Compares against a default of true, so setting true on an absent key reports no change and
      // writes nothing.
      bool original = GetSetting(property, true);
      if (original != value)
      {
        CommandsPlugIn.Instance.Settings.AddChild(Key).SetBool($"{property ?? ""}", value);
        settingChanged = true;
      }

      return settingChanged;
    }

    #endregion


    public int ThumbnailWidth
    {
      get => m_thumbnail_width;
      set
      {
        // The width is kept within 24..256; for example, 300 becomes 256 and 10 becomes 24.
        int w = RhinoMath.Clamp(value, 24, 256);
        if (SetProperty(w, ref m_thumbnail_width))
          RaisePropertyChanged(() => ThumbnailWidth);
      }
    }

    public void ResizeThumbnails(int width)
    {
      ThumbnailWidth = width;
      foreach (var layout in Layouts)
      {
        // Each layout gets the requested width, not the clamped one, so a width outside 24..256
        // reaches the layouts unchanged.
        layout.UpdateThumbnail(width);
      }
      Layouts.Refresh();
    }

    /// <summary>
    /// The event called when a document is created.
    /// </summary>
    private static EventHandler<DocumentEventArgs> g_new_document;
    /// <summary>
    /// The event called when a document is opened.
    /// </summary>
    private static EventHandler<DocumentOpenEventArgs> g_open_document;
    /// <summary>
    /// The event called when a view is created.
    /// </summary>
    private static EventHandler<ViewEventArgs> g_create_view;
    /// <summary>
    /// Event is raised when a view is modified
    /// </summary>
    private static EventHandler<ViewEventArgs> g_modify_view;
    /// <summary>
    /// Event is raised when a view is renamed
    /// </summary>
    private static EventHandler<ViewEventArgs> g_rename_view;
    /// <summary>
    /// Event is raised when a view becomes active
    /// </summary>
    private static EventHandler<ViewEventArgs> g_setactive_view;
    /// <summary>
    /// Event is raised when a view is destroyed
    /// </summary>
    private static EventHandler<ViewEventArgs> g_destroy_view;
    /// <summary>
    /// The Rhino idle event, used to wait until document has finished loading.
    /// </summary>
    private static EventHandler g_idle_end_open_document;
    /// <summary>
    /// The Rhino idle event, used to wait until dirty thumbnails can be updated.
    /// </summary>
    private static EventHandler g_thumbnail_updater;

    private Stack<UndoRedoRecord> m_undo;
    private Stack<UndoRedoRecord> m_redo;
  }
}
