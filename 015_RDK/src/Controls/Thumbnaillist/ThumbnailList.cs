using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using Eto.Forms;
using Rhino.Render;
using Rhino.Render.DataSources;
using Rhino.Render.UICommands;
using RDK.Controls.ThumbnailUI;
using RDK.DataSources;

namespace RDK.Controls.Thumbnaillist
{
  /// <summary>
  /// The thumbnail list of a content editor: the contents its view model holds (the editor's back end gives it the
  /// document's contents of the editor's kind) shown in a thumbnail view, in the grid, list or tree mode of the preview
  /// settings. A selection made in the view goes to the view model's content selection; the menus of the list and of
  /// its add button are the host's tasks at the list's origin; previews are made one per tick of a timer.
  /// </summary>
  internal class ThumbnailList : Eto.Forms.Drawable
  {
    readonly ThumbnailViewOld m_view;
    readonly UITimer m_preview_timer;
    readonly List<InternalThumbData> m_previews = new List<InternalThumbData>();
    RdkThumbnaillistViewModel m_view_model;
    ObservableCollection<InternalThumbData> m_shown;
    bool m_hook;

    public ThumbnailList(Rhino.Render.RenderContentKind kind)
    {
      m_view = new ThumbnailViewOld(kind, this);
      m_view.SetUpThumbnailView();
      m_view.OnItemSelection += (sender, e) => ViewModel?.SelectContents(e.Collection);
      m_view.OnControlClick += (sender, e) => ShowMenu(e.OnItem);
      m_view.OnAddButtonClick += (sender, e) => AddButtonMenu();
      m_view.OnDeleteKeyPressed += (sender, e) => Execute(RdkUUIDs.uuidTaskDelete);
      m_view.OnUpdatePreview += (sender, e) => QueuePreview((sender as Item)?.InternalThumbData);
      Content = m_view;

      // One preview is made per tick (0.1 seconds), as the view asks for them.
      m_preview_timer = new UITimer { Interval = 0.1 };
      m_preview_timer.Elapsed += OnPreviewTimer;
    }

    public RdkThumbnaillistViewModel ViewModel
    {
      get => m_view_model;
      set
      {
        UnHookViewModel();
        m_view_model = value;
      }
    }

    public bool TagsEnabled
    {
      get => m_view.TagsEnabled;
      set => m_view.TagsEnabled = value;
    }

    public RDK.Controls.BreadCrumb.BreadCrumb BreadCrumb { get; set; }

    /// <summary>Whether previews are made (not while the thumbnail size slider is dragged).</summary>
    public bool CreatePreviews { get; set; } = true;

    /// <summary>The data of the contents a drag out of the list carries.</summary>
    public RDK.DragDrop.DragDropDataCollection DragDropDataCollection => ViewModel?.DragDropDataCollection;

    /// <summary>Raised when the content editor settings (layout, splitters) change.</summary>
    public event EventHandler OnContentEdtitorSettingsChanges;

    public ContentEditorSettings.Layouts Layout() => ViewModel?.Layout() ?? ContentEditorSettings.Layouts.Vertical;

    public int SplitterPos(ContentEditorSettings.Splitters splitter) => ViewModel?.SplitterPos(splitter) ?? 50;

    public void SetSplitterPos(ContentEditorSettings.Splitters splitter, int pos) => ViewModel?.SetSplitterPos(splitter, pos);

    /// <summary>
    /// The view model is ready (its back end gives it its data): the list takes the preview settings, the contents and
    /// the selection, and follows the view model's changes.
    /// </summary>
    public void ViewModelActivated()
    {
      if (ViewModel == null)
        return;
      m_view.Kind = ViewModel.Kind;
      if (!m_hook)
      {
        ViewModel.PropertyChanged += ViewModelChanged;
        m_hook = true;
      }
      ViewModel.GetPreviewSettings();
      ViewModel.DisplayData();
      ShowCollection();
      ViewModel.SelectData();
    }

    public void UnHookViewModel()
    {
      if (m_hook && m_view_model != null)
        m_view_model.PropertyChanged -= ViewModelChanged;
      m_hook = false;
    }

    void ViewModelChanged(object sender, PropertyChangedEventArgs e)
    {
      switch (e.PropertyName)
      {
        case "Collection":
          ShowCollection();
          break;
        case "Selection":
          ShowSelection();
          break;
        case "GetPreviewSettings":
          m_view.SetPreviewSettings(new ContentSettings
          {
            Mode = ViewModel.Mode,
            Size = ViewModel.Size,
            ThumbSize = new Eto.Drawing.Size(ViewModel.ThumbWidth, ViewModel.ThumbHeigth),
            ShowLabels = ViewModel.ShowLabels,
            ShowUnits = ViewModel.ShowUnits
          });
          break;
        case "UpdateContent":
          m_view.UpdateThumbnail(ViewModel.UpdateContent);
          break;
        case "InUseMarkerStateContent":
          m_view.UpdateInUseMarkers(ViewModel.InUseMarkerStateContent);
          break;
        case "PreviewInternalThumbData":
          m_view.UpdatePreview(ViewModel.PreviewInternalThumbData);
          break;
        case "MarkItemsDirty":
        case "LazyUpdateAllPreviews":
          MarkItemsAsDirty();
          break;
        case nameof(ContentEditorSettings):
          OnContentEdtitorSettingsChanges?.Invoke(this, EventArgs.Empty);
          break;
      }
    }

