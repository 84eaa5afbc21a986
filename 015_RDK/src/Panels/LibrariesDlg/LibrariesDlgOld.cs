/*
 * A document-bound panel that browses a folder of library files as a grid or list of thumbnails,
 * driven by a view model whose native pointer is handed to a back end created for one document
 * serial. Navigation (back and forward, the folder control, the hamburger menu, double-clicking a
 * folder) sets the view model's current folder. The view model answers through DataChanged, which
 * either rebuilds the thumbs or dispatches an operation such as select, resize or rename. A folder
 * watcher rescans on disk changes, and a short suppression window skips the change caused by the
 * panel's own rename. Two flags keep the view model subscriptions and the control subscriptions
 * from being added twice, and handlers that push UI changes into the view model unhook it around
 * the call so they do not react to their own echo.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Eto.Drawing;
using Eto.Forms;
using Rhino.DocObjects;
using Rhino.ApplicationSettings;
using Rhino.UI.Controls;
using Rhino.UI;
using Rhino.Render.DataSources;
using Rhino.Render;
using Rhino.Runtime.InteropWrappers;
using RDK.DataSources;
using RDK.DragDrop;
using RDK.Utilities;
using RDK.Controls.Definitions;
using Rhino;

namespace RDK.Panels.LibrariesDlg
{
  /// <summary>
  /// PanelId reads typeof(LibrariesDlgOld).GUID, so this attribute value is the panel's identity.
  /// </summary>
  [System.Runtime.InteropServices.Guid("cd3ab54f-0213-4d30-b4f5-39a018e39604")]
  public class LibrariesDlgOld : Panel, IRhinoDocObserver, IPanel
  {
    /// <summary>
    /// Created in InitializeComponents before the back end, because the back end is initialized
    /// with its native pointer.
    /// </summary>
    private LibrariesViewModelOld ViewModel;
    /// <summary>
    /// Null before initialization and after DisposeEditor; PanelShown rebuilds every component when
    /// it finds this null.
    /// </summary>
    private RdkBackEnd m_back_end;
    /// <summary>
    /// True while DataChanged and OnItemImageUpdate are subscribed; makes HookViewModel and
    /// UnHookViewModel idempotent.
    /// </summary>
    private bool m_hook;
    /// <summary>
    /// True while the grid, button, slider and view-mode events are subscribed; makes Register and
    /// UnRegisterControlEvents idempotent.
    /// </summary>
    private bool m_control_hook;
    private RDK.Panels.LibsFileExp.FolderControl m_folder_ctrl;
    /// <summary>
    /// Last folder shown. DisplayData compares it with the view model's folder to choose a full
    /// rebuild or an image refresh; setting it to null forces a rebuild.
    /// </summary>
    private string m_current_folder;
    /// <summary>
    /// Thumbs currently in the grid; OnImageUpdate searches it and CreateThumbView reuses its
    /// images.
    /// </summary>
    private ArrayList m_thumbs_list;
    private ThumbView m_thumb_grid;
    private RDK.Panels.LibsFileExp.LibraryFolderWatcher m_folder_watcher;
    /// <summary>
    /// UTC deadline before which one watcher notification is swallowed; MinValue means nothing is
    /// suppressed.
    /// </summary>
    private DateTime m_ignore_disk_change_until = DateTime.MinValue;
    private const int GridSpacing = 10;
    private const int ListSpacing = 1;
    private RDK.Controls.NavigationImageButton m_forward_button;
    private RDK.Controls.NavigationImageButton m_back_button;
    private ImageButton m_hamburger_button;
    private readonly UInt32 m_doc_serial;
    /// <summary>
    /// Mouse-down point; a drag starts only once the pointer has moved Drag.DragOffset away from
    /// it.
    /// </summary>
    private PointF m_startLocation = PointF.Empty;
    private Rhino.UI.Controls.Slider m_thumb_size_slider;

    private SegmentedButton m_view_buttons;
    private ButtonSegmentedItem m_grid_btn;
    private ButtonSegmentedItem m_list_btn;
    /// <summary>
    /// Settings key under which the grid or list view mode is saved and loaded.
    /// </summary>
    private const string SettingsChildKey = "FileExplorer";
    /// <summary>
    /// Data format for a UTF-8 list of paths separated by NUL, written by CreateDragDataObject and
    /// read back by GetDroppedFiles.
    /// </summary>
    private const string LibrariesFilenameDataId = "com.teltera.rhino.libraries.filename";

    /// <summary>
    /// Components must exist before the layout and drag setup that use them, and SetInitialFolder
    /// needs the view model. Control events start unhooked, so the unregister call does nothing and
    /// ApplyViewMode leaves them off; RegisterControlEvents then hooks them once. View model events
    /// are hooked only in PanelShown.
    /// </summary>
    public LibrariesDlgOld(UInt32 doc_serial)
    {
      ID = Guid.NewGuid().ToString();
      m_doc_serial = doc_serial;

      InitializeComponents();
      InitializeLayout();
      InitializeDragDrop(m_thumb_grid);

      SetInitialFolder();


      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;

      UnRegisterControlEvents();
      ApplyViewMode();
      RegisterControlEvents();
    }

    /// <summary>
    /// With the default location option set, returns the native libraries root; otherwise returns
    /// the custom path with environment variables expanded.
    /// </summary>
    public string RenderContentFolder()
    {
      if(SupportOptions.FileExplorer_UseDefaultLocation())
        return GetRdkLibrariesFolder();

      var path = SupportOptions.FileExplorer_CustomPath();
      return path.ExpandEnvVarsInFileName();
    }

    /// <summary>
    /// Chooses the start folder from the initial-location option; any other option value, or an
    /// empty result, falls back to the libraries root.
    /// </summary>
    private void SetInitialFolder()
    {
      var folder = "";

      // Check the FileExplorer settings to see what the initial folder should be
      var initial = SupportOptions.FileExplorer_InitialLocation();
      switch (initial)
      {
        case SupportOptions.RdkInitialLocation.RenderContent:
          folder = RenderContentFolder();
          break;

        case SupportOptions.RdkInitialLocation.LastNavigatedLocation:
          folder = SupportOptions.FileExplorer_LastNavigatedLocation();
          break;

        case SupportOptions.RdkInitialLocation.CustomFolder:
          folder = SupportOptions.FileExplorer_InitialLocationCustomFolder();
          folder = folder.ExpandEnvVarsInFileName();
          break;
      }

      // If for some reason nothing was specified, default to the rendercontent folder
      if (folder.IsEmpty())
        folder = GetRdkLibrariesFolder();

      ViewModel.SetCurrentFolder(folder);
    }

    /// <summary>
    /// The native call fills a StringHolder; a null result becomes an empty string before Safe() is
    /// applied.
    /// </summary>
    private string GetRdkLibrariesFolder()
    {
      using (var holder = new StringHolder())
      {
        var pHolder = holder.NonConstPointer();
        UnsafeNativeMethods.Rdk_Globals_RhRdkLibrariesRootFolder(pHolder);
        return (holder.ToString() ?? "").Safe();
      }
    }

    private void SetPathToRenderContentLibrariesFolder()
    {
      string folder = RenderContentFolder();
      ViewModel.SetCurrentFolder(folder);
    }

    /// <summary>
    /// Changes folder only when the native call reports that it found the documents folder.
    /// </summary>
    private void SetPathToDocumentsFolder()
    {
      using (var holder = new StringHolder())
      {
        var pHolder = holder.NonConstPointer();
        if (UnsafeNativeMethods.CRhinoFileUtilities_GetMyDocumentsFolder(pHolder))
          ViewModel.SetCurrentFolder((holder.ToString() ?? "").Safe());
      }
    }

    /// <summary>
    /// Also called from PanelShown after DisposeEditor, so every call creates a new watcher, view
    /// model, back end and set of controls.
    /// </summary>
    private void InitializeComponents()
    {
      m_folder_watcher = new LibsFileExp.LibraryFolderWatcher(false, OnFolderChangedOnDisk);

      ViewModel = new LibrariesViewModelOld();
      var pViewModel = ViewModel.CppPointer;
      m_back_end = new RdkBackEnd(UnsafeNativeMethods.RhRdkInitializeLibrariesBackEnd(m_doc_serial, pViewModel));

      m_grid_btn = new ButtonSegmentedItem
      {
        ToolTip = Localization.LocalizeString("Grid view", 358),
        Image = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_LibrariesGridSvg, new Eto.Drawing.Size(14, 14)),
      };

      m_list_btn = new ButtonSegmentedItem
      {
        ToolTip = Localization.LocalizeString("List view", 389),
        Image = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_LibrariesListSvg, new Eto.Drawing.Size(14, 14)),
      };

      m_view_buttons = new SegmentedButton();
      m_view_buttons.Style = "nofocusnoborder";
      // Multiple selection lets ApplyViewMode set each segment's Selected state directly; it keeps
      // exactly one of the two selected.
      m_view_buttons.SelectionMode = SegmentedSelectionMode.Multiple;
      m_view_buttons.Items.Add(m_grid_btn);
      m_view_buttons.Items.Add(m_list_btn);

      m_thumb_grid = new ThumbView
      {
        AllowNameEdit = true,
        Spacing = LibrariesDlgOld.GridSpacing,
        Padding = LibrariesDlgOld.GridSpacing,
        ShowThumbnailBorders = false,
      };

      // Initial thumb size comes from the view model so it matches the stored size percentage.
      var size = ViewModel.GetPixelSize();
      m_thumb_grid.ThumbSize = new Eto.Drawing.Size(size.Width, size.Height);

      m_folder_ctrl = new LibsFileExp.FolderControl(ViewModel);

      m_back_button = new RDK.Controls.NavigationImageButton(RDK.Controls.NavigationButtonType.Left) { Width = 20, Height = 20 };

      m_forward_button = new RDK.Controls.NavigationImageButton(RDK.Controls.NavigationButtonType.Right) { Width = 20, Height = 20 };
      m_thumb_size_slider = new Rhino.UI.Controls.Slider(null, true);
      m_thumb_size_slider.DrawNumberUnderPoint = false;
      m_thumb_size_slider.ToolTip = Localization.LocalizeString("Preview size slider", 2192);
      m_thumb_size_slider.Height = 12;
      m_thumb_size_slider.DrawBarColor = false;
      m_thumb_size_slider.NewUIStyle = true;
      m_thumb_size_slider.BallMarker = true;

      m_hamburger_button = new ImageButton(Rhino.Resources.ResourceIds.Svg_PanelsHamburgerSvg, Localization.LocalizeString("Libraries menu", 444));
      m_hamburger_button.ToolTip = Localization.LocalizeString("Menu", 2042);
    }

    /// <summary>
    /// Builds a top bar (back/forward, folder control, hamburger), the thumb grid beneath it, and a
    /// bottom bar with the size slider and view buttons; only the grid's row grows with the panel
    /// height.
    /// </summary>
    private void InitializeLayout()
    {
      var leftSpacer = new TableLayout
      {
        Rows = {
          new TableRow(new TableCell(m_back_button, false), new TableCell(m_forward_button, false)),
        }
      };

      // The null rows are spacers above and below the slider row.
      var sizer = new TableLayout
      {
        Spacing = new Size(5, 5),
        Rows = {
          null, //top
          new TableRow(new TableCell(m_thumb_size_slider, true)),
          null, //bottom
        }
      };

      var l4 = new TableLayout
      {
        Spacing = new Size(5, 5),
        Rows = {
            new TableRow(new TableCell(sizer, true), new TableCell(m_view_buttons, false)),
        }
      };

      m_folder_ctrl.Padding = new Padding(2, 0, 2, 0);

      var l3 = new TableLayout()
      {
        Padding = 2,
        Rows =
{
            new TableRow(
              new TableCell(leftSpacer, false),
                 new TableCell(m_folder_ctrl, true),
                 new TableCell(m_hamburger_button, false)
            ),
        }
      };

      var l5 = new TableLayout
      {
        Rows = {
            new TableRow(l3),
            new TableRow(m_thumb_grid),
        }
      };

      var topTable = new RhinoPanelTableLayout()
      {
        Rows = {
            new TableRow(l5){ ScaleHeight = true },
            new TableRow(l4){ ScaleHeight = false }
        },
      };

      m_thumb_grid.Padding = 2;

      Content = topTable;
    }

    /// <summary>
    /// Returns the first selected thumb in grid order, or null when nothing is selected.
    /// </summary>
    private Thumb GetSelectedThumb()
    {
      foreach (Thumb thumb in m_thumb_grid.Items)
      {
        if (thumb.Selected)
          return thumb;
      }
      return null;
    }

    /// <summary>
    /// Wires drag out of the grid (mouse down and move) and drop into it (enter, over, leave, drop)
    /// on the given control.
    /// </summary>
    private void InitializeDragDrop(Control con)
    {
      con.AllowDrop = true;

      con.MouseDown += (sender, e) =>
      {
        m_startLocation = e.Location;
      };

      con.MouseMove += (sender, e) =>
      {
        // Only a primary-button move farther than DragOffset from the mouse-down point starts a
        // drag, and only from a file thumb.
        if (e.Buttons == MouseButtons.Primary)
        {
          if (m_startLocation.Distance(e.Location) < Drag.DragOffset)
            return;

          if (ViewModel == null)
            return;

          var loc = e.Location;
          var thumb = m_thumb_grid.GetThumbOnLocation(new Point(loc));
          if (null == thumb)
            return;

          var filedata = thumb.Data as LibsFileExp.FileData;
          if (null == filedata)
            return;

          // Folders are not dragged
          if (filedata.IsFolder)
            return;

          // Dragging an unselected thumb first makes it the only selection. The view model is
          // unhooked during SetSelection so any DataChanged it raises is not handled here.
          if (!thumb.Selected)
          {
            var sel = new FileNameCollection();
            sel.Add(filedata.FullPath);
            UnHookViewModel();
            ViewModel.SetSelection(sel);
            thumb.Selected = true;
            HookViewModel();
          }

          var data_object = CreateDragDataObject();
          if (null == data_object)
            return;

          // Copy, Link and Move are all offered; the drop target picks the effect.
          this.DoDragDrop(data_object, DragEffects.Copy | DragEffects.Link | DragEffects.Move);
          e.Handled = true;
        }
      };

      con.DragEnter += (sender, e) =>
      {
        UpdateDragEffects(e);
      };

      con.DragLeave += (sender, e) =>
      {
        UpdateDragEffects(e);
      };

      con.DragOver += (sender, e) =>
      {
        UpdateDragEffects(e);
      };

      con.DragDrop += (sender, e) =>
      {
        ReceiveDroppedFiles(e.Data);
      };
    }

    /// <summary>
    /// Collects local paths from file URIs (non-file URIs are skipped) and from the custom format,
    /// split on NUL, LF and CR with empty pieces dropped and each name trimmed. For a buffer
    /// "a.rmtl\0b.rmtl\0" this adds "a.rmtl" and "b.rmtl". Null data gives an empty list, and a
    /// path present in both forms is listed twice.
    /// </summary>
    private List<string> GetDroppedFiles(Eto.Forms.DataObject data)
    {
      var files = new List<string>();
      if (data == null)
        return files;

      if (data.ContainsUris && data.Uris != null)
      {
        foreach (var uri in data.Uris)
        {
          if (uri != null && uri.IsFile)
            files.Add(uri.LocalPath);
        }
      }

      if (data.Contains(LibrariesDlgOld.LibrariesFilenameDataId))
      {
        var buffer = data.GetData(LibrariesDlgOld.LibrariesFilenameDataId);
        if (buffer != null)
        {
          var text = Encoding.UTF8.GetString(buffer);
          foreach (var name in text.Split(new[] { '\0', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries))
          {
            files.Add(name.Trim());
          }
        }
      }

      return files;
    }

    /// <summary>
    /// A drop is accepted when at least one path can be read from it.
    /// </summary>
    private bool CanReceiveDroppedFiles(Eto.Forms.DataObject data)
    {
      return GetDroppedFiles(data).Count > 0;
    }

    /// <summary>
    /// Copies each existing dropped file into the current folder, skipping missing files and files
    /// already in that folder, renaming on name clashes, and printing a message for each copy that
    /// throws without stopping the rest. Copied files become the selection, the thumbs are rebuilt
    /// so they appear, and the grid scrolls to the first one.
    /// </summary>
    private void ReceiveDroppedFiles(Eto.Forms.DataObject data)
    {
      if (ViewModel == null)
        return;

      var files = GetDroppedFiles(data);
      if (files.Count == 0)
        return;

      var folder = ViewModel.CurrentFolder();
      if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
        return;

      var copied = new List<string>();
      foreach (var file in files)
      {
        try
        {
          if (!File.Exists(file))
            continue;

          var destination = Path.Combine(folder, Path.GetFileName(file));

          // Dropping a file onto its own folder does nothing
          if (string.Equals(Path.GetFullPath(file), Path.GetFullPath(destination), StringComparison.OrdinalIgnoreCase))
            continue;

          destination = GetUniqueDestinationPath(destination);
          File.Copy(file, destination);
          copied.Add(destination);
        }
        catch (Exception ex)
        {
          RhinoApp.WriteLine(string.Format(Localization.LocalizeString("Could not copy \"{0}\" to the library: {1}", 2220), file, ex.Message));
        }
      }

      if (copied.Count > 0)
      {
        using (var sel = new FileNameCollection())
        {
          foreach (var path in copied)
          {
            sel.Add(path);
          }

          UnHookViewModel();
          ViewModel.SetSelection(sel);
          HookViewModel();
        }

        CreateThumbView();
        LibsFileExp.LibrariesDlg.ScrollToFirstSelectedThumb(m_thumb_grid);
      }
    }

    /// <summary>
    /// Appends " (n)" before the extension, starting at 1, until the name is free. With "wood.rmtl"
    /// and "wood (1).rmtl" both present the result is "wood (2).rmtl". Only files are checked, not
    /// folders.
    /// </summary>
    private static string GetUniqueDestinationPath(string path)
    {
      if (!File.Exists(path))
        return path;

      var folder = Path.GetDirectoryName(path);
      var name = Path.GetFileNameWithoutExtension(path);
      var extension = Path.GetExtension(path);

      var index = 1;
      while (true)
      {
        var candidate = Path.Combine(folder, string.Format("{0} ({1}){2}", name, index, extension));
        if (!File.Exists(candidate))
          return candidate;

        index++;
      }
    }

    /// <summary>
    /// For a changed folder, rebuilds the thumbs; for the same folder, only requests images again.
    /// Both paths then reapply the view mode and update the navigation buttons. Nothing happens
    /// when the view model has no current folder.
    /// </summary>
    private void DisplayData()
    {
      // If we got the new folder, ask it's children.
      bool new_folder = false;
      if (m_current_folder != ViewModel.CurrentFolder())
      {
        m_current_folder = ViewModel.CurrentFolder();
        new_folder = true;
      }

      if (null == m_current_folder)
        return;

      // Watch is called on every display, including when the folder has not changed.
      m_folder_watcher?.Watch(m_current_folder);
      if (new_folder)
        CreateThumbView();
      else
        ViewModel.GetImages();

      ApplyViewMode();

      EnableDisableControls();
    }

    /// <summary>
    /// Inside the suppression window only the first notification is dropped and the window is
    /// cleared, so a second change still triggers a refresh.
    /// </summary>
    private void OnFolderChangedOnDisk()
    {
      if (DateTime.UtcNow < m_ignore_disk_change_until)
      {
        m_ignore_disk_change_until = DateTime.MinValue;
        return;
      }

      RefreshFromDisk();
    }


    /// <summary>
    /// Does nothing once the back end is disposed. Refreshes the folder control, then clears the
    /// cached folder so DisplayData treats the folder as new and rebuilds.
    /// </summary>
    private void RefreshFromDisk()
    {
      if (m_back_end == null)
        return;

      m_folder_ctrl.DisplayData();

      // Force a rescan of the current folder's data
      m_current_folder = null;
      DisplayData();
    }

    /// <summary>
    /// Images are keyed by full path, ignoring case, and copied onto matching new thumbs; GetImages
    /// then requests fresh images, which arrive through OnImageUpdate.
    /// </summary>
    private void CreateThumbView()
    {
      // Preserve images already loaded so old content stays visible until new thumbnails arrive
      var preserved_images = new Dictionary<string, Eto.Drawing.Image>(StringComparer.OrdinalIgnoreCase);
      if (m_thumbs_list != null)
      {
        foreach (Thumb t in m_thumbs_list)
        {
          var filedata = t.Data as LibsFileExp.FileData;
          if (filedata != null && t.Image != null)
            preserved_images[filedata.FullPath] = t.Image;
        }
      }

      m_thumbs_list = ViewModel.GetCurrentFolderContent();

      // Restore preserved images into the new thumbs list
      foreach (Thumb t in m_thumbs_list)
      {
        var filedata = t.Data as LibsFileExp.FileData;
        if (filedata != null && preserved_images.TryGetValue(filedata.FullPath, out var img))
          t.Image = img;
      }

      m_thumb_grid.Items = m_thumbs_list;
      ViewModel.GetImages();
    }

    /// <summary>
    /// Back and forward are enabled only when the view model's history allows that direction.
    /// </summary>
    private void EnableDisableControls()
    {
      m_back_button.Enabled = ViewModel.CanGoBackwards();
      m_forward_button.Enabled = ViewModel.CanGoForwards();
    }

    /// <summary>
    /// Finds the first thumb whose title equals the file name and ignores updates with no match.
    /// The image is set through AsyncInvoke so the grid is updated on the UI thread.
    /// </summary>
    private void OnImageUpdate(object sender, ImageUpdateEventArgs e)
    {
      Thumb twl = null;

      foreach (Thumb t in m_thumbs_list)
      {
        if (t.Title.Equals(e.FileData.Name))
        {
          twl = t;
          break;
        }
      }

      if (twl == null)
        return;

      Application.Instance.AsyncInvoke(() =>
      {
        twl.Image = e.FileData.Image;
        m_thumb_grid.UpdateThumb(twl);
      });
    }

    /// <summary>
    /// Fills the large bitmap with the panel's background color, then centres the small one on it.
    /// For 100x100 and 60x40 the small image is drawn at (20, 30); a small image larger than the
    /// large one gets negative offsets.
    /// </summary>
    public void DrawImageOnTop(Bitmap largeBmp, Bitmap smallBmp)
    {
      // Centre image on this one
      var g = new Graphics(largeBmp);
      g.FillRectangle(BackgroundColor, 0, 0, largeBmp.Width, largeBmp.Height);

      var cxX = (largeBmp.Width - smallBmp.Width) / 2;
      var cxY = (largeBmp.Height - smallBmp.Height) / 2;

      g.DrawImage(smallBmp, new Point(cxX, cxY));
      g.Dispose();
    }

    /// <summary>
    /// Sends the full paths of all selected file thumbs to the view model, unhooked so its change
    /// notification is not handled here.
    /// </summary>
    private void OnThumbSelectionChangedEvent(object sender, EventArgs e)
    {
      var sel = new FileNameCollection();
      foreach (Thumb item in m_thumb_grid.Items)
      {
        if (item.Selected)
        {
          var data = item.Data as LibsFileExp.FileData;
          if (null != data)
            sel.Add(data.FullPath);
        }
      }

      UnHookViewModel();
      ViewModel.SetSelection(sel);
      HookViewModel();
    }

    private void OnContextMenu(object sender, EventArgs e)
    {
      CreateFileMenu();
    }

    /// <summary>
    /// Load and unload re-register and drop control events; the flag makes repeated calls harmless.
    /// </summary>
    private void OnLoadComplete(object sender, EventArgs e)
    {
      RegisterControlEvents();
    }

    private void OnUnLoad(object sender, EventArgs e)
    {
      UnRegisterControlEvents();
    }

    /// <summary>
    /// Both context menu events go to the same handler, so clicking empty space or a thumb builds
    /// the same file menu.
    /// </summary>
    private void RegisterControlEvents()
    {
      if (!m_control_hook)
      {
        m_thumb_grid.OnSelectionChangedEvent += OnThumbSelectionChangedEvent;
        m_thumb_grid.OnThumbClickEvent += OnThumbEvent;
        m_thumb_grid.OnContextMenuEvent += OnContextMenu;
        m_thumb_grid.OnThumbContextMenuEvent += OnContextMenu;
        m_thumb_grid.OnItemRenamedEvent += OnItemRenamed;

        m_back_button.MouseUp += OnBackButtonClick;
        m_forward_button.MouseUp += OnForwardButtonClick;
        m_hamburger_button.MouseUp += OnMenuClick;

        m_thumb_size_slider.PropertyChanged += ThumbSizeChanged;

        m_grid_btn.Click += GridModeClick;
        m_list_btn.Click += ListModeClick;

        m_control_hook = true;
      }
    }

    private void UnRegisterControlEvents()
    {
      if (m_control_hook)
      {
        m_thumb_grid.OnSelectionChangedEvent -= OnThumbSelectionChangedEvent;
        m_thumb_grid.OnThumbClickEvent -= OnThumbEvent;
        m_thumb_grid.OnContextMenuEvent -= OnContextMenu;
        m_thumb_grid.OnThumbContextMenuEvent -= OnContextMenu;
        m_thumb_grid.OnItemRenamedEvent -= OnItemRenamed;

        m_back_button.MouseUp -= OnBackButtonClick;
        m_forward_button.MouseUp -= OnForwardButtonClick;
        m_hamburger_button.MouseUp -= OnMenuClick;

        m_thumb_size_slider.PropertyChanged -= ThumbSizeChanged;

        m_grid_btn.Click -= GridModeClick;
        m_list_btn.Click -= ListModeClick;

        m_control_hook = false;
      }
    }

    private void GridModeClick(object sender, EventArgs e)
    {
      SetViewMode((uint)ViewModeEnum.GridView);
    }

    private void ListModeClick(object sender, EventArgs e)
    {
      SetViewMode((uint)ViewModeEnum.ListView);
    }
    /// <summary>
    /// Reads the stored mode through the shared LibrariesDlg helper under SettingsChildKey.
    /// </summary>
    private UInt32 GetViewMode()
    {
      UInt32 mode;
      LibsFileExp.LibrariesDlg.LoadViewMode(LibrariesDlgOld.SettingsChildKey, out mode);
      return mode;
    }

    /// <summary>
    /// Persists the mode first, because ApplyViewMode reads it back from settings.
    /// </summary>
    private void SetViewMode(UInt32 mode)
    {
      LibsFileExp.LibrariesDlg.SaveViewMode(LibrariesDlgOld.SettingsChildKey, mode);
      ApplyViewMode();
    }

    /// <summary>
    /// Control events are switched off while the segment buttons and slider are set, so those
    /// assignments do not fire GridModeClick or ThumbSizeChanged; they are switched back on only if
    /// they were on before. Any stored value other than ListView is shown as grid.
    /// </summary>
    private void ApplyViewMode()
    {
      if (ViewModel == null)
        return;

      bool is_hooked = m_control_hook;
      UnRegisterControlEvents();

      var is_list_view = ((int)ViewModeEnum.ListView) == (GetViewMode());

      m_grid_btn.Selected = !is_list_view;
      m_list_btn.Selected = is_list_view;

      m_thumb_grid.Spacing = (is_list_view) ? LibrariesDlgOld.ListSpacing : LibrariesDlgOld.GridSpacing;
      m_thumb_grid.Mode = (is_list_view) ? ThumbView.ViewMode.List : ThumbView.ViewMode.Grid;

      m_thumb_size_slider.Value1 = ViewModel.GetSizePercentage();
      var size = ViewModel.GetPixelSize();
      m_thumb_grid.ThumbSize = new Eto.Drawing.Size(size.Width, size.Height);

      if (is_hooked)
        RegisterControlEvents();
    }

    /// <summary>
    /// Pushes the percentage to the view model while unhooked, then resizes the grid at once. New
    /// images are requested only for the "OnEndChanged" property, so a drag resizes continuously
    /// but renders once at the end.
    /// </summary>
    private void ThumbSizeChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      UnHookViewModel();
      ViewModel.SetSizePercentage((int)m_thumb_size_slider.Value1.Value);
      HookViewModel();

      var size = ViewModel.GetPixelSize();
      m_thumb_grid.ThumbSize = new Eto.Drawing.Size(size.Width, size.Height);

      if (Equals(e.PropertyName, "OnEndChanged"))
        ViewModel.GetImages();
    }

    private void OnMenuClick(object sender, EventArgs e)
    {
      CreateHamburgerMenu();
    }

    private void OnForwardButtonClick(object sender, EventArgs e)
    {
      ViewModel.GoForwards();
    }

    private void OnBackButtonClick(object sender, EventArgs e)
    {
      ViewModel.GoBackwards();
    }

    /// <summary>
    /// Only a double-click on a folder navigates into it; double-clicking a file does nothing here.
    /// </summary>
    private void OnThumbEvent(object sender, ThumbView.ThumbEventArgs e)
    {
      if (e.ClickTypeValue == ThumbView.ThumbClickType.DoubleClick)
      {
        Thumb thumb = e.Thumb;
        var data = thumb.Data as LibsFileExp.FileData;
        if (data.IsFolder)
          ViewModel.SetCurrentFolder(data.FullPath);
      }
    }

    /// <summary>
    /// Gets the image for the current folder from a native file object, releasing it with
    /// DeleteThis; returns null when the current path is not a folder or has no image.
    /// </summary>
    private Bitmap GetFolderImage()
    {
      var fo = ViewModel.NewFileObject(ViewModel.CurrentFolder());
      if (fo != null)
      {
        if (fo.IsFolder())
        {
          var img = fo.GetImage();
          fo.DeleteThis();
          if (img != null)
            return img.ToEto();
        }
      }

      return null;
    }

    /// <summary>
    /// Puts the view submenu first, then the view model's file commands with their separators.
    /// Assigning ContextMenu lets OnContextMenuClosed detach it afterwards.
    /// </summary>
    private void CreateFileMenu()
    {
      // Menu for a file
      var menu = new ContextMenu();
      ContextMenu = menu;

      AddViewMenu(menu);

      var cmds = ViewModel.GetCommands(true);
      var count = cmds.Count();
      for (var i = 0; i < count; i++)
      {
        var cmd = cmds.At(i);
        var c = new FileCommand(cmd);
        menu.Items.Add(c);
        if (cmd.MenuSeparatorAfter)
          menu.Items.AddSeparator();
      }

      menu.Closed += OnContextMenuClosed;
      menu.Show();
    }

    /// <summary>
    /// The grid entry is checked for any stored mode other than ListView, matching ApplyViewMode.
    /// </summary>
    private void AddViewMenu(ContextMenu menu)
    {
      var mode = GetViewMode();

      var grid_button = new CheckCommand((sender, e) => { SetViewMode((uint)ViewModeEnum.GridView); })
      { MenuText = Localization.LocalizeString("Grid view", 358), Checked = !(((int)ViewModeEnum.ListView) == (mode)) };
      var list_button = new CheckCommand((sender, e) => { SetViewMode((uint)ViewModeEnum.ListView); })
      { MenuText = Localization.LocalizeString("List view", 389), Checked = ((int)ViewModeEnum.ListView) == (mode) };

      var change_view = new SubMenuItem { Text = Localization.LocalizeString("View", 2263) };
      change_view.Items.Add(grid_button);
      change_view.Items.Add(list_button);

      menu.Items.Add(change_view);
      menu.Items.AddSeparator();
    }

    /// <summary>
    /// Builds the render content, documents and custom folder entries as the options allow, with
    /// separators only after groups that added items. "Add current folder" is shown when custom
    /// folders are enabled and the current folder is not in the list, and Settings is always last.
    /// </summary>
    private void CreateHamburgerMenu()
    {
      var menu = new ContextMenu();
      ContextMenu = menu;

      var have_action = false;
      Command cmd = null;

      var renderContent = SupportOptions.FileExplorer_ShowRenderContent();
      if (renderContent)
      {
        cmd = new Command((sender, e) => { SetPathToRenderContentLibrariesFolder(); })
        {
          MenuText = Localization.LocalizeString("Render Content", 961),
          Image = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_contentsSvg, new Eto.Drawing.Size(16, 16))
        };
        menu.Items.Add(cmd);

        have_action = true;
      }

      if (SupportOptions.FileExplorer_ShowDocuments())
      {
        cmd = new Command((sender, e) => { SetPathToDocumentsFolder(); })
        {
          MenuText = Localization.LocalizeString("Documents", 962),
          Image = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_documentsFolderSvg, new Eto.Drawing.Size(16, 16))
        };
        menu.Items.Add(cmd);

        have_action = true;
      }

      var folders = GetCustomFolders();
      if (SupportOptions.FileExplorer_ShowCustom() && folders.Count() > 0)
      {
        if (have_action)
          menu.Items.AddSeparator();

        var folderImage = GetFolderImage();
        foreach (var folder in folders)
        {
          var fo = ViewModel.NewFileObject(folder);
          if (fo != null)
          {
            var data = new LibsFileExp.FileData(fo);
            cmd = new FolderCommand(data.FullPath, data.Name, ViewModel);
            cmd.Image = folderImage;
            menu.Items.Add(cmd);

            fo.DeleteThis();

            have_action = true;
          }
        }
      }

      if (SupportOptions.FileExplorer_ShowCustom() && !FolderIsInCustomFolderList(ViewModel.CurrentFolder()))
      {
        cmd = new Command((sender, e) => { AddCurrentFolder(); })
        {
          MenuText = Localization.LocalizeString("Add current folder", 963),
          Image = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_addCurrentLocationSvg, new Eto.Drawing.Size(16, 16))
        };
        menu.Items.Add(cmd);
      }

      if (have_action)
        menu.Items.AddSeparator();

      cmd = new Command((sender, e) => { OpenSettings(); })
      {
        MenuText = Localization.LocalizeString("Settings", 964),
        Image = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.GearWhiteSvg, new Eto.Drawing.Size(16, 16))
      };
      menu.Items.Add(cmd);

      menu.Closed += OnContextMenuClosed;
      menu.Show();
    }

    /// <summary>
    /// Detaches the handler and clears ContextMenu so the next menu starts fresh.
    /// </summary>
    private void OnContextMenuClosed(object sender, EventArgs e)
    {
      if (ContextMenu != null)
      {
        ContextMenu.Closed -= OnContextMenuClosed;
        ContextMenu = null;
      }
    }

    /// <summary>
    /// The preferences command name differs between Windows and other platforms.
    /// </summary>
    private void OpenSettings()
    {
      string script = "_PreferencesPage _FileExplorer";
      if (Rhino.Runtime.HostUtils.RunningOnWindows)
        script = "_OptionsPage _FileExplorer";

      RhinoApp.RunScript(script, false);
    }

    /// <summary>
    /// Appends the current folder and rejoins the list with ';'; for ["A", "B"] plus "C" the stored
    /// string is "A;B;C". Entries are saved in their expanded form because GetCustomFolders has
    /// already expanded them.
    /// </summary>
    private void AddCurrentFolder()
    {
      var folders = GetCustomFolders();
      folders.Add(ViewModel.CurrentFolder());

      var count = 0;
      var folder_string = "";
      foreach (var f in folders)
      {
        folder_string += f;

        if (count != folders.Count() - 1)
          folder_string += ";";

        count++;
      }

      SupportOptions.FileExplorer_SetCustomPathList(folder_string);
    }

    /// <summary>
    /// Splits the stored list on ';' and expands environment variables in each entry; an empty
    /// setting gives an empty list, and empty segments are kept.
    /// </summary>
    private List<string> GetCustomFolders()
    {
      var folders = new List<string>();
      var list = SupportOptions.FileExplorer_CustomPathList();
      if (list.IsNotEmpty())
      {
        var paths = list.Split(';');
        foreach (var path in paths)
        {
          var folder = path.ExpandEnvVarsInFileName();
          folders.Add(folder);
        }
      }
      return folders;
    }

    /// <summary>
    /// Exact, case-sensitive comparison against the expanded entries.
    /// </summary>
    private bool FolderIsInCustomFolderList(string folder)
    {
      var folders = GetCustomFolders();
      foreach (var f in folders)
      {
        if (f == folder)
          return true;
      }
      return false;
    }

    public static Guid PanelId => typeof(LibrariesDlgOld).GUID;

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
    /// Handles only the Libraries provider. A zero event pointer means a general change, so the
    /// folder control and the content are redisplayed; otherwise the operation is dispatched and
    /// unknown ones are ignored.
    /// </summary>
    private void OnDataChanged(object sender, Rhino.UI.Controls.DataSource.EventInfoArgs args)
    {
      if (Equals(args.DataType, Rhino.UI.Controls.DataSource.ProviderIds.Libraries))
      {
        if (IntPtr.Zero == args.EventInfoPtr)
        {
          m_folder_ctrl.DisplayData();
          DisplayData();
        }
        else
        {
          var e_info = new LibrariesEventInfo(args.EventInfoPtr);

          switch (e_info.Operation())
          {
            case LibrariesEventInfo.Operations.Select:
              HandleEventInfoSelect();
              break;
            case LibrariesEventInfo.Operations.ThumbSize:
              HandleEventInfoThumbSize();
              break;
            case LibrariesEventInfo.Operations.SelectAll:
              HandleEventInfoSelectAll();
              break;
            case LibrariesEventInfo.Operations.Refresh:
              RefreshFromDisk();
              break;
            case LibrariesEventInfo.Operations.Rename:
              HandleEventInfoRename();
              break;
            default:
              break;
          }
        }
      }
    }

    /// <summary>
    /// A full rescan rebuilds the thumbs before scrolling, so the new selection is visible.
    /// </summary>
    private void HandleEventInfoSelect()
    {
      RefreshFromDisk();
      LibsFileExp.LibrariesDlg.ScrollToFirstSelectedThumb(m_thumb_grid);
    }

    /// <summary>
    /// When the view model has requested a rename, starts inline editing on the first selected
    /// thumb and turns the request off so it is handled once.
    /// </summary>
    private void HandleEventInfoRename()
    {
      FileRename rename = ViewModel.GetRename();
      if (rename != null)
      {
        if (rename.On())
        {
          if (GetSelectedThumb() is Thumb edit)
            m_thumb_grid.Edit(edit);

          rename.SetOn(false);
        }
      }
    }

    /// <summary>
    /// The new name is joined to the item's original folder. The suppression window is set before
    /// Execute because the rename itself makes the watcher fire; on failure it is cleared. The
    /// title is set from filedata.Name either way, so a failed rename puts the old name back.
    /// </summary>
    private void OnItemRenamed(object sender, ThumbView.ItemRenamedEventArgs e)
    {
      FileRename rename = ViewModel.GetRename();
      if (rename != null)
      {
        var thumb = e.thumb as LibsFileExp.LibrariesThumbnail;
        if (thumb != null)
        {
          var filedata = thumb.Data as LibsFileExp.FileData;
          if (filedata != null)
          {
            // Combine the folder path with the new name, in case the
            // user left or entered a path when editing the item's name
            var folder = System.IO.Path.GetDirectoryName(filedata.FullPath);
            var newpath = System.IO.Path.Combine(folder, e.new_name);

            // Suppress the folder-on-disk watcher briefly, since our own
            // RenameOnDisk operation will generate a file system change event
            m_ignore_disk_change_until = DateTime.UtcNow.AddSeconds(2);

            if (rename.Execute(filedata.FullPath, newpath))
            {
              filedata.Name = e.new_name;
              filedata.FullPath = newpath;
              if (filedata.IsFolder)
                m_folder_ctrl.DisplayData();
            }
            else
            {
              // Rename failed, don't bother suppressing folder events
              m_ignore_disk_change_until = DateTime.MinValue;
            }
            thumb.Title = filedata.Name;
          }
        }
      }
    }

    /// <summary>
    /// Marks every thumb in the grid as selected.
    /// </summary>
    private void HandleEventInfoSelectAll()
    {
      foreach (Thumb item in m_thumb_grid.Items)
      {
        item.Selected = true;
      }
    }

    /// <summary>
    /// Resizes the grid and moves the slider with control events off, so ThumbSizeChanged does not
    /// send the size back, then requests images at the new size.
    /// </summary>
    private void HandleEventInfoThumbSize()
    {
      var size = ViewModel.GetPixelSize();
      m_thumb_grid.ThumbSize = new Eto.Drawing.Size(size.Width, size.Height);

      UnRegisterControlEvents();
      m_thumb_size_slider.Value1 = ViewModel.GetSizePercentage();
      RegisterControlEvents();

      ViewModel.GetImages();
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

    /// <summary>
    /// Tears down only when the closed document is the one this panel was created for.
    /// </summary>
    public void RhinoDocClosed(RhinoDocObserverArgs e)
    {
      if (m_doc_serial.Equals(e.RuntimeSerialNumber))
        DisposeEditor();
    }

    public void ActiveRhinoDocChanged(RhinoDocObserverArgs e) { }

    /// <summary>
    /// After DisposeEditor has cleared the back end, the panel is rebuilt from scratch before use.
    /// Showing always hooks the view model and redisplays, so changes made while hidden appear.
    /// </summary>
    void IPanel.PanelShown(uint documentSerialNumber, ShowPanelReason reason)
    {
      if (m_back_end == null)
      {
        UnRegisterControlEvents();
        InitializeComponents();
        InitializeLayout();
        InitializeDragDrop(m_thumb_grid);
        ApplyViewMode();
        RegisterControlEvents();
      }

      HookViewModel();
      DisplayData();
    }

    /// <summary>
    /// Hidden panels stop handling view model events; PanelShown hooks them again.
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

    /// <summary>
    /// Can run more than once (document closed, panel closing, Dispose); nulling the watcher and
    /// back end makes later calls skip them. The view model object is kept but unhooked.
    /// </summary>
    private void DisposeEditor()
    {
      m_folder_watcher?.Dispose();
      m_folder_watcher = null;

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
    /// When the view model supplies drag data, every entry is copied with its own data id.
    /// Otherwise the selected thumb's path is written as UTF-8 with a trailing NUL under the custom
    /// format, which GetDroppedFiles can read. An empty collection gives an empty data object.
    /// </summary>
    private Eto.Forms.DataObject CreateDragDataObject()
    {
      if (ViewModel == null)
        return null;

      var data_object = new Eto.Forms.DataObject();
      var drag_drop_collection = ViewModel.DragDropDataCollection;

      if (drag_drop_collection != null)
      {
        for (var i = 0; i < drag_drop_collection.Count(); i++)
        {
          var drag_drop_data = drag_drop_collection.At(i);
          data_object.SetData(drag_drop_data.Buffer(), drag_drop_data.DataId());
        }
      }
      else
      {
        var data_object_file = new Eto.Forms.DataObject();
        var thumb = GetSelectedThumb();
        var filedata = thumb.Data as LibsFileExp.FileData;
        if (filedata != null)
        {
          var buffer = Encoding.UTF8.GetBytes(filedata.FullPath + "\0");
          data_object_file.SetData(buffer, LibrariesDlgOld.LibrariesFilenameDataId);
          return data_object_file;
        }
      }

      return data_object;
    }

    /// <summary>
    /// Drop shows Copy when the data holds at least one readable path, otherwise None; the same
    /// check runs on enter, over and leave.
    /// </summary>
    private void UpdateDragEffects(DragEventArgs e)
    {
      e.Effects = CanReceiveDroppedFiles(e.Data) ? DragEffects.Copy : DragEffects.None;
    }
  }
}
