/*
 * Shows a modal dialog for choosing render content, either by type on a "Start from scratch" tab
 * (NewPage) or from contents already in the document on a "Start from existing" tab
 * (ExistingPage). Flag bits in Flags decide which tabs are built. Only the existing tab gets a
 * thumbnail view model, and a native back end is bound to that view model. When the dialog closes
 * with a true Result, OnClosing records one outcome (New, Import, Copy, Instance or Reference) and
 * collects the chosen ids, which GetResults later hands to the caller. Context menus on the
 * existing page are built from MenuTaskCollection tasks, and each picked command comes back
 * through OnMenuCommandExecuted.
 */
using System;
using System.Collections.Generic;
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;
using Rhino.Render.UICommands;
using Rhino.Render;
using Rhino.Render.DataSources;
using Rhino;
using RDK.Controls.ThumbnailUI;
using Rhino.Runtime;
using RDK.DataSources;
using Rhino.UI.Controls;

#pragma warning disable 1591, 618
namespace RDK.Panels.ContentNewExistingBrowser
{
  using RenderContent = Rhino.Render.RenderContent;
  /// <summary>
  /// A RDK content browser to select contents from a blank state (New) or predefined scene content (Existing).
  /// </summary>
  internal class ContentNewExistingBrowser : RdkDialog, IContentBrowser
  {
    #region fields

    /// <summary>
    /// When this bit is set in Flags, NewPage and its tab are not created, so m_new_page stays null
    /// and the quick and import buttons are never wired.
    /// </summary>
    private const uint NoFromScratchFlag = 1u;

    /// <summary>
    /// When this bit is set, the existing page, its view model and the native back end are never
    /// created.
    /// </summary>
    private const uint NoAlreadyInDocFlag = 2u;

    /// <summary>
    /// Bit passed to ExistingPage as its show_position argument.
    /// </summary>
    private const uint AlwaysShowPositionFlag = 32u;

    private NewPage m_new_page;

    private ExistingPage m_existing_page;

    private MyTabControl m_tab_control;

    private TabPage m_new_page_tab;

    private TabPage m_existing_page_tab;

    private readonly IntPtr m_rdk_doc;

    private readonly string m_childslotname;

    /// <summary>
    /// Collects the ids the caller receives: a quick button's TypeId, the new page's selected
    /// types, or the existing page's selection, depending on how the dialog closed.
    /// </summary>
    private readonly InstanceIdArray m_selected_array;

    private readonly RenderContent m_parent;

    /// <summary>
    /// Indicate browser result is according to import button was clicked
    /// </summary>
    bool m_is_import_button;

    /// <summary>
    /// Indicate browser result is according to new start button was clicked
    /// </summary>
    bool m_is_quick_button;

    readonly List<string> m_list_categories;

    readonly List<Guid> m_list_types;

    readonly string m_preset_category;

    RdkThumbnaillistViewModel m_existing_page_view_model;

    Rhino.Render.DataSources.RdkBackEnd m_back_end;

    ImageButton m_help_button;

    Results m_result;

    RDK.DataSources.MenuTaskOriginFactory m_task_origin_factory;
    #endregion fields

    #region public accessors

    /// <summary>
    /// Read-only contents browser flags
    /// </summary>
    public uint Flags { get; }

    /// <summary>
    /// Read-only list of allowed content kinds
    /// </summary>
    public RenderContentKindList KindList { get; }

    /// <summary>
    /// Currently selected content types from UUIDs which is std::vector<UUID> in SDK
    /// </summary>
    public List<Guid> UuidSelectedContentType { get; }
    #endregion

