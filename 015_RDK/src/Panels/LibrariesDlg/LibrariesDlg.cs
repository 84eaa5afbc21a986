/*
 * Shows the contents of a library folder as a grid of thumbnails, with back and forward buttons, a
 * folder control and a menu of shortcut folders. The view model owns the current folder,
 * navigation history, selection, commands and drag data, and a native back end is created for it
 * with the document serial. Control events are hooked when the panel loads and unhooked when it
 * unloads, while view-model events are hooked only while the panel is shown. A DataChanged event
 * for the libraries provider refreshes the folder control and rebuilds the thumbnails. Closing the
 * panel or its document disposes the back end, and the next PanelShown rebuilds everything.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;
using Rhino;
using Rhino.Input.Custom;
using Rhino.Render;
using Rhino.Render.DataSources;
using Rhino.Runtime;
using Rhino.Runtime.InteropWrappers;
using Rhino.UI;
using Rhino.UI.Controls;
using static Rhino.UI.Controls.DataSource;
using EventArgs = System.EventArgs;
using Rhino.UI.Forms;
using RDK.Controls;
using RDK.DataSources;
using RDK.DragDrop;
using RDK.Utilities;
using RDK.Controls.Thumbnaillist;

#pragma warning disable CS0219
#pragma warning disable CS0108

namespace RDK.Panels.LibrariesDlg
{
  using Definitions = RDK.Controls.Definitions;
  /// <summary>
  /// PanelId returns this attribute's value, so this Guid is the identity of the panel.
  /// </summary>
  [System.Runtime.InteropServices.Guid("b70a4973-99ca-40c0-b2b2-f03417a5ff1d")]
  public class LibrariesDlg : Eto.Forms.Panel, IRhinoDocObserver, IPanel
  {
    /// <summary>
    /// Supplies folder contents, selection, navigation and commands. Its CppPointer is handed to
    /// the native back end, so it must exist before the back end is created.
    /// </summary>
    private LibrariesViewModel ViewModel;

    /// <summary>
    /// Set to null by DisposeEditor; PanelShown treats null as the signal to rebuild the components
    /// and layout.
    /// </summary>
    private RdkBackEnd m_back_end;

    #region Dialog Variables

    /// <summary>
    /// True while DataChanged and OnItemImageUpdate are subscribed, so that repeated hook and
    /// unhook calls never subscribe twice or unsubscribe twice.
    /// </summary>
    private bool m_hook;
    /// <summary>
    /// Plays the same role as m_hook for the grid and button events.
    /// </summary>
    private bool m_control_hook;

    private FolderControl m_folder_ctrl;
    /// <summary>
    /// Assigned as the grid's ThumbList, so OnImageUpdate and GetRenameFile search the same
    /// thumbnails that are on screen.
    /// </summary>
    private List<ThumbWithLabel> m_thumbs_list;
    private ThumbGrid m_thumb_grid;

    private NavigationButtonDrawable m_forward_button;
    private NavigationButtonDrawable m_back_button;
    private HamburgerCtrl m_hamburger_button;

    /// <summary>
    /// Runtime serial of the owning document. It is passed to the native back end and compared in
    /// RhinoDocClosed.
    /// </summary>
    private readonly uint m_doc_serial;
    /// <summary>
    /// Mouse-down point, used to measure how far the pointer has moved before a drag starts.
    /// </summary>
    private Eto.Drawing.PointF m_startLocation = Eto.Drawing.PointF.Empty;

    #endregion

    /// <summary>
    /// Each instance gets a fresh ID. The order of these steps matters: layout and drag-drop use
    /// controls made in InitializeComponents, and SetPath needs the view model.
    /// </summary>
    public LibrariesDlg(uint doc_serial)
    {
      ID = Guid.NewGuid().ToString();
      m_doc_serial = doc_serial;

      InitializeComponents();
      InitializeLayout();
      InitializeDragDrop(m_thumb_grid);
      SetPath();

      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;
    }

    #region Path

    /// <summary>
    /// Uses the native libraries root unless the options select a custom library path.
    /// </summary>
    private string RenderContentFolder()
    {
      if (SupportOptions.UseDefaultLibraryPath())
        return GetRdkLibrariesFolder();

      return SupportOptions.CustomLibraryPath();
    }

    /// <summary>
    /// Picks the starting folder from the initial-location option. An option value not handled here
    /// leaves the string empty.
    /// </summary>
    private void SetPath()
    {
      var initial_location = "";
      switch (SupportOptions.LibrariesInitialLocation())
      {
        case SupportOptions.RdkInitialLocation.RenderContent:
          initial_location = RenderContentFolder();
          break;
        case SupportOptions.RdkInitialLocation.LastUsed:
          initial_location = SupportOptions.LastNavigatedLocation();
          break;
        case SupportOptions.RdkInitialLocation.CustomFolder:
          initial_location = SupportOptions.LibrariesInitialLocationCustomFolder();
          break;
      }

      // Any empty result, whether from an unset last-used location or an empty custom folder,
      // falls back to the libraries root.
      if (RdkUtilities.IsEmpty(initial_location))
        initial_location = GetRdkLibrariesFolder();

      ViewModel.SetCurrentFolder(initial_location);
    }

    /// <summary>
    /// The native call writes the folder into the StringHolder, which is disposed once the string
    /// has been read.
    /// </summary>
    private string GetRdkLibrariesFolder()
    {
      using (var sh = new StringHolder())
      {
        var ptr = sh.NonConstPointer();
        UnsafeNativeMethods.Rdk_Globals_RhRdkLibrariesRootFolder(ptr);
        return RdkUtilities.Safe(sh.ToString());
      }
    }

    private void SetPathToRenderContentLibrariesFolder()
    {
      var local_path = RenderContentFolder();
      ViewModel.SetCurrentFolder(local_path);
    }

    /// <summary>
    /// Navigates only when the native call reports that it found the Documents folder; otherwise
    /// the current folder is left unchanged.
    /// </summary>
    private void SetPathToDocumentsFolder()
    {
      using (var sh = new StringHolder())
      {
        var IsMyDocFolder = UnsafeNativeMethods.CRhinoFileUtilities_GetMyDocumentsFolder(sh.NonConstPointer());
        if (IsMyDocFolder)
        {
          ViewModel.SetCurrentFolder(RdkUtilities.Safe(sh.ToString()));
        }
      }
    }
    #endregion

    #region Dialog Layout

    // Initializes view model, back end and controls
    private void InitializeComponents()
    {
      ViewModel = new LibrariesViewModel();

      // The back end is bound to this document and to this view model's native object.
      m_back_end = new RdkBackEnd(UnsafeNativeMethods.RhRdkInitializeLibrariesBackEnd(m_doc_serial, ViewModel.CppPointer));

      // intialize controls
      m_folder_ctrl = new FolderControl(ViewModel);
      // The 50x50 size is only an initial value; CreateThumbView replaces it with the size from
      // the view model.
      m_thumb_grid = new ThumbGrid
      {
        AllowNameEdit = false,
        ThumbSize = new Eto.Drawing.Size(50, 50),
        Spacing = 10,
        Padding = 10
      };

      m_back_button = new NavigationButtonDrawable(NavigationButtonType.Left) { Width = 28, Height = 28 };
      m_forward_button = new NavigationButtonDrawable(NavigationButtonType.Right) { Width = 28, Height = 28 };

      m_hamburger_button = new HamburgerCtrl { Width = 28, Height = 28 };
    }

    /// <summary>
    /// Back and forward buttons and the hamburger keep their natural width, the folder control
    /// stretches to fill the row, and the thumbnail grid sits below this header row.
    /// </summary>
    private void InitializeLayout()
    {
      var l_back_forward_header_table = new Eto.Forms.TableLayout
      {
        Rows = { new Eto.Forms.TableRow(
          new Eto.Forms.TableCell(m_back_button, false),
          new Eto.Forms.TableCell(m_forward_button, false)
        )}
      };

      var l_folder_header_table = new Eto.Forms.TableLayout
      {
        Padding = 2,
        Spacing = new Eto.Drawing.Size(3, 3),
        Rows =
        {
          new Eto.Forms.TableRow(
            new Eto.Forms.TableCell(l_back_forward_header_table, false),
            new Eto.Forms.TableCell(m_folder_ctrl, true),
            new Eto.Forms.TableCell(m_hamburger_button, false)
          )
        }
      };

      var l_tableLayout = new RhinoPanelTableLayout
      {
        Rows =
        {
          l_folder_header_table,
          m_thumb_grid
        }
      };

      Content = l_tableLayout;
    }

    /// <summary>
    /// A drag starts only after a primary-button move of at least DragOffset from the mouse-down
    /// point. Moves closer than that, or made with other buttons, are ignored.
    /// </summary>
    private void InitializeDragDrop(Eto.Forms.Control con)
    {
      con.AllowDrop = true;
      con.MouseDown += (sender, e) => { m_startLocation = e.Location; };
      con.MouseMove += (sender, e) =>
      {
        if (e.Buttons != Eto.Forms.MouseButtons.Primary)
          return;
        if (m_startLocation.Distance(e.Location) < Definitions.Drag.DragOffset)
          return;

        if (ViewModel == null)
          return;

        var p = e.Location;
        var sel = m_thumb_grid.GetThumbOnLocation(new Eto.Drawing.Point(p));
        if (null == sel)
          return;
        // Only file thumbnails can be dragged; folders and thumbnails without FileData are
        // skipped.
        if (!(sel.Data is FileData fdata))
          return;
        if (fdata.IsFolder)
          return;

        // Pressing on an unselected thumbnail makes it the only selection. View-model events are
        // unhooked while this selection is set, so the panel's DataChanged and image handlers do
        // not run during the change.
        if (!sel.Selected)
        {
          var col = new FileNameCollection {fdata.FullPath};
          UnHookViewModel();
          ViewModel.SetSelection(col);
          m_thumb_grid.DeselectAll(false);
          sel.Selected = true;
          HookViewModel();
        }

        // Returns null when there is no drag data; in that case no drag begins.
        var d = gd();
        if (null == d)
        {
          return;
        }


        DoDragDrop(d, Eto.Forms.DragEffects.All);
        e.Handled = true;
      };
      // As a drop target the grid reports Copy for enter, leave and over, and does nothing when an
      // item is dropped.
      con.DragEnter += (sender, e) => { e.Effects = Eto.Forms.DragEffects.Copy; };
      con.DragLeave += (sender, e) => { e.Effects = Eto.Forms.DragEffects.Copy; };
      con.DragOver += (sender, e) => { e.Effects = Eto.Forms.DragEffects.Copy; };
      con.DragDrop += (sender, e) => { };
    }

    /// <summary>
    /// The thumbnails are rebuilt first so that DisplayRenameIfNeeded looks for the selected item
    /// in the new list.
    /// </summary>
    private void DisplayData()
    {
      CreateThumbView();
      EnableDisableControls();
      DisplayRenameIfNeeded();
    }

    /// <summary>
    /// When the view model's rename is on, prompts for a new name for the first selected thumbnail.
    /// </summary>
    private void DisplayRenameIfNeeded()
    {
      var rename = ViewModel.GetRename();

      if (rename is null)
        return;

      if (!rename.On())
        return;

      var file = GetRenameFile();

      if (file is null)
        return;

      if (file.Data is FileData fdata)
      {
        var l_rename = Localization.LocalizeString("Rename file", 1061);
        var l_filename = Localization.LocalizeString("Filename: ", 1062);
        var sb = new StringBoxDialog(l_rename, l_filename, false)
        {
          Value = fdata.Name
        };

        if (sb.ShowModal(ParentWindow))
        {
          // Cuts the file name off the end of the full path to get its folder. For example,
          // "Lib/wood.rmtl" with Name "wood.rmtl" gives "Lib/", and typing "oak.rmtl" yields
          // "Lib/oak.rmtl".
          var path = fdata.FullPath.Remove(fdata.FullPath.Length - fdata.Name.Length);
          var newPath = path + sb.Value;

          // The thumbnail's data and title change only when the view model reports that the rename
          // succeeded.
          if (rename.Execute(fdata.FullPath, newPath))
          {
            fdata.Name = sb.Value;
            fdata.FullPath = newPath;
            file.Title = fdata.Name;
          }
          // After the dialog is accepted this returns without calling SetOn(false). Cancelling, or
          // a thumbnail without FileData, falls through and turns rename off.
          return;
        }
      }

      rename.SetOn(false);
    }

    /// <summary>
    /// Returns the first selected thumbnail in list order, or null when none is selected.
    /// </summary>
    private ThumbWithLabel GetRenameFile()
    {
      foreach (var t in m_thumbs_list)
      {
        if (t.Selected)
          return t;
      }

      return null;
    }

    /// <summary>
    /// Images are requested after the list is assigned to the grid; they arrive later through
    /// OnItemImageUpdate.
    /// </summary>
    private void CreateThumbView()
    {
      m_thumbs_list = ViewModel.GetCurrentFolderContent();

      var size = ViewModel.GetSize();
      m_thumb_grid.ThumbSize = new Eto.Drawing.Size(size, size);

      m_thumb_grid.ThumbList = m_thumbs_list;

      ViewModel.GetImages();
    }

    private void EnableDisableControls()
    {
      m_back_button.Enabled = ViewModel.CanGoBackwards();
      m_forward_button.Enabled = ViewModel.CanGoForwards();
    }
    #endregion

    #region Events

    /// <summary>
    /// Matches the thumbnail whose Title equals the file name and takes the first match. The image
    /// is swapped on the UI thread, and repainting is skipped when the thumbnail has no visible
    /// area.
    /// </summary>
    private void OnImageUpdate(object sender, ImageUpdateEventArgs e)
    {
      // replace ThumbWrapper's Image
      var twl = m_thumbs_list.Find(r => e.FileData.Name.Equals(r.Title));
      if (twl != null)
      {
        Eto.Forms.Application.Instance.AsyncInvoke(() =>
        {
          twl.Image = e.FileData.Image;
          if (twl.ClientSize.Height <= 0) return;
          if (twl.ClientSize.Width > 0)
            twl.Invalidate();
        });
      }
    }

    /// <summary>
    /// Collects the full paths of every selected file thumbnail and passes them to the view model,
    /// with its events unhooked during the call.
    /// </summary>
    private void OnThumbSelectionChangedEvent(object sender, EventArgs e)
    {
      var col = new FileNameCollection();
      foreach (var twl in m_thumb_grid.ThumbList)
      {
        if (twl.Selected)
        {
          if (twl.Data is FileData fdata)
            col.Add(fdata.FullPath);
        }
      }

      UnHookViewModel();
      ViewModel.SetSelection(col);
      HookViewModel();
    }

    private void OnContextMenu(object sender, EventArgs e)
    {
      CreateContextMenu();
    }

    private void OnLoadComplete(object sender, EventArgs e)
    {
      RegisterControlEvents();
    }

    private void OnUnLoad(object sender, EventArgs e)
    {
      UnRegisterControlEvents();
    }

    /// <summary>
    /// Guarded by m_control_hook, so a second LoadComplete does not add duplicate handlers.
    /// </summary>
    private void RegisterControlEvents()
    {
      if (!m_control_hook)
      {
        m_thumb_grid.OnSelectionChangedEvent += OnThumbSelectionChangedEvent;
        m_thumb_grid.OnThumbClick += OnThumbEvent;
        m_thumb_grid.OnContextMenuEvent += OnContextMenu;
        m_thumb_grid.OnThumbContextMenuEvent += OnContextMenu;

        m_back_button.MouseUp += OnBackButtonClick;
        m_forward_button.MouseUp += OnForwardButtonClick;
        m_hamburger_button.MouseUp += OnHamburgerMenuClick;

        m_control_hook = true;
      }
    }

    private void UnRegisterControlEvents()
    {
      if (m_control_hook)
      {
        m_thumb_grid.OnSelectionChangedEvent -= OnThumbSelectionChangedEvent;
        m_thumb_grid.OnThumbClick -= OnThumbEvent;
        m_thumb_grid.OnContextMenuEvent -= OnContextMenu;
        m_thumb_grid.OnThumbContextMenuEvent -= OnContextMenu;

        m_back_button.MouseUp -= OnBackButtonClick;
        m_forward_button.MouseUp -= OnForwardButtonClick;
        m_hamburger_button.MouseUp -= OnHamburgerMenuClick;

        m_control_hook = false;
      }
    }

    private void OnHamburgerMenuClick(object sender, EventArgs e)
    {
      CreateHamburgerMenu();
    }

    private void OnBackButtonClick(object sender, EventArgs e)
    {
      ViewModel.GoBackwards();
    }

    private void OnForwardButtonClick(object sender, EventArgs e)
    {
      ViewModel.GoForwards();
    }

    /// <summary>
    /// Only a double-click on a folder does anything here: it navigates into that folder.
    /// </summary>
    private void OnThumbEvent(object sender, ThumbEventArgs e)
    {
      if (e.ClickTypeValue == ThumbClickType.DoubleClick)
      {
        var thumb = sender as ThumbWithLabel;
        var fdata = thumb?.Data as FileData;
        if (fdata != null)
        {
          if (fdata.IsFolder)
          {
            ViewModel.SetCurrentFolder(fdata.FullPath);
            return;
          }
        }
      }
    }
    #endregion

    #region Context menus

    /// <summary>
    /// Creates a native file object for the current folder, takes its image and releases the
    /// object. Returns null when the current folder is not a folder or has no image.
    /// </summary>
    private Eto.Drawing.Bitmap GetFolderImage()
    {
      var fobj = ViewModel.NewFileObject(ViewModel.CurrentFolder());
      if (null != fobj && fobj.IsFolder())
      {
        var ret = fobj.GetImage();
        fobj.DeleteThis();
        if (ret != null)
          return ret.ToEto();
      }

      return null;
    }

    /// <summary>
    /// The menu is assigned to ContextMenu before the command count is checked. With zero commands
    /// the empty menu stays assigned and is never shown.
    /// </summary>
    private void CreateContextMenu()
    {
      var menu = new Eto.Forms.ContextMenu();
      ContextMenu = menu;

      var commands = ViewModel.GetCommands(true);
      var n = commands.Count();
      if (0 == n) return;
      for (var i = 0; i < n; ++i)
      {
        var uic = commands.At(i);
        menu.Items.Add(new FileCommand(uic));
        if (uic.MenuSeparatorAfter)
          menu.Items.AddSeparator();
      }

      menu.Closed += OnContextMenuClosed;
      menu.Show();
    }

    // Hamburger Menu

    private void CreateHamburgerMenu()
    {
      // The menu is built in this order: Render Content, Documents, saved custom folders, and "Add
      // current folder", each shown only when its option allows. Settings and the texture download
      // always follow.
      var context_menu = new Eto.Forms.ContextMenu();
      ContextMenu = context_menu;
      var itemAdded = false;

      // Render Content
      Eto.Forms.Command command = null;
      if (SupportOptions.ShowRenderContent())
      {
        command = new Eto.Forms.Command((sender, e) => { SetPathToRenderContentLibrariesFolder(); })
        {
          MenuText = Localization.LocalizeString("Render Content", 961),
          Image = Eto.Drawing.Icon.FromResource("RDK.Resources.render_content.ico").WithSize(16, 16)
        };
        context_menu.Items.Add(command);

        itemAdded = true;
      }

      // Documents
      if (SupportOptions.ShowDocuments())
      {
        command = new Eto.Forms.Command((sender, e) => { SetPathToDocumentsFolder(); })
        {
          MenuText = Localization.LocalizeString("Documents", 962),
          Image = Eto.Drawing.Icon.FromResource("RDK.Resources.documents_folder.ico").WithSize(16, 16),
        };
        context_menu.Items.Add(command);

        itemAdded = true;
      }

      // Custom Folders
      var customPaths = GetFolders();
      // A separator goes before the custom folders only if something was added above them. All
      // folder entries share one image, and each native file object is released once its command
      // is built.
      if (SupportOptions.ShowCustom() && customPaths.Count() > 0)
      {
        if (itemAdded)
          context_menu.Items.AddSeparator();

        var folderImage = GetFolderImage();
        foreach (var path in customPaths)
        {
          var fobj = ViewModel.NewFileObject(path);
          if (fobj != null)
          {
            var fdata = new FileData(fobj);

            command = new FolderCommand(fdata.FullPath, fdata.Name, ViewModel)
            {
              Image = folderImage
            };
            context_menu.Items.Add(command);

            fobj.DeleteThis();

            itemAdded = true;
          }
        }
      }

      // Add current folder
      if (SupportOptions.ShowCustom())
      {
        // Offered only when the current folder is not already in the saved list, using an exact
        // string match.
        var folderExists = FolderExists(ViewModel.CurrentFolder());
        if (!folderExists)
        {
          command = new Eto.Forms.Command((sender, e) => { AddCurrentFolder(); })
          {
            MenuText = Localization.LocalizeString("Add current folder", 963),
            Image = Eto.Drawing.Icon.FromResource("RDK.Resources.add_current_folder.ico").WithSize(16, 16),
          };
          context_menu.Items.Add(command);
        }
      }

      if (itemAdded)
        context_menu.Items.AddSeparator();

      // Settings
      command = new Eto.Forms.Command((sender, e) => { OpenSettings(); })
      {
        MenuText = Localization.LocalizeString("Settings", 964),
        Image = Eto.Drawing.Icon.FromResource("RDK.Resources.libraries_settings.ico").WithSize(16, 16),
      };
      context_menu.Items.Add(command);

      // Download all library textures
      command = new Eto.Forms.Command((sender, e) => { DownloadAllLibraryTextures(); })
      {
        MenuText = Localization.LocalizeString("Download all library textures", 965),
        Image = Eto.Drawing.Icon.FromResource("RDK.Resources.download_all_library_textures.ico").WithSize(16, 16),
      };
      context_menu.Items.Add(command);

      context_menu.Closed += OnContextMenuClosed;
      context_menu.Show();
    }

    /// <summary>
    /// Detaches the handler from the menu and clears ContextMenu, so each menu is used for a single
    /// showing.
    /// </summary>
    private void OnContextMenuClosed(object sender, EventArgs e)
    {
      if (ContextMenu != null)
      {
        ContextMenu.Closed -= OnContextMenuClosed;
        ContextMenu = null;
      }
    }

    private void DownloadAllLibraryTextures()
    {
      RhinoApp.RunScript("_DownloadLibraryTextures", false);
    }

    /// <summary>
    /// Runs the command that opens the platform's settings page; on any other platform nothing
    /// happens.
    /// </summary>
    private void OpenSettings()
    {
      if (Rhino.Runtime.HostUtils.RunningOnOSX)
      {
        RhinoApp.RunScript("_PreferencesPage R", false);
      }
      else if (Rhino.Runtime.HostUtils.RunningOnWindows)
      {
        RhinoApp.RunScript("_OptionsPage _RenderLibraries", false);
      }
    }

    /// <summary>
    /// Rebuilds the option string with ";" between entries and no trailing separator. For example,
    /// saved "A;B" plus current folder "C" gives "A;B;C". No duplicate check is made here.
    /// </summary>
    private void AddCurrentFolder()
    {
      var customPaths = GetFolders();
      customPaths.Add(ViewModel.CurrentFolder());

      // Make the list
      var i = 0;
      var paths = "";
      foreach (var path in customPaths)
      {
        paths += path;
        if (i != customPaths.Count - 1)
          paths += ";";
        i++;
      }

      SupportOptions.SetCustomPaths(paths);
    }

    /// <summary>
    /// An empty option yields an empty list. Entries are kept exactly as split, so "A;;B" produces
    /// an empty middle entry.
    /// </summary>
    private List<string> GetFolders()
    {
      var customPaths = new List<string>();
      var folders = SupportOptions.CustomPaths();
      if (RdkUtilities.IsNotEmpty(folders))
      {
        var paths = folders.Split(';');
        for (var i = 0; i < paths.Length; i++)
          customPaths.Add(paths[i]);
      }

      return customPaths;
    }

    /// <summary>
    /// Uses case-sensitive ordinal string equality, so paths that differ only in letter case or in
    /// a trailing separator count as different folders.
    /// </summary>
    private bool FolderExists(string path)
    {
      var customPaths = GetFolders();
      foreach (var t in customPaths)
        if (t.Equals(path)) return true;

      return false;
    }
    #endregion

    #region PlugInBase

    // id (MUST match the class Guid)
    public static Guid PanelId
    {
      // Reads the Guid attribute on this class.
      get { return typeof(LibrariesDlg).GUID; }
    }

    private void HookViewModel()
    {
      if (!m_hook)
      {
        ViewModel.DataChanged += OnDataChanged;
        ViewModel.OnItemImageUpdate += OnImageUpdate;
        m_hook = true;
      }
    }

    private void UnHookViewModel()
    {
      if (m_hook)
      {
        ViewModel.DataChanged -= OnDataChanged;
        ViewModel.OnItemImageUpdate -= OnImageUpdate;
        m_hook = false;
      }
    }

    /// <summary>
    /// Ignores changes from other providers. The folder control is refreshed before the thumbnails.
    /// </summary>
    private void OnDataChanged(object sender, EventInfoArgs args)
    {
      if (args.DataType.Equals(ProviderIds.Libraries))
      {
        m_folder_ctrl.DisplayData();
        DisplayData();
      }
    }

    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);
    }

    protected override void OnShown(EventArgs e)
    {
      base.OnShown(e);
    }

    protected override void OnUnLoad(EventArgs e)
    {
      base.OnUnLoad(e);
    }

    #endregion

    #region IRhinoDocObserver

    /// <summary>
    /// Disposes only when the document that closed is the one this panel serves.
    /// </summary>
    public void RhinoDocClosed(RhinoDocObserverArgs e)
    {
      if (m_doc_serial.Equals(e.RuntimeSerialNumber))
        DisposeEditor();
    }

    public void ActiveRhinoDocChanged(RhinoDocObserverArgs e)
    {
    }

    #endregion

    #region IPanel
    /// <summary>
    /// After DisposeEditor has cleared the back end, the panel rebuilds its components, layout,
    /// drag-drop and path before hooking and redrawing.
    /// </summary>
    void IPanel.PanelShown(uint documentSerialNumber, ShowPanelReason reason)
    {
      if (m_back_end is null)
      {
        InitializeComponents();
        InitializeLayout();
        InitializeDragDrop(m_thumb_grid);
        SetPath();
      }

      HookViewModel();
      DisplayData();
    }

    /// <summary>
    /// Stops view-model updates while the panel is hidden; control events stay hooked until unload.
    /// </summary>
    void IPanel.PanelHidden(uint documentSerialNumber, ShowPanelReason reason)
    {
      if (ViewModel != null)
        UnHookViewModel();
    }

    void IPanel.PanelClosing(uint documentSerialNumber, bool onCloseDocument)
    {
      DisposeEditor();
    }

    #endregion

    /// <summary>
    /// Clearing m_back_end after disposing it means later calls skip disposal, and PanelShown sees
    /// null and rebuilds.
    /// </summary>
    private void DisposeEditor()
    {
      Content = null;

      if (ViewModel != null)
        UnHookViewModel();

      if (m_back_end != null)
      {
        m_back_end.Dispose();
        m_back_end = null;
      }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
        DisposeEditor();
      base.Dispose(disposing);
    }

    /// <summary>
    /// Builds the drag payload with one SetData per view-model drag item, keyed by that item's data
    /// id. Returns null when there is no view model or no drag collection.
    /// </summary>
    private Eto.Forms.DataObject gd()
    {
      if (ViewModel == null)
        return null;

      var rc = new Eto.Forms.DataObject();

      var ddDataCol = ViewModel.DragDropDataCollection;
      if (ddDataCol == null)
        return null;

      for (var i = 0; i < ddDataCol.Count(); ++i)
      {
        var ddData = ddDataCol.At(i);
        rc.SetData(ddData.Buffer(), ddData.DataId());
      }

      return rc;
    }
  }
}
