/*
 * Modal dialog for choosing how to make render content: one or more new types on a "Start from
 * scratch" tab, or existing contents to copy or instance on a "Start from existing" tab. Flags bit
 * 1 drops the first tab and bit 2 drops the second tab along with its native back end. Closing
 * with OK records the choice in m_selected_array and m_case. The caller then reads them through
 * GetUserChoice and Harvest, which returns a native content-creator pointer. The existing-page
 * view model also drives the right-click menu through GetTaskOriginFactory and SetContextMenu.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Render;
using Rhino.Render.DataSources;
using Rhino.Render.UICommands;
using Rhino.Runtime;
using Rhino.UI;
using RDK.Controls.ThumbnailUI;
using RDK.DataSources;

namespace RDK.Panels.NewContentTypeBrowser
{
  using RenderContent = Rhino.Render.RenderContent;
  class NewContentTypeBrowserDlg : RdkDialog, IContentBrowser
  {
    /// <summary>
    /// The values line up with the action codes 1, 2 and 3 that GetUserChoice reports.
    /// </summary>
    private enum Case
    {
      ccNew = 0,
      ccCopy = 1,
      ccInstance = 2
    }

    /// <summary>
    /// Chooses which overload of the content-creator constructors Harvest calls: the native
    /// document pointer or the RhinoDoc.
    /// </summary>
    readonly bool m_bUsesRdkDocPointer;
    readonly IntPtr m_pRdkDoc;
    readonly RhinoDoc m_doc;
    readonly string m_childslotname;
    InstanceIdArray m_selected_array;
    readonly RenderContent m_parent;
    readonly bool m_harvest;

    NewPage m_new_page;
    ExistingPage m_existing_page;
    TabControl m_tab;
    TabPage m_new_page_tab;
    TabPage m_existing_page_tab;
    bool m_valid_selection;
    bool m_user_load;
    RdkThumbnaillistViewModel m_existing_page_view_model;
    RdkBackEnd m_back_end;
    Button m_help_button;
    Case m_case;
    readonly List<string> m_list_categories;
    readonly List<Guid> m_list_types;
    readonly string m_preset_category;

    public uint Flags { get; }
    public RenderContentKindList KindList { get; }
    public List<Guid> UuidSelectedContentType { get; }

    /// <summary>
    /// KindList and Flags must be set before this runs, because the title switch and
    /// InitializeControls read them. When KindList has no single kind, the generic title stays.
    /// </summary>
    private void CommonCtor()
    {
      m_selected_array = new InstanceIdArray();
      MinimumSize = new Size(300, 350);
      DefaultSize = new Size(550, 450);
      Size = DefaultSize;
      Title = Localization.LocalizeString("Render Content Type Browser", 1779);

      switch (KindList.SingleKind())
      {
        case RenderContentKind.Material:
          Title = Localization.LocalizeString("Material Type Browser", 1780);
          break;
        case RenderContentKind.Environment:
          Title = Localization.LocalizeString("Environment Type Browser", 1781);
          break;
        case RenderContentKind.Texture:
          Title = Localization.LocalizeString("Texture Type Browser", 1782);
          break;
      }

      WindowState = WindowState.Normal;
      Resizable = true;
      Result = false;
      InitializeControls();
      InitializeLayout();
    }

    /// <summary>
    /// This form identifies the document by RhinoDoc and fills the categories, types and preset
    /// category that the new page receives.
    /// </summary>
    public NewContentTypeBrowserDlg(RhinoDoc doc, RenderContentKindList allowedKinds, Guid uuidDefaultType,
      Guid uuidDefaultInstance, uint ccbu_flags, string presetCat, List<string> listCats,
      List<Guid> listTypes)
    {
      m_doc = doc;
      Flags = ccbu_flags;
      m_list_categories = listCats;
      m_list_types = listTypes;
      m_preset_category = presetCat;
      KindList = allowedKinds;
      UuidSelectedContentType = new List<Guid> {uuidDefaultType};
      // The back end comes after CommonCtor because it needs m_existing_page, which
      // InitializeControls creates.
      CommonCtor();
      InitializeBackEndSerial();
    }

    /// <summary>
    /// This form takes a native document pointer, an optional parent content and a child slot from
    /// the params. The category and type lists start empty and the preset category is an empty
    /// string.
    /// </summary>
    public NewContentTypeBrowserDlg(TypeBrowserParams p)
    {
      m_bUsesRdkDocPointer = true;
      m_pRdkDoc = p.Document();
      m_harvest = p.Harvest();
      m_parent = p.ParentContent();
      m_childslotname = p.ChildSlotName();
      m_list_categories = new List<string>();
      m_list_types = new List<Guid>();
      m_preset_category = "";
      Flags = p.CcbuFlags();
      KindList = new RenderContentKindList(p.AllowedKinds());
      UuidSelectedContentType = new List<Guid> {p.UuidDefType()};
      CommonCtor();
      InitializeBackEndRdkDocument();
    }

    /// <summary>
    /// The view model points back to this dialog as its content browser, and the page's kind comes
    /// from the single allowed kind.
    /// </summary>
    void SetUpExistingPage()
    {
      var exsitingID = Rhino.UI.Controls.DataSource.ProviderIds.ContentSelectionForPreview;
      m_existing_page_view_model = new RdkThumbnaillistViewModel(exsitingID) {ContentBrowser = this};
      m_existing_page.ViewModel = m_existing_page_view_model;
      m_existing_page.Kind = KindList.SingleKind();
    }

    void InitializeBackEndRdkDocument()
    {
      // Initializes the back end RDK document if it's going to get used.
      if ((Flags & 2u) == 0)
      {
        SetUpExistingPage();
        // The native back end is tied to the document pointer, the allowed kinds and the view
        // model. ViewModelActivated is called only after it exists.
        var p = UnsafeNativeMethods.RdkInitializeContentTypeBrowserRdkDocumentBackEnd_Eto(
          m_pRdkDoc, KindList.CppPointer, m_existing_page_view_model.CppPointer);
        m_back_end = new RdkBackEnd(p);
        m_existing_page.ViewModelActivated();
      }
    }

    void InitializeBackEndSerial()
    {
      // Initializes the back end RDK document if it's going to get used.
      if ((Flags & 2u) == 0)
      {
        SetUpExistingPage();

        // A null document gives serial 0.
        var serial = 0u;
        if (m_doc != null)
          serial = m_doc.RuntimeSerialNumber;

        var p = UnsafeNativeMethods.RdkInitializeContentTypeBrowserSerialBackEnd_Eto(
          serial, KindList.CppPointer, m_existing_page_view_model.CppPointer);
        m_back_end = new RdkBackEnd(p);
        m_existing_page.ViewModelActivated();
      }
    }

    void InitializeControls()
    {
      m_tab = new TabControl();

      m_new_page_tab = new TabPage { Text = Localization.LocalizeString("Start from scratch", 832) };
      m_existing_page_tab = new TabPage { Text = Localization.LocalizeString("Start from existing", 833) };

      // Bit 1 clear adds the "Start from scratch" tab. It is added first, so when present it is
      // tab index 0, which OnClosing relies on.
      if ((Flags & 1u) == 0)
      {
        m_new_page = new NewPage(this, m_preset_category, m_list_categories, m_list_types);
        m_new_page_tab.Content = m_new_page;
        m_tab.Pages.Add(m_new_page_tab);
      }

      if ((Flags & 2u) == 0)
      {
        m_existing_page = new ExistingPage(this);
        m_existing_page_tab.Content = m_existing_page;
        m_tab.Pages.Add(m_existing_page_tab);
      }

      // The default button reads "OK" on Windows and "Apply" elsewhere. Because it is
      // DefaultButton and cancel is AbortButton, Enter and Escape map to them.
      var ok = new Button {Text = HostUtils.RunningOnWindows ? Localization.LocalizeString("OK", 834) : Localization.LocalizeString("Apply", 835)};
      DefaultButton = ok;
      DefaultButton.Click += OnOkClicked;

      var cancel = new Button {Text = Localization.LocalizeString("Cancel", 836)};
      AbortButton = cancel;
      AbortButton.Click += OnCancelClicked;

      m_help_button = new Button {Text = Localization.LocalizeString("Help", 837)};
      m_help_button.Click += OnHelpClicked;

      if (HostUtils.RunningOnOSX)
        m_help_button.Style = "mac-help";
    }

    /// <summary>
    /// macOS puts Help at the left with Cancel then the default button at the right. Other
    /// platforms put an empty cell first, then OK, Cancel and Help.
    /// </summary>
    void InitializeLayout()
    {
      TableLayout tl;
      if (!HostUtils.RunningOnOSX)
      {
        tl = new TableLayout
        {
          Spacing = new Size(10, 10),
          Rows =
          {
            new TableRow( // layout for ok, cancel and help buttons
              null,
              new TableCell(DefaultButton, false),
              new TableCell(AbortButton, false),
              new TableCell(m_help_button, false)
            )
          }
        };
      }
      else
      {
        tl = new TableLayout
        {
          Spacing = new Size(10, 10),
          Rows =
          {
            new TableRow( // layout for ok, cancel and help buttons
              new TableCell(m_help_button, false),
              null,
              new TableCell(AbortButton, false),
              new TableCell(DefaultButton, false)
            )
          }
        };
      }

      // Only the tab row scales vertically, so extra height goes to the pages and the button row
      // keeps its natural height.
      var r = new TableRow(m_tab) {ScaleHeight = true};
      var r2 = new TableRow(tl) {ScaleHeight = false};
      var main = new TableLayout()
      {
        Padding = 10,
        Spacing = new Size(10, 10),
        Rows = { r, r2 }
      };

      Content = main;

      // The new page's extra buttons are wired only when that tab exists.
      if (m_new_page != null)
      {
        m_new_page.FolderButton.Click += OnLoadFromFileClicked;
        m_new_page.ContextHelpButton.Click += OnHelpClicked;
        foreach (var b in m_new_page.QuickButtons)
          b.Click += OnQuickButtonClicked;
      }
    }

    void OnLoadFromFileClicked(object sender, EventArgs e)
    {
      // The load-from-file id goes in as a marker. m_user_load makes Harvest return a load
      // creator, and m_valid_selection stops OnClosing from adding page selections too.
      m_selected_array.Append(RdkUUIDs.uuidLoadFromFile);
      m_valid_selection = true;
      m_user_load = true;
      Result = true;
      Close();
    }

    void OnQuickButtonClicked(object sender, EventArgs e)
    {
      // A quick button closes the dialog at once with its single type id. m_case keeps its initial
      // ccNew value, so GetUserChoice reports action 1.
      var b = sender as NewPage.QuickButton;
      if (b != null)
      {
        m_selected_array.Append(b.TypeId);
        m_valid_selection = true;
        Result = true;
        Close();
      }
    }

    void OnHelpClicked(object sender, EventArgs e)
    {
      RhinoHelp.Show("information/contenttypebrowser_materials.htm");
    }

    /// <summary>
    /// Without a parent, a factory is listed when its kind is in KindList. With a parent, the
    /// parent decides for m_childslotname instead, and KindList is not consulted.
    /// </summary>
    public bool FactoryCanBeListed(ContentFactory factory)
    {
      if (factory == null)
        return false;

      if (m_parent != null)
        return m_parent.IsFactoryProductAcceptableAsChild(factory, m_childslotname);

      return KindList.Contains(factory.Kind());
    }

    public void DisposeBackEnd()
    {
      // Fields are nulled after disposal, so a second call does nothing.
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

    protected override void OnClosing(CancelEventArgs e)
    {
      base.OnClosing(e);

      // Selections are gathered only on an accepted close that a quick button or load-from-file
      // has not already filled.
      if (Result && !m_valid_selection)
      {
        List<Guid> a;

        // When the new page is missing, the existing page is index 0, so the flag check sends the
        // selection to the existing-page branch.
        if (m_tab.SelectedIndex == 0 && (Flags & 1u) == 0)
        {
          a = m_new_page.GetSelectedTypes();
          m_case = Case.ccNew;
        }
        else
        {
          a = m_existing_page.Selected();

          // Instance is tested after Copy, so it wins when both report true.
          if (m_existing_page.Copy)
            m_case = Case.ccCopy;

          if (m_existing_page.Instance)
            m_case = Case.ccInstance;
        }

        foreach (var g in a)
          m_selected_array.Append(g);
      }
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

      // Limit the size to 80% of the screen
      if (Screen != null)
      {
        // Example: on a 1920x1080 display the cap is 1536x864, so the 550x450 default is kept
        // while a 1700x900 window becomes 1536x864.
        Size = Size.Min(Size, Size.Round(Screen.DisplayBounds.Size*0.8f));
      }

      // Any zero component of the minimum size is replaced by the current size; the 300x350 set in
      // CommonCtor has none.
      var size = MinimumSize;
      if ((size.Height == 0))
      {
        size.Height = Size.Height;
      }
      if (size.Width == 0)
      {
        size.Width = Size.Width;
      }
      
      MinimumSize = size;
    }

    /// <summary>
    /// Selected ids are appended to the caller's array rather than replacing its contents. The
    /// action is 1 for ccNew, 2 for ccCopy and 3 for ccInstance.
    /// </summary>
    public void GetUserChoice(InstanceIdArray aInstanceOut, out int action)
    {
      for (var i = 0; i < m_selected_array.Count(); i++)
        aInstanceOut.Append(m_selected_array.At(i));

      action = 0;

      switch (m_case)
      {
        case Case.ccNew:
          action = 1;
          break;
        case Case.ccCopy:
          action = 2;
          break;
        case Case.ccInstance:
          action = 3;
          break;
      }
    }

    /// <summary>
    /// The checks run in order, and the first match returns. Load-from-file comes first, then new
    /// types when any id was selected, then copy or instance. Any other case returns IntPtr.Zero.
    /// </summary>
    public IntPtr Harvest()
    {
      if (m_user_load && m_selected_array.Count() > 0)
      {
        // The kind is None under a parent and otherwise the single allowed kind.
        var kind = RenderContentKind.None;
        if (m_parent == null)
          kind = KindList.SingleKind();

        ContentCreatorLoad p;

        if (m_bUsesRdkDocPointer)
          p = new ContentCreatorLoad(m_pRdkDoc, kind);
        else
          p = new ContentCreatorLoad(m_doc, kind);

        return p.CppPointer;
      }

      if (m_case == Case.ccNew && m_selected_array.Count() > 0)
      {
        ContentCreatorNew p;

        if (m_bUsesRdkDocPointer)
          p = new ContentCreatorNew(m_pRdkDoc, m_selected_array, m_harvest);
        else
          p = new ContentCreatorNew(m_doc, m_selected_array, m_harvest);

        return p.CppPointer;
      }

      if ((m_case == Case.ccCopy || m_case == Case.ccInstance))
      {
        // Copy and instance read the view model's selected contents, not m_selected_array, which
        // holds only their ids.
        var aIn = m_existing_page_view_model.SelectedCollection;
        var aOut = new RenderContentCollection();

        foreach (var d in aIn)
          aOut.Append(d);

        if (m_case == Case.ccCopy)
        {
          ContentCreatorExistingCopy p;

          if (m_bUsesRdkDocPointer)
            p = new ContentCreatorExistingCopy(m_pRdkDoc, aOut);
          else
            p = new ContentCreatorExistingCopy(m_doc, aOut);

          return p.CppPointer;
        }

        if (m_case == Case.ccInstance)
        {
          ContentCreatorExistingInstance p;

          if (m_bUsesRdkDocPointer)
            p = new ContentCreatorExistingInstance(m_pRdkDoc, aOut);
          else
            p = new ContentCreatorExistingInstance(m_doc, aOut);

          return p.CppPointer;
        }
      }

      return IntPtr.Zero;
    }

    /// <summary>
    /// The allowed kinds are only the view model's kind. For UAVP and IIP contexts the ids of the
    /// selected contents are passed on; other contexts get an empty id array. It needs the
    /// existing-page view model, which exists only when flag bit 2 is clear and DisposeBackEnd has
    /// not run.
    /// </summary>
    public MenuTaskOriginFactory GetTaskOriginFactory(bool bOnItem, RenderUICommandContext control)
    {
      var kl = new RenderContentKindList();
      kl.Add(m_existing_page_view_model.Kind);
      var pOrigin = new MenuTaskOriginFactory {UserControl = control, OnItem = bOnItem, AllowedKinds = kl};

      var id = new InstanceIdArray();
      if (control == RenderUICommandContext.UAVP)
      {
        var aIn = m_existing_page_view_model.SelectedCollection;
        foreach (var r in aIn)
          id.Append(r.Id);
      }
      if (control == RenderUICommandContext.IIP)
      {
        var aIn = m_existing_page_view_model.SelectedCollection;
        foreach (var r in aIn)
          id.Append(r.Id);
      }

      pOrigin.SetInstanceIdArray(id);
      pOrigin.SetController(m_existing_page_view_model.CppPointer);
      return pOrigin;
    }

    public void SetContextMenu(bool onItem, RenderUICommandContext control)
    {
      var cm = new ContextMenu();
      ContextMenu = cm;

      var pOrigin = GetTaskOriginFactory(onItem, control);

      var pTasks = new MenuTaskCollection();
      var origin = pOrigin.Origin();
      pTasks.Build(origin, onItem);
      // Each task that answers its query is inserted at position 0, so the menu lists them in
      // reverse collection order.
      for (var i = 0; i < pTasks.Count(); i++)
      {
        var t = pTasks.Task(i);
        if (t.Query(origin, onItem))
          cm.Items.Add(new ContextMenuCommand(t, origin, KindList.SingleKind(), onItem, this, control), 0);
      }

      // Keeps the origin object reachable until the loop that queries tasks with it has finished.
      GC.KeepAlive(origin);

      pOrigin.Dispose();

      // I know this soundsl silly, but we have to dispose of the context menu at some point
      ContextMenu.Closed += OnContextMenuClosed;
      ContextMenu.Show(this);
    }

    public void OnContextMenuClosed(object sender, EventArgs e)
    {
      if (ContextMenu != null)
      {
        ContextMenu.Closed -= OnContextMenuClosed;

        // On Windows the menu is only detached; elsewhere it is disposed. The handler is removed
        // first either way, so it runs once per menu.
        if (HostUtils.RunningOnWindows)
          ContextMenu = null;
        else
          ContextMenu.Dispose();
      }
    }

    /// <summary>
    /// Close(true) sets Result to true, so OnClosing gathers the current tab's selection.
    /// </summary>
    void OnOkClicked(object sender, EventArgs e)
    {
      Close(true);
    }

    void OnCancelClicked(object sender, EventArgs e)
    {
      Close(false);
    }

  }
}