    /// <summary>
    /// Constructor in the Eto way, to create a browser as a modal dialog
    /// </summary>
    /// <param name="parms"></param>
    public ContentNewExistingBrowser(ContentNewExistingBrowserParams parms)
      : base()
    {
      m_rdk_doc = parms.RdkDocument();
      m_parent = parms.ParentContent();
      m_childslotname = parms.ChildSlotName();

      // These start empty and are handed to NewPage in InitializeControls, which has to run
      // afterwards.
      m_list_categories = new List<string>();
      m_list_types = new List<Guid>();
      m_preset_category = string.Empty;

      Flags = parms.CcbuFlags();
      KindList = new RenderContentKindList(parms.AllowedKinds());
      UuidSelectedContentType = new List<Guid> { parms.UuidDefType() };  //should only use the first one. Not sure why the browser supply a list with the type being single
      
      m_selected_array = new InstanceIdArray();

      MinimumSize = new Size(300, 350);
      DefaultSize = new Size(550, 450);

      Size = DefaultSize;
      Title = Localization.LocalizeString("Content Browser", 2174);
      // Only these three kinds get a specific title; any other value of SingleKind keeps the
      // generic "Content Browser" title.
      switch (KindList.SingleKind())
      {
        case RenderContentKind.Material: Title = Localization.LocalizeString("Material Browser", 2175); break;
        case RenderContentKind.Environment: Title = Localization.LocalizeString("Environment Browser", 2176); break;
        case RenderContentKind.Texture: Title = Localization.LocalizeString("Texture Browser", 2177); break;
      }
      WindowState = WindowState.Normal;
      Resizable = true;
      Result = false;
      // Order matters: the pages must exist before the layout places them, the back end attaches
      // the view model to m_existing_page, and EnableDisableControls reads DefaultButton and the
      // pages.
      InitializeControls();
      InitializeLayout();
      InitializeBackEnd();
      EnableDisableControls();

    }
    void SetUpExistingPage()
    {
      Guid id = Rhino.UI.Controls.DataSource.ProviderIds.ContentSelectionForPreview;
      m_existing_page_view_model = new RdkThumbnaillistViewModel(id);
      m_existing_page_view_model.ContentBrowser = this;
      m_existing_page.ViewModel = m_existing_page_view_model;
      m_existing_page.Kind = KindList.SingleKind();
    }
    /// <summary>
    /// Skipped when NoAlreadyInDocFlag is set, leaving m_back_end and m_existing_page_view_model
    /// null.
    /// </summary>
    void InitializeBackEnd()
    {
      if ((Flags & NoAlreadyInDocFlag) == 0)
      {
        SetUpExistingPage();

        // The back end gets the document, the allowed kinds and the view model's native pointer,
        // and only then is the page told its view model is active.
        IntPtr pBackEnd = UnsafeNativeMethods.RdkInitializeContentNewExistingBrowserBackEnd_Eto(m_rdk_doc, KindList.CppPointer, m_existing_page_view_model.CppPointer);
        m_back_end = new Rhino.Render.DataSources.RdkBackEnd(pBackEnd);

        m_existing_page.ViewModelActivated();
      }
    }

    void InitializeControls()
    {
      // The tab control starts at the dialog's current size, which is the 550x450 default set in
      // the constructor.
      m_tab_control = new MyTabControl(this) { TabPosition = DockPosition.Top, Size = Size, Scrollable = false };
      m_new_page_tab = new TabPage { Text = Localization.LocalizeString("Start from scratch", 832) };
      m_existing_page_tab = new TabPage { Text = Localization.LocalizeString("Start from existing", 833) };

      if ((Flags & NoFromScratchFlag) == 0)
      {
        m_new_page = new NewPage(this, m_preset_category, m_list_categories, m_list_types);
        m_new_page_tab.Content = m_new_page;
        m_tab_control.Pages.Add(m_new_page_tab);
      }

      if ((Flags & NoAlreadyInDocFlag) == 0)
      {
        bool show_position = (Flags & AlwaysShowPositionFlag) != 0;
        m_existing_page = new ExistingPage(this, show_position);
        m_existing_page_tab.Content = m_existing_page;
        m_tab_control.Pages.Add(m_existing_page_tab);
      }

      Button ok_button = new Button();
      // The label reads OK on Windows and Apply elsewhere, and in both cases the button closes
      // with a true result.
      ok_button.Text = Rhino.Runtime.HostUtils.RunningOnWindows ? Localization.LocalizeString("OK", 834) : Localization.LocalizeString("Apply", 835);
      this.DefaultButton = ok_button;
      DefaultButton.Click += (sender, e) => Close(true);

      Button cancel_button = new Button();
      cancel_button.Text = Localization.LocalizeString("Cancel", 836);
      AbortButton = cancel_button;
      AbortButton.Click += (s, e) => Close(false);

      m_help_button = new ImageButton() { Image = RhinoEtoApp.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_namedItemHelpSvg, new Size(16, 16)) };
      m_help_button.Click += OnHelpClicked;
    }

