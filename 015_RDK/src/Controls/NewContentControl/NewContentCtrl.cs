/*
 * Hosts a thumbnail view and its view model in one Eto panel that shows the render content
 * selected for one RenderContentKind, with a drop-down list of alternatives, an add button and
 * context menus. Each public constructor builds the view model, pushes the thumbnail sizes into it
 * and into the view, and then builds the view's UI. After load, the panel listens to the view
 * model's PropertyChanged and DropDownChanged events and copies the changed collections or
 * previews into the view. Clicks, drags and edits from the view come back here, where they become
 * selections, task menus built from the native UICommand tasks, or rotated preview images. Three
 * show flags, set just before a menu is built, decide which instance ids, command context and host
 * control the menu uses; they are cleared again once it is shown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.UI;
using Rhino.Render;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Render.UICommands;
using Rhino.Render.DataSources;
using Rhino.Runtime;


using Eto;
using Eto.Drawing;
using Eto.Forms;

using RDK.Controls;
using RDK.Controls.Thumbnaillist;
using RDK.Controls.NewContentControlUI;
using RDK.DataSources;

using Rhino.UI.Controls;

namespace RDK.Controls.NewContentControl
{
  using RenderContent = Rhino.Render.RenderContent;
  class NewContentCtrl : Panel , INotifyPropertyChanged 
  {
    #region Delegates

    /// <summary>
    /// Signature for OnAssignByClick, which re-raises the view's assign-by click with the view's
    /// sender and arguments.
    /// </summary>
    public delegate void AssignByHandler(object sender, AssignByEventArgs e);
    public delegate void DropDownShownHandler(object sender, DropDownEventArgs e);
    public delegate void EditClickHandler(object sender, EventArgs e);

    #endregion
    #region Events

    // Event that returns assign by changed event
    public event AssignByHandler OnAssignByClick;

    // Event that returns dropdown shown event
    public event DropDownShownHandler OnDropDownShown;

    // Event that returns edit event
    public event EditClickHandler OnEditClick;

    // Event that returns selection change event
    public event PropertyChangedEventHandler PropertyChanged;

    #endregion

    #region Fields
    /// <summary>
    /// Created by the public constructors, not by the private one, so it is null while the private
    /// constructor runs.
    /// </summary>
    NewContentCtrlViewModel m_viewmodel;

 
    /// <summary>
    /// Default thumbnail size in pixels, 50 by 30; a constructor argument of zero keeps the
    /// default.
    /// </summary>
    private List<Controls.ThumbnailUI.Thumbnail> m_thumbs;
    NewContentControlView m_thumbview;
    Eto.Drawing.Size m_single_content_thumbsize;
    private int m_thumb_width = 50;
    private int m_thumb_height = 30;
    PointF m_ptMouse;
    /// <summary>
    /// Set on mouse down so that the first drag step resets the preview request once before any
    /// rotation is applied.
    /// </summary>
    bool m_reset_preview_request;

    RenderContentKind m_kind;
    Guid m_editor_uuid;

    /// <summary>
    /// Written by SetAssignBy but never read; GetAssignBy asks the view model instead.
    /// </summary>
    AssignBys m_MatSource = AssignBys.Local;

    /// <summary>
    /// True while this panel is subscribed to the view model events; it keeps HookListeners from
    /// subscribing twice and UnHookListeners from removing handlers that were never added.
    /// </summary>
    bool m_hook;

    /// <summary>
    /// Menu mode flags read by SetContextMenu, NewTaskOriginFactory and GetUserControl; at most one
    /// is meant to be true while a menu is built, and all three are cleared after it is shown or
    /// closed.
    /// </summary>
    bool m_bShowNewContentCtrlContextMenu;
    bool m_bShowNewContentCtrlAddButtonMenu;
    bool m_bShowNewContentCtrlDropDownListContextMenu;
    /// <summary>
    /// The single content that was right-clicked in the drop-down list; NewTaskOriginFactory reads
    /// its ids when the drop-down context menu flag is set.
    /// </summary>
    RenderContentCollection m_dropdown_list_contextmenu_collection;

    /// <summary>
    /// Null until OnLoad or a "Collection" change copies the view model's collection; the menu and
    /// edit helpers use only its first item.
    /// </summary>
    ObservableCollection<Controls.ThumbnailUI.InternalThumbData> m_collection = null;
    bool bDisposed;
    #endregion

    #region Properties

    public bool NoImage
    {
      get
      {
        return m_thumbview.NoImage;
      }
      // Writes to the view and to the view model, each only when its value differs, so no needless
      // change notification is raised; the getter reads only the view.
      set
      {
        if (m_thumbview.NoImage != value)
        {
          m_thumbview.NoImage = value;
        }
        if (ViewModel.NoImage != value)
        {
          ViewModel.NoImage = value;
        }
      }
    }

    public bool StyleControl
    {
      get
      {
        return m_thumbview.StyleControl;
      }
      set
      {
        if (m_thumbview.StyleControl != value)
        {
          m_thumbview.StyleControl = value;
        }
      }
    }

    public override bool Enabled
    {
      get { return base.Enabled; }
      // m_thumbview is null until the private constructor creates it, so the null check lets
      // Enabled be set before then.
      set
      {
        base.Enabled = value;
        if (m_thumbview != null)
          m_thumbview.Enabled = value;
      }
    }

    /// <summary>
    /// Sets/Gets the visibility of the Edit button on hover
    /// </summary>
    public bool ShowEditButton
    {
      get
      {
        return m_thumbview.ShowEditButton;
      }
      set
      {
        if (m_thumbview.ShowEditButton != value)
        {
          m_thumbview.ShowEditButton = value;
        }
      }
    }

    /// <summary>
    /// Sets/Gets the Varies String visibility of existing collection of content
    /// </summary>
    public bool Varies
    {
      get 
      {
        return ViewModel.Varies;
      }
      set
      {
        if (ViewModel.Varies != value)
        {
          ViewModel.Varies = value;
        }
      }
    }

    public ObservableCollection<Controls.ThumbnailUI.InternalThumbData> Collection
    {
      get { return m_collection; }
    }

    public Guid EditorUuid
    {
      get
      {
        return m_editor_uuid;
      }
      set
      {
        m_editor_uuid = value;
      }
    }

    public RenderContentKind Kind
    {
      get
      {
        return m_kind;
      }
    }

    NewContentCtrlViewModel ViewModel
    {
      get
      {
        return m_viewmodel;
      }
    }

    #endregion

    #region Constructors
    /// <summary>
    /// Creates the view and wires all of its events before any view model exists; each public
    /// constructor then creates the model and gives it to the view.
    /// </summary>
    private NewContentCtrl(RenderContentKind kind)
    {
      m_thumbs = new List<ThumbnailUI.Thumbnail>();
      m_single_content_thumbsize = new Eto.Drawing.Size(0, 0);
      m_kind = kind;
      m_thumbview = new NewContentControlView(ViewModel);
      m_thumbview.OnItemSelection += OnDropDownItemSelection;
      m_thumbview.OnNewItemImageDrag += ItemImageDrag;
      m_thumbview.OnAddItemClick += AddItemClick;
      m_thumbview.OnAssignByClick += AssignByClick;
      m_thumbview.OnDropDownShown += DropDownShown;
      m_thumbview.OnItemEdit += OnItemEdit;
      m_thumbview.OnControlClick += ControlClick;
      m_thumbview.OnDropDownControlClick += DropDownControlClick;
      m_thumbview.Kind = kind;
      Content = m_thumbview;
    }

    /// <summary>
    /// A height or width of 0 keeps the 50 by 30 default, so width 80 with heigth 0 gives an 80 by
    /// 30 thumbnail, used for the single-content view and for drop-down items alike. HookListeners
    /// subscribes only if the control is already loaded; otherwise OnLoad does it.
    /// </summary>
    public NewContentCtrl(EtoCollapsibleSection section, RenderContentKind kind, Usage usage, RdkRenderSettingsBackEnd back_end, int heigth = 0, int width = 0, bool bIncludeAssignBy = false)
      : this(kind)
    {
      m_viewmodel = new NewContentCtrlViewModel(section, usage, back_end);
      m_viewmodel.Kind = m_kind;
      m_thumbview.ViewModel = ViewModel;
      m_thumbview.IncludeAssignBy = bIncludeAssignBy;

      if (heigth != 0)
        m_thumb_height = heigth;
      if (width != 0)
        m_thumb_width = width;

      ViewModel.ThumbHeight = m_thumb_height;
      ViewModel.ThumbWidth = m_thumb_width;
      ViewModel.DropDownThumbHeight = m_thumb_height;
      ViewModel.DropDownThumbWidth = m_thumb_width;

      m_single_content_thumbsize.Height = m_thumb_height;
      m_single_content_thumbsize.Width = m_thumb_width;
      m_thumbview.ThumbnailSize = new Eto.Drawing.Size(m_thumb_width, m_thumb_height);
      Height = m_thumb_height;
      HookListeners();
      m_thumbview.CreateUI();
    }

    /// <summary>
    /// Same setup as the section-based constructor, but the view model is built from a native
    /// controller pointer and a usage, with no back end.
    /// </summary>
    public NewContentCtrl(IntPtr controller, RenderContentKind kind, Usage usage, int heigth = 0, int width = 0, bool bIncludeAssignBy = false)
      : this(kind)
    {
      m_viewmodel = new NewContentCtrlViewModel(controller, usage);
      m_viewmodel.Kind = m_kind;
      m_thumbview.ViewModel = ViewModel;
      m_thumbview.IncludeAssignBy = bIncludeAssignBy;
      if (heigth != 0)
        m_thumb_height = heigth;
      if (width != 0)
        m_thumb_width = width;

      ViewModel.ThumbHeight = m_thumb_height;
      ViewModel.ThumbWidth = m_thumb_width;
      ViewModel.DropDownThumbHeight = m_thumb_height;
      ViewModel.DropDownThumbWidth = m_thumb_width;

      m_single_content_thumbsize.Height = m_thumb_height;
      m_single_content_thumbsize.Width = m_thumb_width;
      m_thumbview.ThumbnailSize = new Eto.Drawing.Size(m_thumb_width, m_thumb_height);
      Height = m_thumb_height;
      HookListeners();
      m_thumbview.CreateUI();
    }

    /// <summary>
    /// Creates a new content control for the given kind and document
    /// </summary>
    public NewContentCtrl(RenderContentKind kind, RhinoDoc doc, int height = 0, int width = 0, bool bIncludeAssignBy = false)
      : this(kind)
    {
      // Builds the view model from the kind and the document; the sizing and hooking steps match
      // the other two constructors.
      m_viewmodel = new NewContentCtrlViewModel(kind, doc);
      m_viewmodel.Kind = m_kind;
      m_thumbview.ViewModel = ViewModel;
      m_thumbview.IncludeAssignBy = bIncludeAssignBy;
      if (height != 0)
        m_thumb_height = height;
      if (width != 0)
        m_thumb_width = width;
      ViewModel.ThumbHeight = m_thumb_height;
      ViewModel.ThumbWidth = m_thumb_width;
      ViewModel.DropDownThumbHeight = m_thumb_height;
      ViewModel.DropDownThumbWidth = m_thumb_width;

      m_single_content_thumbsize.Height = m_thumb_height;
      m_single_content_thumbsize.Width = m_thumb_width;
      m_thumbview.ThumbnailSize = new Eto.Drawing.Size(m_thumb_width, m_thumb_height);
      Height = m_thumb_height;
      HookListeners();
      m_thumbview.CreateUI();
    }
    #endregion

    #region Methods
    /// <summary>
    /// Subscribes only when not yet hooked and the control is loaded. On macOS it also follows
    /// changes to the parent window's logical pixel size, so that previews can be re-rendered at
    /// the new screen scale.
    /// </summary>
    void HookListeners()
    {
      if (m_hook == false && Loaded == true)
      {
        ViewModel.PropertyChanged += ViewModelChanged;
        ViewModel.DropDownChanged += ViewModelChanged;
        if (HostUtils.RunningOnOSX && ParentWindow != null)
          ParentWindow.LogicalPixelSizeChanged += OnLogicalPixelSizeChanged;
        m_hook = true;
      }
    }

    /// <summary>
    /// Reverses HookListeners and uses the same platform and parent window tests, so the same
    /// handlers are removed that were added.
    /// </summary>
    void UnHookListeners()
    {
      if (m_hook == true)
      {
        ViewModel.PropertyChanged -= ViewModelChanged;
        ViewModel.DropDownChanged -= ViewModelChanged;
        if (HostUtils.RunningOnOSX && ParentWindow != null)
          ParentWindow.LogicalPixelSizeChanged -= OnLogicalPixelSizeChanged;
        m_hook = false;
      }
    }

    /// <summary>
    /// Passes through to the view model's own listener hooks; this is separate from this panel's
    /// subscription to the view model.
    /// </summary>
    public void HookViewModel()
    {
      m_viewmodel.HookListeners();
    }
    public void UnHookViewModel()
    {
      m_viewmodel.UnHookListeners();
    }

    /// <summary>
    /// Skips the refresh when the view has no visible area, such as a collapsed section, unless
    /// force is true.
    /// </summary>
    public void DisplayData(bool force = false)
    {
      var rect = m_thumbview.GetVisibleRect();
      if (!force && rect == Eto.Drawing.Rectangle.Empty)
        return;

      m_viewmodel.DisplayData();
    }

    // Calculate the dropdown list view height by row counts
    public void CalculateAndSetDropDownListSize()
    {
      if (m_thumbview != null)
        m_thumbview.CalculateAndSetDropDownListSize();
    }

    /// <summary>
    /// Only the view model's value counts for GetAssignBy and for the collection choice in
    /// SetCollection.
    /// </summary>
    public void SetAssignBy(AssignBys assign)
    {
      m_MatSource = assign;
      m_viewmodel.SetAssignBy(m_MatSource);
    }

    public AssignBys GetAssignBy()
    {
      return m_viewmodel.GetAssignBy();
    }

    public void SelectContents(RenderContentCollection collection)
    {
      m_viewmodel.SelectContents(collection);
    }

    /// <summary>
    /// Returns null when no view model has been created.
    /// </summary>
    public RenderContentCollection GetSelection()
    {
      if (m_viewmodel != null)
        return m_viewmodel.GetSelection();

      return null;
    }

    public void CloseDropDown()
    {
      if (m_thumbview == null)
        return;

      m_thumbview.CloseDropDown();
    }

    public void EditContent(RenderContent content)
    {
      EditFloating();
    }

    /// <summary>
    /// Duplicate current selection, only one material can be selected to perform the command.
    /// </summary>
    public void NCCCDuplicate()
    {
      // Runs the duplicate task only when the origin factory yields exactly one instance id. With
      // no menu flag set, that is the first item of m_collection, so nothing happens while the
      // collection is empty or unloaded.
      TaskManager task_mgr = new TaskManager();

      UICommand task_cmd = task_mgr.Find(RdkUUIDs.uuidTaskDuplicate);
      if (task_cmd == null)
        return;

      MenuTaskOriginFactory factory = NewTaskOriginFactory(true);
      if (factory.GetInstanceIdArray().Count() != 1)
        return;

      UICommandOrigin origin = factory.Origin();
      if (origin == null)
        return;

      task_cmd.UserExecute(origin);
      // Keeps the origin reachable until UserExecute has returned, since the native task may still
      // use it.
      GC.KeepAlive(origin);
    }

    /// <summary>
    /// Opens the floating editor task for the single content chosen by NewTaskOriginFactory, with
    /// this panel's parent window as the native owner. It returns quietly when the task is not
    /// found, when there is not exactly one id, or when the factory gives no origin.
    /// </summary>
    public void EditFloating()
    {
      TaskManager task_mgr = new TaskManager();

      UICommand task_cmd = task_mgr.Find(RdkUUIDs.uuidTaskFloatingEditor);
      if (task_cmd == null)
        return;

      MenuTaskOriginFactory factory = NewTaskOriginFactory(true);
      if (factory.GetInstanceIdArray().Count() != 1)
        return;

      UICommandOrigin origin = factory.Origin();
      if (origin == null)
        return;

      origin.ParentWindow = ParentWindow.NativeHandle;

      task_cmd.UserExecute(origin);
      GC.KeepAlive(origin);
    }
    #endregion
    #region EventHandling

    void OnDropDownItemSelection(object sender, SelectionEventArgs e)
    {
      RenderContentCollection collection = null;
      RenderContent content = null;

      if (ViewModel == null)
        return;

      // When the item is selected from dropdown list, the selection is not synchronized.
      // We should set the AssignBy mode to local.
      ViewModel.SetAssignBy(AssignBys.Local);

      // Only the first content of the event's collection is used. If it is null, an empty
      // collection is selected, which clears the selection.
      collection = new RenderContentCollection();
      content = e.Collection.ContentAt(0);
      if (content != null)
        collection.Append(content);

      ViewModel.SelectContents(collection);

      // Tells outside listeners through this panel's own PropertyChanged event, with the name
      // "SelectionChanged".
      OnPropertyChanged("SelectionChanged");
    }

    void DropDownControlClick(object sender, ControlClickEventArgs e)
    {
      if (ViewModel == null)
        return;

      // A right click stores the clicked content as the one-item target, sets the drop-down menu
      // flag and overrides the selection so the list shows the clicked item as selected. On other
      // buttons neither show flag is set, so SetContextMenu attaches the menu to the drop-down
      // list but does not show it.
      if (e.MouseButton == MouseButtons.Alternate)
      {
        RenderContentCollection collection = new RenderContentCollection();
        collection.Append(e.Content);
        m_dropdown_list_contextmenu_collection = collection;
        m_bShowNewContentCtrlDropDownListContextMenu = true;

        ViewModel.SelectContentsSelectionOverride(collection);
        m_thumbview?.DropDownList?.ThumbDropDownList?.UpdateSelection();
      }

      // Clears the main control flag so that SetContextMenu attaches the menu to the drop-down
      // list and not to the main view.
      m_bShowNewContentCtrlContextMenu = false;

      SetContextMenu();
    }

    void ControlClick(object sender, ControlClickEventArgs e)
    {
      if (ViewModel == null)
        return;

      // When the item is selected from assignby mode items, the selection is not change therefore the contextmenu will not show.
      if (m_thumbview.IncludeAssignBy)
      {
        AssignBys assign = GetAssignBy();
        if (assign == AssignBys.FromParentMaterial || assign == AssignBys.FromLayer)
          return;
      }

      m_bShowNewContentCtrlContextMenu = true;

      SetContextMenu();
    }

    /// <summary>
    /// Builds a new menu from the task collection each time. Tasks whose SubMenu is OnExistingMenu
    /// go into a "Thumbnails" submenu, and tasks with SubMenu Off go at the top level. Every insert
    /// is at index 0, so later tasks land above earlier ones: tasks A then B give B over A.
    /// </summary>
    void SetContextMenu()
    {
      ContextMenu menu = new ContextMenu();
      UICommandOrigin origin = null;
      // The main context flag picks the main view as host; otherwise the drop-down list hosts the
      // menu.
      if (m_bShowNewContentCtrlContextMenu)
        m_thumbview.ContextMenu = menu;
      else
        m_thumbview.DropDownList.ContextMenu = menu;

      bool bOnItem = true;
      RenderContentKind kind = m_kind;
      MenuTaskOriginFactory factory = NewTaskOriginFactory(bOnItem);
      MenuTaskCollection menu_task_collection = new MenuTaskCollection();

      origin = factory.Origin();
      menu_task_collection.Build(origin, bOnItem);

      Eto.Forms.ButtonMenuItem submenu = new Eto.Forms.ButtonMenuItem { Text = Localization.LocalizeString("Thumbnails", 568) };

      for (int i = 0; i < menu_task_collection.Count(); i++)
      {
        UICommand task = menu_task_collection.Task(i);
        UICommandSeparator uiSeparator = task.MenuSeparators();

        UICommandSubMenus uiSubMenu = task.SubMenu();
        if (uiSubMenu == UICommandSubMenus.OnExistingMenu)
        {
          // Because the insert is at index 0, a Left separator added here ends up below the item
          // inserted next, and a Right separator ends up above it.
          if (uiSeparator == UICommandSeparator.Left || uiSeparator == UICommandSeparator.Both)
            submenu.Items.AddSeparator(0);

          submenu.Items.Add(new ContextMenuCommand(task.Id(), bOnItem, task.MenuString(origin, kind), kind, task.IconOut(kind, 32, 32), task.IconIn(kind, 32, 32), task.IsEnabled(origin), this, false), 0);

          if (uiSeparator == UICommandSeparator.Right || uiSeparator == UICommandSeparator.Both)
            submenu.Items.AddSeparator(0);
        }

        if (uiSubMenu == UICommandSubMenus.Off)
        {
          if (uiSeparator == UICommandSeparator.Left || uiSeparator == UICommandSeparator.Both)
            menu.Items.AddSeparator(0);

          menu.Items.Add(new ContextMenuCommand(task.Id(), bOnItem, task.MenuString(origin, kind), kind, task.IconOut(kind, 32, 32), task.IconIn(kind, 32, 32), task.IsEnabled(origin), this, false), 0);

          if (uiSeparator == UICommandSeparator.Right || uiSeparator == UICommandSeparator.Both)
            menu.Items.AddSeparator(0);
        }
      }
      // Added after the loop, so the submenu is the last entry, under all top-level tasks.
      menu.Items.Add(submenu);

      GC.KeepAlive(origin);
      // The factory has already produced the origin, which the menu items used while being built,
      // so it is disposed before the menu is shown.
      factory.Dispose();

      if (m_bShowNewContentCtrlContextMenu)
      {
        m_thumbview.ContextMenu.Closed += OnContextMenuClosed;
        m_thumbview.ContextMenu.Show(m_thumbview);
      }
      else if (m_bShowNewContentCtrlDropDownListContextMenu)
      {
        m_thumbview.DropDownList.ContextMenu.Closed += OnContextMenuClosed;
        m_thumbview.DropDownList.ContextMenu.Show(m_thumbview);
      }
      // All flags are cleared after Show so that later origin and context lookups fall back to the
      // default branch.
      m_bShowNewContentCtrlContextMenu = false;
      m_bShowNewContentCtrlAddButtonMenu = false;
      m_bShowNewContentCtrlDropDownListContextMenu = false;
    }
    void AddItemClick(object sender, AddItemEventArgs e)
    {
      if (ViewModel == null)
        return;

      // Sets the add-button flag before the menu is built so that NewTaskOriginFactory and
      // GetUserControl see it.
      m_bShowNewContentCtrlAddButtonMenu = true;

      AddButtonMenu(e.Kind);
    }

    void DropDownShown(object sender, DropDownEventArgs e)
    {
      if (ViewModel == null)
        return;

      if (OnDropDownShown != null)
        OnDropDownShown(sender, e);
    }

    void AssignByClick(object sender, AssignByEventArgs e)
    {
      if (ViewModel == null)
        return;

      if (OnAssignByClick != null)
        OnAssignByClick(sender, e);
    }

    void EditClick(object sender, EventArgs e)
    {
      if (ViewModel == null)
        return;

      if (OnEditClick != null)
        OnEditClick(sender, e);
    }

    /// <summary>
    /// Builds the add-button menu in two blocks. The first holds the top-level tasks for a
    /// new-content origin of the given kind. After a separator comes one entry for each id from
    /// TaskTypeListBuilder, and an id that has no matching task becomes a separator. Items go in at
    /// index 0, so the typed block ends up above the first block. These commands are created with
    /// their last argument true, the context menu ones with false.
    /// </summary>
    private void AddButtonMenu(RenderContentKind kind)
    {
      ContextMenu menu = new ContextMenu();
      UICommandOrigin origin = null;

      m_thumbview.ContextMenu = menu;

      bool bOnItem = true;
      RenderContentKind _kind = kind;
      MenuTaskOriginFactory factory = NewTaskOriginFactory(bOnItem);
      MenuTaskCollection menu_task_collection = new MenuTaskCollection();

      origin = factory.NewButtonTaskOrigin(_kind, false);
      menu_task_collection.Build(origin, bOnItem);

      for (int i = 0; i < menu_task_collection.Count(); i++)
      {
        UICommand task = menu_task_collection.Task(i);
        UICommandSeparator uiSeparator = task.MenuSeparators();

        UICommandSubMenus uiSubMenu = task.SubMenu();
        if (uiSubMenu == UICommandSubMenus.Off)
        {
          if (uiSeparator == UICommandSeparator.Left || uiSeparator == UICommandSeparator.Both)
            menu.Items.AddSeparator(0);

          menu.Items.Add(new ContextMenuCommand(task.Id(), bOnItem, task.MenuString(origin, _kind), _kind, task.IconOut(_kind, 32, 32), task.IconIn(_kind, 32, 32), task.IsEnabled(origin), this, true), 0);

          if (uiSeparator == UICommandSeparator.Right || uiSeparator == UICommandSeparator.Both)
            menu.Items.AddSeparator(0);
        }
      }

      InstanceIdArray ids = new InstanceIdArray();
      // Fills ids for the kind; the collection passed in is empty.
      TaskTypeListBuilder list_builder = new TaskTypeListBuilder(ids, _kind);
      RenderContentCollection select = new RenderContentCollection();
      list_builder.Build(select);

      menu.Items.AddSeparator(0);

      for (int i = 0; i < ids.Count(); i++)
      {
        UICommand utask = menu_task_collection.Find(ids.At(i));
        if (utask != null)
          menu.Items.Add(new ContextMenuCommand(utask.Id(), bOnItem, utask.MenuString(origin, _kind), _kind, utask.IconOut(_kind, 32, 32), utask.IconIn(_kind, 32, 32), utask.IsEnabled(origin), this, true), 0);
        else
          menu.Items.AddSeparator(0);
      }

      uint more = 1;
      UnsafeNativeMethods.CRhRdkTask_RhRdkSetFlagsForMoreTypes(more);

      GC.KeepAlive(origin);
      factory.Dispose();

      m_thumbview.ContextMenu.Closed += OnContextMenuClosed;
      m_thumbview.ContextMenu.Show(m_thumbview);

      m_bShowNewContentCtrlContextMenu = false;
      m_bShowNewContentCtrlAddButtonMenu = false;
      m_bShowNewContentCtrlDropDownListContextMenu = false;
    }

    /// <summary>
    /// Detaches itself and clears the main view's context menu, so the next click builds a new
    /// menu. It acts only when the main view still has a menu.
    /// </summary>
    void OnContextMenuClosed(object sender, EventArgs e)
    {
      if (m_thumbview.ContextMenu != null)
      {
        m_bShowNewContentCtrlContextMenu = false;
        m_bShowNewContentCtrlAddButtonMenu = false;
        m_bShowNewContentCtrlDropDownListContextMenu = false;

        m_thumbview.ContextMenu.Closed -= OnContextMenuClosed;
        m_thumbview.ContextMenu = null;
      }
    }

    /// <summary>
    /// Picks the instance ids the menu acts on: the first item of m_collection for the main and
    /// add-button menus and for the default case, or every content stored by a drop-down right
    /// click. With m_collection holding three items, only the first id is used, so the duplicate
    /// and edit tasks see exactly one id.
    /// </summary>
    public MenuTaskOriginFactory NewTaskOriginFactory(bool bOnItem)
    {
      MenuTaskOriginFactory factory = new MenuTaskOriginFactory();

      factory.UserControl = GetUserControl();
      factory.OnItem = bOnItem;

      InstanceIdArray instance_id_array = new InstanceIdArray();

      if (m_bShowNewContentCtrlContextMenu || m_bShowNewContentCtrlAddButtonMenu)
      {
        if (m_collection != null && m_collection.Count > 0)
          instance_id_array.Append(m_collection[0].Id);
      }
      else if (m_bShowNewContentCtrlDropDownListContextMenu)
      {
        foreach (RenderContent content in m_dropdown_list_contextmenu_collection)
          instance_id_array.Append(content.Id);
      }
      else
      {
        if (m_collection != null && m_collection.Count > 0)
          instance_id_array.Append(m_collection[0].Id);
      }

      factory.SetInstanceIdArray(instance_id_array);
      // The native task layer needs the view model's controller pointer to find the editor's
      // context for these ids.
      factory.SetController(m_viewmodel.CppPointer);

      return factory;
    }

    /// <summary>
    /// The drop-down menu runs in the scroll-box context; every other case, including no flag at
    /// all, uses the editor user control context.
    /// </summary>
    RenderUICommandContext GetUserControl()
    {
      if (m_bShowNewContentCtrlContextMenu || m_bShowNewContentCtrlAddButtonMenu)
        return RenderUICommandContext.EditorUserControl;
      else if (m_bShowNewContentCtrlDropDownListContextMenu)
        return RenderUICommandContext.EditorUserControlScrollBox;

      return RenderUICommandContext.EditorUserControl;
    }

    void OnItemEdit(object sender, NewItemEditArgs e)
    {
      // The floating editor opens first, then OnEditClick is raised with this panel as the sender
      // instead of the view.
      EditContent(e.Item.InternalThumbData.Content);
      EditClick(this, new EventArgs());
    }

    void ItemImageDrag(object sender, NewItemDragEventArgs e)
    { 
      // Down stores the start point. Each Drag step rotates the preview by the movement since the
      // previous step, and Up saves the metadata and restores the default preview.
      if (e.Type == ItemDragType.Down)
      {
        m_ptMouse = e.Point;
        m_reset_preview_request = true;
      }
      if (e.Type == ItemDragType.Drag)
      {
        RenderContent content = e.Item.InternalThumbData.Content;
        PreviewAppearance appearance = e.Item.InternalThumbData.PreviewAppearance;
        if (m_reset_preview_request)
        {
          m_reset_preview_request = false;
          ViewModel.ResetPreviewRequest(e.Item.InternalThumbData); // Keeps angle deltas small for big materials
        }

        // At 0.05 radians per pixel, a move of 20 pixels to the right adds 1.0 radian to the X
        // rotation before it is wrapped.
        double xmove = (e.Point.X - m_ptMouse.X) * 0.05; // Screen pixels to radians
        double xang = appearance.RotationX() + xmove;
        appearance.SetRotationX(ClampAngle(xang));
        double ymove = (e.Point.Y - m_ptMouse.Y) * 0.05; // Screen pixels to radians
        double yang = appearance.RotationY() + ymove;
        appearance.SetRotationY(ClampAngle(yang));

        Result ret = Result.Nothing;
        // Renders a quick preview at the view model's thumbnail size; the image replaces the item
        // only when the render reports Success, otherwise the old image stays.
        Eto.Drawing.Bitmap image = ViewModel.GenerateQuickContentPreview(content, true, appearance, SceneServerDataUsage.AutoDetectUsage, 1, ref ret, ViewModel.ThumbWidth, ViewModel.ThumbHeight).ToEto();
        if (ret == Result.Success)
        {
          e.Item.Image = image;
          m_thumbview.Invalidate();
        }

        m_ptMouse = e.Point; // Only incremental motions for more consistent feel regardless of starting angle
      }
      if (e.Type == ItemDragType.Up)
      {
        ViewModel.SaveMetaData(e.Item.InternalThumbData);
        // Put back at default angle.
        ViewModel.CreatePreviewImage(e.Item.InternalThumbData);
      }
    }
    /// <summary>
    /// Wraps an angle into 0 to 2π by whole turns: -0.5 becomes about 5.783 and 7.0 becomes about
    /// 0.717. Exactly 2π is left unchanged because only values above it are reduced.
    /// </summary>
    double ClampAngle(double dAngle)
    {
      const double TAU = 2.0 * Math.PI;
      while (dAngle < 0.0)
        dAngle += TAU;
      while (dAngle > TAU)
        dAngle -= TAU;
      return dAngle;
    }
    #endregion

    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);

      // Hooks first so that later view model changes are seen, then applies the preview settings
      // before picking the collection so the view draws it with the right mode and size.
      if (ViewModel != null)
      {
        HookListeners();
        SetSingleContentPreviewSettings();

        SetCollection();

        m_collection = ViewModel.Collection;
        m_thumbview.SetDropDownCollection(ViewModel.DropDownCollection);
      }
    }

    protected override void OnUnLoad(EventArgs e)
    {
      base.OnUnLoad(e);
      UnHookListeners();
    }

    protected override void OnGotFocus(EventArgs e)
    {
      base.OnGotFocus(e);
    }

    /// <summary>
    /// Uses a screen scale of 1.0 when there is no parent window.
    /// </summary>
    protected override void OnLoadComplete(EventArgs e)
    {
      base.OnLoadComplete(e);
      if (ViewModel != null)
        ViewModel.ScreenScale = ParentWindow?.LogicalPixelSize ?? 1.0f;

      Invalidate();
    }

    protected override void OnSizeChanged(EventArgs e)
    {
    }

    void SetThumbSize()
    {
    }


    /// <summary>
    /// Copies the view model's display mode, size, label and unit options and the single-content
    /// thumbnail size into the view.
    /// </summary>
    private void SetSingleContentPreviewSettings()
    {
      ContentSettings settings = new ContentSettings
      {
        Mode = ViewModel.Mode,
        Size = ViewModel.Size,
        ThumbSize = new Eto.Drawing.Size(m_single_content_thumbsize.Width, m_single_content_thumbsize.Height),
        ShowLabels = ViewModel.ShowLabels,
        ShowUnits = ViewModel.ShowUnits
      };

      m_thumbview.SetPreviewSettings(settings);
    }

    public void ViewModelActivated()
    {
      if (ViewModel == null)
        return;

      HookListeners();
    }

    /// <summary>
    /// Each property name is tested on its own, so one event runs only its matching branch; unknown
    /// names are ignored.
    /// </summary>
    void ViewModelChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName.Equals("Collection"))
      {
        // Like OnLoad, it refreshes the settings and collection, caches the collection for the
        // menu helpers, and then raises "ContentChanged" to outside listeners.
        SetSingleContentPreviewSettings();
        SetCollection();
        m_collection = ViewModel.Collection;
        OnPropertyChanged("ContentChanged");
      }

      if (e.PropertyName.Equals("DropDownCollection"))
      {
        m_thumbview.SetDropDownCollection(ViewModel.DropDownCollection);
      }

      if (e.PropertyName.Equals("Selection"))
      {
        SetSingleContentPreviewSettings();
        SetCollection();
      }

      if (e.PropertyName.Equals("UpdateContent"))
        m_thumbview.UpdateThumbnail(ViewModel.UpdateContent);

      if (e.PropertyName.Equals("AssignBy"))
      {
        SetCollection();
      }

      if (e.PropertyName.Equals("PreviewInternalThumbData"))
      {
        // Preview updates are dropped while the content is inherited from the parent material or
        // the layer, since the view then shows the inherited collection.
        AssignBys assign = ViewModel.GetAssignBy();
        if (assign != AssignBys.FromLayer && assign != AssignBys.FromParentMaterial)
          m_thumbview.UpdatePreview(ViewModel.PreviewInternalThumbData);
      }
      if (e.PropertyName.Equals("RecreateDropDown"))
        m_thumbview.ReCreateDropDownList();

      if (e.PropertyName.Equals("DropDownPreviewInternalThumbData"))
      {
        m_thumbview.UpdateDropDownPreview(ViewModel.DropDownPreviewInternalThumbData);
      }
    }

    /// <summary>
    /// Only hooked on macOS. When reading the parent window throws, the scale falls back to 1.0.
    /// </summary>
    private void OnLogicalPixelSizeChanged(object sender, EventArgs e)
    {
      try // ParentWindow may have been disposed if using floating editor.
      {
        if (ViewModel != null)
          ViewModel.ScreenScale = ParentWindow?.LogicalPixelSize ?? 1.0f;
      }
      catch
      {
        ViewModel.ScreenScale = 1.0f;
      }
    }
    /// <summary>
    /// Parent-material and layer assignment show the matching inherited collection; ByContent,
    /// Local and any other mode show the view model's own collection.
    /// </summary>
    void SetCollection()
    {
      AssignBys assign = ViewModel.GetAssignBy();
      if (assign == AssignBys.ByContent)
        m_thumbview.Collection = ViewModel.Collection;
      else if (assign == AssignBys.Local)
        m_thumbview.Collection = ViewModel.Collection;
      else if (assign == AssignBys.FromParentMaterial)
        m_thumbview.Collection = ViewModel.AssignByParentCollection;
      else if (assign == AssignBys.FromLayer)
        m_thumbview.Collection = ViewModel.AssignByLayerCollection;
      else
        m_thumbview.Collection = ViewModel.Collection;
    }
    /// <summary>
    /// Callers pass explicit names such as "SelectionChanged" and "ContentChanged", so the
    /// caller-name default is not used by this class.
    /// </summary>
    protected void OnPropertyChanged([CallerMemberName] string memberName = null)
    {
      if (PropertyChanged != null)
        PropertyChanged(this, new PropertyChangedEventArgs(memberName));
    }

    /// <summary>
    /// Runs once, then disposes the base panel.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      // The bDisposed guard makes repeat calls do nothing. Listeners are removed before the view
      // model is disposed, so its events cannot reach this panel while it is torn down.
      if (!bDisposed)
      {
        UnHookListeners();

        m_viewmodel.Dispose();
        m_thumbview.Dispose();
        bDisposed = true;
        base.Dispose(disposing);
      }
    }
  }
}