    /// <summary>Shows the view model's contents, and follows the contents it adds and removes.</summary>
    void ShowCollection()
    {
      if (m_shown != ViewModel.Collection)
      {
        if (m_shown != null)
          m_shown.CollectionChanged -= OnCollectionChanged;
        m_shown = ViewModel.Collection;
        m_shown.CollectionChanged += OnCollectionChanged;
      }
      m_view.Collection = m_shown;
      ShowSelection();
    }

    /// <summary>A content added or removed (a collection cleared is one the view model is about to replace).</summary>
    void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      if (e.Action != NotifyCollectionChangedAction.Reset && ViewModel != null)
        ShowCollection();
    }

    /// <summary>Marks the selected contents' items in the view (the selection the view model's data source holds).</summary>
    void ShowSelection()
    {
      var selection = ViewModel.SelectedCollection;
      if (selection == null)
        return;
      foreach (var data in ViewModel.Collection)
        data.Selected = selection.Find_Sel(data.Id) != null;
      m_view.SetSelection(selection);
      m_view.SetTreeViewSelection(selection);
    }

    /// <summary>
    /// The factory of the origins the host's tasks are asked about: this list's controller (the view model) and whether
    /// the menu is on an item. The caller disposes it.
    /// </summary>
    public MenuTaskOriginFactory GetTaskOriginFactory(bool bOnItem)
    {
      var factory = new MenuTaskOriginFactory
      {
        UserControl = RenderUICommandContext.ControllerSection,
        OnItem = bOnItem,
      };
      factory.SetController(ViewModel.CppPointer);
      return factory;
    }

    /// <summary>The add button's menu: the host's tasks at a new-content button's origin for the list's kind.</summary>
    public void AddButtonMenu()
    {
      if (ViewModel == null)
        return;
      using (var factory = GetTaskOriginFactory(false))
        ShowMenu(factory.NewButtonTaskOrigin(ViewModel.Kind, false), false, true);
    }

    /// <summary>The list's menu (a right click on an item or beside the items): the host's tasks at the list's origin.</summary>
    void ShowMenu(bool bOnItem)
    {
      if (ViewModel == null)
        return;
      using (var factory = GetTaskOriginFactory(bOnItem))
        ShowMenu(factory.Origin(), bOnItem, false);
    }

    void ShowMenu(UICommandOrigin origin, bool bOnItem, bool bAddButton)
    {
      var menu = new ContextMenu();
      using (var tasks = new MenuTaskCollection())
      {
        tasks.Build(origin, bOnItem);
        for (int i = 0; i < tasks.Count(); i++)
        {
          var task = tasks.Task(i);
          if (!task.Query(origin, bOnItem))
            continue;
          var separator = task.MenuSeparators();
          if (separator == UICommandSeparator.Before || separator == UICommandSeparator.Surround)
            menu.Items.AddSeparator();
          menu.Items.Add(new ContextMenuCommand(task, origin, ViewModel.Kind, bOnItem, this, bAddButton));
          if (separator == UICommandSeparator.After || separator == UICommandSeparator.Surround)
            menu.Items.AddSeparator();
        }
      }
      origin.Dispose();
      if (menu.Items.Count == 0)
        return;
      m_view.ContextMenuShown = true;
      menu.Closed += (sender, e) => m_view.ContextMenuShown = false;
      menu.Show(this);
    }

    /// <summary>Runs the host's task of that id on the list's selected items (the Delete key: the delete task).</summary>
    void Execute(Guid taskId)
    {
      if (ViewModel == null)
        return;
      using (var factory = GetTaskOriginFactory(true))
      using (var origin = factory.Origin())
      using (var tasks = new MenuTaskCollection())
      {
        tasks.Build(origin, true);
        tasks.Find(taskId)?.UserExecute(origin);
      }
    }

    void QueuePreview(InternalThumbData data)
    {
      if (data != null && !m_previews.Contains(data))
        m_previews.Add(data);
      StartPreviewTimer();
    }

    /// <summary>Each item's preview is made again (after a change of the thumbnail size or of the previews' settings).</summary>
    public void MarkItemsAsDirty()
    {
      if (ViewModel == null)
        return;
      foreach (var data in ViewModel.Collection)
      {
        data.IsDirty = true;
        QueuePreview(data);
      }
    }

    public void StartPreviewTimer()
    {
      if (m_previews.Count > 0 && !m_preview_timer.Started)
        m_preview_timer.Start();
    }

    public void StopPreviewTimer() => m_preview_timer.Stop();

    void OnPreviewTimer(object sender, EventArgs e)
    {
      if (m_previews.Count == 0 || ViewModel == null)
      {
        m_preview_timer.Stop();
        return;
      }
      if (!CreatePreviews)
        return;
      var data = m_previews[0];
      m_previews.RemoveAt(0);
      data.IsDirty = false;
      ViewModel.CreatePreviewImage(data, true, true);
    }

    /// <summary>The list shows no tool tips of its own (its items carry theirs), so there is none to close.</summary>
    public void ResetToolTips() { }

    /// <summary>The editor hides the list: the previews still to make wait until it shows again.</summary>
    public void ThumbListHidden()
    {
      foreach (var data in m_previews)
        data.IsDirty = true;
      m_previews.Clear();
    }
  }
}