    void InitializeLayout()
    {
      TableLayout mact_layout = new TableLayout();
      mact_layout.Spacing = new Size(10, 10);
      mact_layout.Rows.Add
        (
         // On Eto.Mac the help button should be at the left-bottom corner
          Rhino.Runtime.HostUtils.RunningOnOSX ? new TableRow(new TableCell(m_help_button, false), null, new TableCell(AbortButton, false), new TableCell(DefaultButton, false))
         // On Windows the help button should be at the right-bottom corner
                                     : new TableRow(null, new TableCell(DefaultButton, false), new TableCell(AbortButton, false), new TableCell(m_help_button, false))
        );

      TableRow browser_row = new TableRow(m_tab_control) { ScaleHeight = true };
      TableRow bottom_row = new TableRow(mact_layout) { ScaleHeight = false }; 
      TableLayout actual_control = new TableLayout
      {
        Padding = new Padding(10),
        Spacing = new Size(10, 10),
        Rows = { browser_row, bottom_row }
      };

      // Content of the dialog
      Content = actual_control;

      // The import and quick buttons belong to NewPage, so they are wired only when that page was
      // built.
      if (m_new_page != null)
      {
        m_new_page.ImportButton.Click += OnImportClicked;
        foreach (NewPage.QuickButton button in m_new_page.QuickButtons)
          button.Click += OnQuickButtonClicked;
      }
    }

    /// <summary>
    /// The flag must be set before Close, because OnClosing checks it to report Results.Import.
    /// </summary>
    void OnImportClicked(object sender, EventArgs e)
    {
      m_is_import_button = true;
      Result = true;
      Close();
    }

    void OnQuickButtonClicked(object sender, EventArgs e)
    {
      // A quick button stores its type id at once. OnClosing then reports Results.New without
      // reading the new page's selection.
      var btn = sender as NewPage.QuickButton;
      if (btn != null)
      {
        m_selected_array.Append(btn.TypeId);
        m_is_quick_button = true;
        Result = true;
        Close();
      }
    }

    void OnHelpClicked(object sender, EventArgs e)
    {
      switch (KindList.SingleKind())
      {
        case RenderContentKind.Material: RhinoHelp.Show("information/contenttypebrowser_materials.htm"); break;
        case RenderContentKind.Environment: RhinoHelp.Show("information/contenttypebrowser_environments.htm"); break;
        case RenderContentKind.Texture: RhinoHelp.Show("information/contenttypebrowser_textures.htm"); break;
      }
    }

    /// <summary>
    /// A parent content's slot rule takes precedence over the kind list. Without a parent, only the
    /// factory's kind is checked against KindList.
    /// </summary>
    public bool FactoryCanBeListed(ContentFactory factory)
    {
      if (factory == null) return false;

      // If a parent content and a child slotname have been set (only in childslot/texture map context),
      // also check that the child content type can be plugged into that childslot.
      if (m_parent != null) return m_parent.IsFactoryProductAcceptableAsChild(factory, m_childslotname);

      // Otherwise, just check that puglin belongs to the list of allowed content kinds
      return KindList.Contains(factory.Kind());
    }

    /// <summary>
    /// Each reference is set to null after disposal, so a second call does nothing; Dispose calls
    /// this on every path.
    /// </summary>
    public void DisposeBackEnd()
    {
      if (m_back_end != null)
      {
        m_back_end.Dispose();
        m_back_end = null;
      }
      if (m_existing_page_view_model != null)
      {
        m_existing_page_view_model.Dispose();
        m_existing_page_view_model = null;
      }
    }

    /// <summary>
    /// Nothing is recorded unless Result is true. The checks run in priority order: quick button,
    /// then import, then the new tab, then the existing tab. For example, with NoFromScratchFlag
    /// set, index 0 is the existing tab, so the flag test sends control to the existing branch.
    /// </summary>
    protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
    {
      base.OnClosing(e);

      if (Result)
      {
      if (m_is_quick_button)
        m_result = Results.New;
      else
      if (m_is_import_button)
        m_result = Results.Import;
      else
      if (m_tab_control.SelectedIndex == 0 && (Flags & NoFromScratchFlag) == 0)
      {          
        var collection = m_new_page.GetSelectedTypes();
        m_result = Results.New;
        foreach (Guid id in collection)
          m_selected_array.Append(id);
      }
      else
      {
        var collection = m_existing_page.Selected();
        // Copy wins over Instance; if neither is set, the result is Reference.
        if (m_existing_page.Copy)
          m_result = Results.Copy;
        else if (m_existing_page.Instance)
          m_result = Results.Instance;
        else
          m_result = Results.Reference;

        foreach (Guid id in collection)
          m_selected_array.Append(id);
      }
      }
    }

    /// <summary>
    /// The pages are disposed only on an explicit Dispose, but DisposeBackEnd runs in both the
    /// disposing and finalizing paths.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      base.Dispose(disposing);
      if (disposing)
      {
        m_existing_page?.Dispose();
        m_new_page?.Dispose();
        m_existing_page = null;
        m_new_page = null; 
      }
      DisposeBackEnd();
    }

    protected override void OnSizeChanged(EventArgs e)
    {
      base.OnSizeChanged(e);
    }

    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);
    }

    protected override void OnShown(EventArgs e)
    {
      base.OnShown(e);

      if (Screen != null)
      {
        // Clamps each dimension to 80% of the display bounds. On a 640x480 display, 550x450
        // becomes min(550,512) by min(450,384), which is 512x384.
        Size = Size.Min(Size, Size.Round(Eto.Forms.Screen.DisplayBounds.Size * 0.8f));
      }

      // A zero minimum dimension is replaced by the current size. The constructor sets 300x350, so
      // this only applies if MinimumSize was later changed.
      var min_size = this.MinimumSize;
      if (min_size.Height == 0) min_size.Height = this.Size.Height;
      if (min_size.Width == 0) min_size.Width = this.Size.Width;
      this.MinimumSize = min_size;
    }

    /// <summary>
    /// Appends to the caller's array without clearing it first. If OnClosing never recorded an
    /// outcome because Result was false, m_result keeps its default value.
    /// </summary>
    public Results GetResults(InstanceIdArray contents)
    {
      for (int i = 0; i < m_selected_array.Count(); i++)
        contents.Append(m_selected_array.At(i));

      return m_result;
    }

    /// <summary>
    /// The allowed kinds come from the existing page's view model, so this depends on that page
    /// having been built.
    /// </summary>
    public MenuTaskOriginFactory GetTaskOriginFactory(bool bOnItem, RenderUICommandContext control)
    {
      RenderContentKindList allowed_kinds = new RenderContentKindList();
      allowed_kinds.Add(m_existing_page_view_model.Kind);

      MenuTaskOriginFactory task_origin_factory 
        = new MenuTaskOriginFactory 
        {
          UserControl = control,
          OnItem = bOnItem,
          AllowedKinds = allowed_kinds
        };

      InstanceIdArray selected = new InstanceIdArray();
      // Only the history and rename commands receive the current selection; every other context
      // gets an empty id array.
      if (control == RenderUICommandContext.RENDER_UICOMMAND_ID_CONTENTBROWSEROPTIONSVIEWHISTORYINEXPLORER)
      {
        RenderContentCollection contents = m_existing_page_view_model.SelectedCollection;

        foreach (RenderContent selected_content in contents)
          selected.Append(selected_content.Id);
      }
      if (control == RenderUICommandContext.RENDER_UICOMMAND_ID_CONTENTBROWSEROPTIONSRENAME)
      {
        RenderContentCollection contents = m_existing_page_view_model.SelectedCollection;

        foreach (RenderContent selected_content in contents)
          selected.Append(selected_content.Id);
      }

      task_origin_factory.SetInstanceIdArray(selected);
      task_origin_factory.SetController(m_existing_page_view_model.CppPointer);
      return task_origin_factory;
    }

    /// <summary>
    /// Each task is updated before its menu item is made, and a separator is added above it when
    /// the task asks for one. The factory is kept in m_task_origin_factory because
    /// OnMenuCommandExecuted reuses it after a command is picked.
    /// </summary>
    public void SetContextMenu(bool onItem, RenderUICommandContext control)
    {
      ContextMenu context_menu = new ContextMenu();
      m_task_origin_factory = GetTaskOriginFactory(onItem, control);
      UICommandOrigin origin = m_task_origin_factory.Origin();

      MenuTaskCollection tasks = new MenuTaskCollection();
      tasks.Build(origin, onItem);

      for (int i = 0; i < tasks.Count(); i++)
      {
        UICommand task = tasks.Task(i);
        UICommandSeparator separators;
        using (UICommandUpdate update = new UICommandUpdate(origin)) task.Update(update);

        separators = task.MenuSeparators();
        if (separators == UICommandSeparator.SeparatorAbove || separators == UICommandSeparator.SeparatorAboveAndBelow)
          context_menu.Items.AddSeparator();

        context_menu.Items.Add(new ContextMenuCommand(task, origin, KindList.SingleKind(), this));
      }


      // Keeps origin reachable until every task has used it.
      GC.KeepAlive(origin);

      this.ContextMenu = context_menu;
      this.ContextMenu.Closed += OnContextMenuClosed;
      this.ContextMenu.Show(this);
    }

    /// <summary>
    /// The Choose task just closes with true, so OnClosing records the selection. Any other task is
    /// looked up by id in a collection rebuilt from the stored factory, then executed, and the
    /// factory is disposed afterwards.
    /// </summary>
    internal void OnMenuCommandExecuted(Guid task_id)
    {
      if (task_id == RdkUUIDs.uuidTaskChoose)
      {
        Close(true);
        return;
      }

      m_task_origin_factory.SetController(m_existing_page_view_model.CppPointer);

      MenuTaskCollection tasks = new MenuTaskCollection();

      UICommandOrigin origin = m_task_origin_factory.Origin();
      tasks.Build(origin, false);

      Rhino.Render.UICommands.UICommand task = tasks.Find(task_id);
      if (task != null)
        task.UserExecute(origin);

      GC.KeepAlive(origin);

      m_task_origin_factory.Dispose();
    }


    /// <summary>
    /// On Windows the menu reference is cleared; on other platforms the menu is disposed instead.
    /// </summary>
    public void OnContextMenuClosed(object sender, EventArgs e)
    {
      if (this.ContextMenu != null)
      {
        this.ContextMenu.Closed -= OnContextMenuClosed;
        if (HostUtils.RunningOnWindows)
        {
          this.ContextMenu = null;
        }
        else
        {
          this.ContextMenu.Dispose();
        }
      }
    }

    /// <summary>
    /// When the new page exists and its tab (index 0) is selected, its selection decides whether OK
    /// is enabled. Otherwise the existing page decides.
    /// </summary>
    internal void EnableDisableControls()
    {
      if (m_new_page != null)
      {
        if (m_tab_control.SelectedIndex == 0 && m_new_page != null)
        {
          DefaultButton.Enabled = m_new_page.HasSelection();
          return;
        }
      }

      DefaultButton.Enabled = m_existing_page.HasSelection();
    }

  }

  /// <summary>
  /// A list entry with an editable display name and a fixed key given at construction.
  /// </summary>
  internal class ContentListItem : IListItem
  {
    #region Field
    string m_name;

    readonly string m_uuid;
    #endregion Field

    #region Accesser
    /// <summary>
    /// Gets the text to be displayed for the item
    /// </summary>
    public string Text
    {
      get { return m_name; }
      set { m_name = value; }
    }

    /// <summary>
    /// Gets a key for the item.
    /// </summary>
    public string Key
    {
      get
      {
        return m_uuid;
      }
    }
    #endregion

    #region Constructor
    /// <summary>
    /// Constructor
    /// </summary>
    public ContentListItem(string name, string uuid)
    {
      m_name = name;
      m_uuid = uuid;
    }
    #endregion

  }


#region ContextMenuCommand class
  /// <summary>
  /// Captures a task's id, text, enabled state and icon when the menu is built, and forwards the id
  /// to the browser when the command runs.
  /// </summary>
  class ContextMenuCommand : Command
  {
    Guid m_task_id;

    readonly ContentNewExistingBrowser m_new_existing_browser;
    public ContextMenuCommand(UICommand task, UICommandOrigin origin, RenderContentKind kind, ContentNewExistingBrowser cneb)
    {
      m_task_id = task.Id();
      m_new_existing_browser = cneb;
      MenuText = task.MenuString(origin, kind);
      using (UICommandUpdate update = new UICommandUpdate(origin))
      {
        task.Update(update);
        this.Enabled = update.IsEnabled();

        // The icon depends on the task's checked state: IconIn when checked, IconOut otherwise,
        // both 32x32. A null bitmap leaves the command without an image.
        if (update.IsChecked())
        {
          System.Drawing.Bitmap bitmap = task.IconIn(kind, 32, 32);
          if (bitmap != null)
            this.Image = bitmap.ToEto();
        }
        else
        {
          System.Drawing.Bitmap bitmap = task.IconOut(kind, 32, 32);
          if (bitmap != null)
            this.Image = bitmap.ToEto();
        }
      }

    }

    protected override void OnExecuted(EventArgs e)
    {
      base.OnExecuted(e);
      m_new_existing_browser.OnMenuCommandExecuted(m_task_id);
    }
  }

  #endregion ContextMenuCommand class

}
