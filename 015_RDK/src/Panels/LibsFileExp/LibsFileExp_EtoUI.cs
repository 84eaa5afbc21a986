/*
 * Supplies the Eto pieces shared by the Libraries, Block Content and File Explorer panels: menu
 * commands, a debounced folder watcher, per-panel settings adapters and options-dialog pages.
 * FileSystemWatcher events arrive on worker threads; the watcher moves each one to the UI thread,
 * restarts a 0.3 second UITimer, and calls its callback once after events stop coming. Each
 * settings adapter reads and writes its own panel's SupportOptions functions. The three base-class
 * singletons are what the options pages pass to their shared dialog section. Each page builds its
 * section once and passes OnApply and OnActivate on to it.
 */
using Rhino;
using Rhino.Render;
using Rhino.UI;
using System;
using System.IO;
using Eto.Drawing;
using Eto.Forms;

namespace RDK.Panels.LibsFileExp
{
  #region commands

  /// <summary>
  /// Wraps a render UserInterfaceCommand as an Eto menu command. The enabled state, menu text and
  /// icon are copied once in the constructor, and this class never updates them afterwards.
  /// </summary>
  internal class FileCommand : Command
  {
    /// <summary>
    /// Target of OnExecuted; the Eto event arguments are not passed on to it.
    /// </summary>
    private readonly Rhino.Render.UserInterfaceCommand m_cmd;

    public FileCommand(Rhino.Render.UserInterfaceCommand cmd)
    {
      m_cmd = cmd;
      Enabled = cmd.Enabled;
      MenuText = m_cmd.MenuString();
      // The icon is asked for at 16x16 and converted from System.Drawing to an Eto image.
      Image = cmd.Image(new System.Drawing.Size(16, 16)).ToEto();

      if (Rhino.Runtime.HostUtils.RunningOnOSX && Image == null)
      {
        // This literally does nothing, but it's the only way to fix the added whitespace right of the menu item. very stupid thing to do
        Image = new Bitmap(new Size(1, 1), PixelFormat.Format32bppRgba);
      }
    }

    protected override void OnExecuted(EventArgs e)
    {
      m_cmd.Execute();
    }
  }

  /// <summary>
  /// Menu entry that sends the view model to one folder, which becomes both the root and the
  /// current folder.
  /// </summary>
  internal class FolderCommand : Command
  {
    private readonly string m_FullPath;
    private readonly LibrariesViewModel m_ViewModel;

    public FolderCommand(string fullPath, string displayName, LibrariesViewModel viewModel)
    {
      m_ViewModel = viewModel;
      m_FullPath = fullPath;
      MenuText = displayName;
    }

    protected override void OnExecuted(EventArgs e)
    {
      // RootFolder is set before CurrentFolder and both get the same path, so the current folder
      // is set after the new root is already in place.
      m_ViewModel.RootFolder = m_FullPath;
      m_ViewModel.CurrentFolder = m_FullPath;
    }
  }

  #endregion

  #region library folder watcher

  /// <summary>
  /// Watches a library root folder for filesystem changes and notifies with a debounce.
  /// </summary>
  internal sealed class LibraryFolderWatcher : IDisposable
  {
    /// <summary>
    /// Called with no arguments once the folder has been quiet for the timer interval. It runs from
    /// the UITimer's Elapsed event, which is on the UI thread.
    /// </summary>
    private readonly Action m_changed;
    /// <summary>
    /// Set once in the constructor, so every watcher this instance creates uses the same
    /// subdirectory setting.
    /// </summary>
    private readonly bool m_include_subdirectories;
    /// <summary>
    /// Null when no folder is being watched, when the folder was missing, or when creating the
    /// watcher failed.
    /// </summary>
    private FileSystemWatcher m_watcher;
    /// <summary>
    /// Debounce timer. It is set to null in Dispose, and the queued UI callbacks check for that.
    /// </summary>
    private UITimer m_timer;
    /// <summary>
    /// The last path passed to Watch. It is stored even when that folder does not exist, so a
    /// repeat call with the same path returns at once.
    /// </summary>
    private string m_folder;

    public LibraryFolderWatcher(bool includeSubdirectories, Action changed)
    {
      m_include_subdirectories = includeSubdirectories;
      m_changed = changed;
      // Eto measures UITimer intervals in seconds. Events less than 0.3 s apart keep restarting
      // the timer, so a burst at 0.0, 0.1 and 0.2 s gives one callback at about 0.5 s.
      m_timer = new UITimer { Interval = 0.3 };
      m_timer.Elapsed += OnTimer;
    }

    public void Watch(string folder)
    {
      // The ordinal comparison is case-sensitive, so a path that differs only in letter case
      // replaces the watcher. Two nulls count as equal and also return here.
      if (string.Equals(folder, m_folder, StringComparison.Ordinal))
        return;

      // The new path is recorded before the existence check, so a missing folder is still
      // remembered as the current target.
      m_folder = folder;
      // The old watcher is removed before any new one is made, so at most one watcher is active.
      StopWatcher();

      // A null, empty or missing folder leaves nothing watched and the callback will not fire.
      if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
        return;

      try
      {
        // The filter covers file and directory name changes plus last-write times. Changes that
        // touch only attributes or security are not reported.
        m_watcher = new FileSystemWatcher(folder)
        {
          IncludeSubdirectories = m_include_subdirectories,
          NotifyFilter = NotifyFilters.FileName
                       | NotifyFilters.DirectoryName
                       | NotifyFilters.LastWrite
        };
        m_watcher.Created += OnFileSystemEvent;
        m_watcher.Deleted += OnFileSystemEvent;
        m_watcher.Renamed += OnFileSystemEvent;
        m_watcher.Changed += OnFileSystemEvent;
        // Error is routed to the same handler. Its ErrorEventArgs is not a FileSystemEventArgs, so
        // it skips the ignore test and always restarts the timer.
        m_watcher.Error += OnFileSystemEvent;
        // Raising starts only after every handler is attached, so no early event is lost to a
        // missing subscription.
        m_watcher.EnableRaisingEvents = true;
      }
      catch (Exception)
      {
        // Any failure while building or enabling the watcher throws away the partial watcher.
        // m_folder still holds the path.
        StopWatcher();
      }
    }

    /// <summary>
    /// Filters raw watcher events and schedules the debounce. Creating ".DS_Store" is ignored.
    /// Renaming "a.txt" to ".a" still counts because the old name was visible. Renaming ".x" to
    /// "y.txt" counts because the new name is visible. Renaming ".a" to ".b" is ignored.
    /// </summary>
    private void OnFileSystemEvent(object sender, EventArgs e)
    {
      // Ignore dot files, system files and hidden files, unless a rename comes from a visible file.
      if (e is FileSystemEventArgs fileEvent && IsIgnored(fileEvent.FullPath) &&
          !(e is RenamedEventArgs renameEvent && !IsIgnored(renameEvent.OldFullPath)))
        return;

      // Restart the debounce timer on the UI thread.
      Application.Instance.AsyncInvoke(() =>
      {
        // A restart queued just before Dispose can run after the timer is released, and this check
        // drops it.
        if (m_timer == null)
          return;
        // Stop followed by Start resets the countdown, so each new event pushes the callback back
        // by a full interval.
        m_timer.Stop();
        m_timer.Start();
      });
    }

    /// <summary>
    /// Decides from the name first and only touches the disk for the hidden-attribute test.
    /// </summary>
    private static bool IsIgnored(string fullPath)
    {
      var name = Path.GetFileName(fullPath);
      // A path ending in a separator has an empty file name and is treated as visible.
      if (string.IsNullOrEmpty(name))
        return false;
      if (name[0] == '.')
        return true;
      // The check ignores letter case, so "THUMBS.DB" and "Desktop.INI" are ignored too.
      if (string.Equals(name, "Thumbs.db", StringComparison.OrdinalIgnoreCase) ||
          string.Equals(name, "desktop.ini", StringComparison.OrdinalIgnoreCase))
        return true;
      try
      {
        // For a deleted file, or the old path of a rename, the file is gone and GetAttributes
        // throws. The catch then returns false, so deleting a hidden file without a leading dot
        // still triggers a refresh.
        return (File.GetAttributes(fullPath) & FileAttributes.Hidden) != 0;
      }
      catch (Exception)
      {
        return false;
      }
    }

    /// <summary>
    /// Stopping first makes the timer fire once per burst instead of repeating every interval.
    /// </summary>
    private void OnTimer(object sender, EventArgs e)
    {
      m_timer.Stop();
      // If the callback throws, the exception reaches the timer's event dispatch on the UI thread.
      m_changed();
    }

    /// <summary>
    /// Raising is switched off before disposal, so no new events are started while the watcher is
    /// torn down.
    /// </summary>
    private void StopWatcher()
    {
      if (m_watcher != null)
      {
        m_watcher.EnableRaisingEvents = false;
        m_watcher.Dispose();
        m_watcher = null;
      }
    }

    /// <summary>
    /// Both parts are null-checked and then set to null, so a second Dispose call does nothing.
    /// </summary>
    public void Dispose()
    {
      StopWatcher();
      if (m_timer != null)
      {
        m_timer.Stop();
        m_timer.Elapsed -= OnTimer;
        m_timer.Dispose();
        m_timer = null;
      }
    }
  }

  #endregion

  #region options

  /// <summary>
  /// Value object wrapping per-panel Libraries/FileExplorer/BlockContent settings.
  /// Each setting surfaces a typed property.
  /// </summary>
  internal abstract class LibraryPanelSettings
  {
    /// <summary>
    /// True when the panel should source its root folder from the per-panel
    /// default-location filesystem path; false to use CustomPath.
    /// </summary>
    public abstract bool UseDefaultLocation { get; set; }

    /// <summary>
    /// Per-panel custom root folder path.
    /// </summary>
    public abstract string CustomPath { get; set; }

    /// <summary>
    /// True when the panel's "contents" folder (Render Content for Libraries
    /// and FileExplorer, Blocks for BlockContent) should be displayed.
    /// </summary>
    public abstract bool ShowContentFolder { get; set; }

    /// <summary>
    /// True when the per-panel Documents folder should be displayed.
    /// </summary>
    public abstract bool ShowDocuments { get; set; }

    /// <summary>
    /// True when the per-panel Custom folder(s) should be displayed.
    /// </summary>
    public abstract bool ShowCustom { get; set; }

    /// <summary>
    /// List of custom folder paths.
    /// </summary>
    public abstract string CustomPathList { get; set; }

    /// <summary>
    /// Initial root the panel should land on when first opened.
    /// </summary>
    public abstract SupportOptions.RdkInitialLocation InitialLocation { get; set; }

    /// <summary>
    /// Custom folder path used for the initial location.
    /// </summary>
    public abstract string InitialLocationCustomFolder { get; set; }

    /// <summary>
    /// User's last navigated folder path, persisted per panel.
    /// </summary>
    public abstract string LastNavigatedLocation { get; set; }

    // ---- Filesystem paths consumed by the panel (not user-editable) ----

    /// <summary>
    /// Fallback root folder when the user has not selected a custom path.
    /// Libraries and FileExplorer use the Libraries root; BlockContent uses
    /// the user's Blocks folder.
    /// </summary>
    public abstract string FallbackRootFolder { get; }

    /// <summary>
    /// Default Render Content / Blocks folder.
    /// </summary>
    public abstract string DefaultContentFolder { get; }

    /// <summary>
    /// Display name of the panel's "contents" folder ("Render Content" or
    /// "Blocks").
    /// </summary>
    public abstract string DefaultContentFolderName { get; }

    /// <summary>
    /// Localized label for the panel's contents folder, e.g. "Render Content"
    /// (Libraries / FileExplorer) or "Blocks" (BlockContent).
    /// </summary>
    public abstract string ContentFolderMenuText { get; }

    /// <summary>
    /// Resource identifier of the panel's contents folder icon.
    /// </summary>
    public abstract string ContentFolderIconResourceId { get; }

    /// <summary>
    /// Localized label for the "Show &lt;contents&gt; folder" checkbox on the
    /// Settings page.
    /// </summary>
    public abstract string ShowContentFolderText { get; }

    /// <summary>
    /// Localized label for the radio button that picks the contents folder.
    /// </summary>
    public abstract string ContentFolderRadioText { get; }

    /// <summary>
    /// Resolved per-panel ContentFolder — UseDefaultLocation ? FallbackRootFolder
    /// : expanded CustomPath.
    /// </summary>
    public string ContentFolder
    {
      get
      {
        // ExpandEnvVarsInFileName expands environment-variable references in CustomPath. For Block
        // Content with UseDefaultLocation false and a CustomPath that does not exist, this returns
        // the expanded missing path. FallbackRootFolder would instead return BlocksRootFolder.
        return UseDefaultLocation
            ? FallbackRootFolder
            : Rhino.Render.Utilities.ExpandEnvVarsInFileName(CustomPath);
      }
    }

    /// <summary>
    /// Singleton for the Libraries panel.
    /// </summary>
    public static LibraryPanelSettings Libraries { get; } = new LibrariesPanelSettings();

    /// <summary>
    /// Singleton for the Block Content panel.
    /// </summary>
    public static LibraryPanelSettings BlockContent { get; } = new BlockContentPanelSettings();

    /// <summary>
    /// Singleton for the File Explorer panel.
    /// </summary>
    public static LibraryPanelSettings FileExplorer { get; } = new FileExplorerPanelSettings();
  }

  /// <summary>
  /// Libraries-panel settings adapter — wraps the Libraries_* entry points.
  /// </summary>
  internal sealed class LibrariesPanelSettings : LibraryPanelSettings
  {
    /// <summary>
    /// Every getter and setter here calls the matching Libraries_ function in SupportOptions
    /// directly, and this object caches nothing.
    /// </summary>
    public override bool UseDefaultLocation
    {
      get { return Rhino.Render.SupportOptions.Libraries_UseDefaultLocation(); }
      set { Rhino.Render.SupportOptions.Libraries_SetUseDefaultLocation(value); }
    }

    public override string CustomPath
    {
      get { return Rhino.Render.SupportOptions.Libraries_CustomPath(); }
      set { Rhino.Render.SupportOptions.Libraries_SetCustomPath(value); }
    }

    public override bool ShowContentFolder
    {
      // The panel-neutral ShowContentFolder setting maps to the Render Content option for this
      // panel.
      get { return Rhino.Render.SupportOptions.Libraries_ShowRenderContent(); }
      set { Rhino.Render.SupportOptions.Libraries_SetShowRenderContent(value); }
    }

    public override bool ShowDocuments
    {
      get { return Rhino.Render.SupportOptions.Libraries_ShowDocuments(); }
      set { Rhino.Render.SupportOptions.Libraries_SetShowDocuments(value); }
    }

    public override bool ShowCustom
    {
      get { return Rhino.Render.SupportOptions.Libraries_ShowCustom(); }
      set { Rhino.Render.SupportOptions.Libraries_SetShowCustom(value); }
    }

    public override string CustomPathList
    {
      get { return Rhino.Render.SupportOptions.Libraries_CustomPathList(); }
      set { Rhino.Render.SupportOptions.Libraries_SetCustomPathList(value); }
    }

    public override SupportOptions.RdkInitialLocation InitialLocation
    {
      get { return Rhino.Render.SupportOptions.Libraries_InitialLocation(); }
      set { Rhino.Render.SupportOptions.Libraries_SetInitialLocation(value); }
    }

    public override string InitialLocationCustomFolder
    {
      get { return Rhino.Render.SupportOptions.Libraries_InitialLocationCustomFolder(); }
      set { Rhino.Render.SupportOptions.Libraries_SetInitialLocationCustomFolder(value); }
    }

    public override string LastNavigatedLocation
    {
      get { return Rhino.Render.SupportOptions.Libraries_LastNavigatedLocation(); }
      set { Rhino.Render.SupportOptions.Libraries_SetLastNavigatedLocation(value); }
    }

    /// <summary>
    /// For Libraries the fallback never looks at CustomPath; only ContentFolder uses it.
    /// </summary>
    public override string FallbackRootFolder
    {
      get { return Rhino.Render.Utilities.LibrariesRootFolder; }
    }

    public override string DefaultContentFolder
    {
      get { return Rhino.Render.Utilities.DefaultLibrariesRootFolder; }
    }

    public override string DefaultContentFolderName
    {
      // A fixed English name, unlike ContentFolderMenuText, which is localized.
      get { return "Render Content"; }
    }

    public override string ContentFolderMenuText
    {
      get { return Rhino.UI.Localization.LocalizeString("Render Content", 961); }
    }

    public override string ContentFolderIconResourceId
    {
      get { return Rhino.Resources.ResourceIds.Svg_contentsSvg; }
    }

    public override string ShowContentFolderText
    {
      get { return Rhino.UI.Localization.LocalizeString("Show \"Render Content\" folder", 1763); }
    }

    public override string ContentFolderRadioText
    {
      get { return Rhino.UI.Localization.LocalizeString("Render Content folder", 1764); }
    }
  }

  /// <summary>
  /// BlockContent-panel settings adapter — wraps the BlockContent_* entry points.
  /// </summary>
  internal sealed class BlockContentPanelSettings : LibraryPanelSettings
  {
    /// <summary>
    /// Same forwarding pattern as the Libraries adapter, here backed by the BlockContent_
    /// functions.
    /// </summary>
    public override bool UseDefaultLocation
    {
      get { return Rhino.Render.SupportOptions.BlockContent_UseDefaultLocation(); }
      set { Rhino.Render.SupportOptions.BlockContent_SetUseDefaultLocation(value); }
    }

    public override string CustomPath
    {
      get { return Rhino.Render.SupportOptions.BlockContent_CustomPath(); }
      set { Rhino.Render.SupportOptions.BlockContent_SetCustomPath(value); }
    }

    public override bool ShowContentFolder
    {
      // For this panel the contents folder is the Blocks folder, so the setting maps to the
      // BlockContent show-blocks option.
      get { return Rhino.Render.SupportOptions.BlockContent_ShowBlockContent(); }
      set { Rhino.Render.SupportOptions.BlockContent_SetShowBlockContent(value); }
    }

    public override bool ShowDocuments
    {
      get { return Rhino.Render.SupportOptions.BlockContent_ShowDocuments(); }
      set { Rhino.Render.SupportOptions.BlockContent_SetShowDocuments(value); }
    }

    public override bool ShowCustom
    {
      get { return Rhino.Render.SupportOptions.BlockContent_ShowCustom(); }
      set { Rhino.Render.SupportOptions.BlockContent_SetShowCustom(value); }
    }

    public override string CustomPathList
    {
      get { return Rhino.Render.SupportOptions.BlockContent_CustomPathList(); }
      set { Rhino.Render.SupportOptions.BlockContent_SetCustomPathList(value); }
    }

    public override SupportOptions.RdkInitialLocation InitialLocation
    {
      get { return Rhino.Render.SupportOptions.BlockContent_InitialLocation(); }
      set { Rhino.Render.SupportOptions.BlockContent_SetInitialLocation(value); }
    }

    public override string InitialLocationCustomFolder
    {
      get { return Rhino.Render.SupportOptions.BlockContent_InitialLocationCustomFolder(); }
      set { Rhino.Render.SupportOptions.BlockContent_SetInitialLocationCustomFolder(value); }
    }

    public override string LastNavigatedLocation
    {
      get { return Rhino.Render.SupportOptions.BlockContent_LastNavigatedLocation(); }
      set { Rhino.Render.SupportOptions.BlockContent_SetLastNavigatedLocation(value); }
    }

    public override string FallbackRootFolder
    {
      get
      {
        // Unlike the other panels, the fallback here prefers the custom path. With
        // UseDefaultLocation false and CustomPath "%USERPROFILE%\Blocks" expanded to an existing
        // directory, that directory is returned. Otherwise BlocksRootFolder is returned.
        if (!UseDefaultLocation)
        {
          var expanded = Rhino.Render.Utilities.ExpandEnvVarsInFileName(CustomPath);
          // An empty expansion or a folder that does not exist falls through to the default Blocks
          // root.
          if (!string.IsNullOrEmpty(expanded) && Directory.Exists(expanded))
            return expanded;
        }
        return Rhino.Render.Utilities.BlocksRootFolder;
      }
    }

    public override string DefaultContentFolder
    {
      // The default contents folder is the same Blocks root the fallback uses when no usable
      // custom path exists.
      get { return Rhino.Render.Utilities.BlocksRootFolder; }
    }

    public override string DefaultContentFolderName
    {
      get { return "Blocks"; }
    }

    public override string ContentFolderMenuText
    {
      get { return Rhino.UI.Localization.LocalizeString("Blocks", 966); }
    }

    public override string ContentFolderIconResourceId
    {
      get { return Rhino.Resources.ResourceIds.Svg_DraftingSymbols16x16Svg; }
    }

    public override string ShowContentFolderText
    {
      get { return Rhino.UI.Localization.LocalizeString("Show \"Blocks\" folder", 2261); }
    }

    public override string ContentFolderRadioText
    {
      get { return Rhino.UI.Localization.LocalizeString("Blocks folder", 2262); }
    }
  }

  /// <summary>
  /// FileExplorer-panel settings adapter — wraps the FileExplorer_* entry points.
  /// </summary>
  internal sealed class FileExplorerPanelSettings : LibraryPanelSettings
  {
    /// <summary>
    /// Same forwarding pattern, backed by the FileExplorer_ functions. The folders, names and
    /// labels below match the Libraries adapter.
    /// </summary>
    public override bool UseDefaultLocation
    {
      get { return Rhino.Render.SupportOptions.FileExplorer_UseDefaultLocation(); }
      set { Rhino.Render.SupportOptions.FileExplorer_SetUseDefaultLocation(value); }
    }

    public override string CustomPath
    {
      get { return Rhino.Render.SupportOptions.FileExplorer_CustomPath(); }
      set { Rhino.Render.SupportOptions.FileExplorer_SetCustomPath(value); }
    }

    public override bool ShowContentFolder
    {
      get { return Rhino.Render.SupportOptions.FileExplorer_ShowRenderContent(); }
      set { Rhino.Render.SupportOptions.FileExplorer_SetShowRenderContent(value); }
    }

    public override bool ShowDocuments
    {
      get { return Rhino.Render.SupportOptions.FileExplorer_ShowDocuments(); }
      set { Rhino.Render.SupportOptions.FileExplorer_SetShowDocuments(value); }
    }

    public override bool ShowCustom
    {
      get { return Rhino.Render.SupportOptions.FileExplorer_ShowCustom(); }
      set { Rhino.Render.SupportOptions.FileExplorer_SetShowCustom(value); }
    }

    public override string CustomPathList
    {
      get { return Rhino.Render.SupportOptions.FileExplorer_CustomPathList(); }
      set { Rhino.Render.SupportOptions.FileExplorer_SetCustomPathList(value); }
    }

    public override SupportOptions.RdkInitialLocation InitialLocation
    {
      get { return Rhino.Render.SupportOptions.FileExplorer_InitialLocation(); }
      set { Rhino.Render.SupportOptions.FileExplorer_SetInitialLocation(value); }
    }

    public override string InitialLocationCustomFolder
    {
      get { return Rhino.Render.SupportOptions.FileExplorer_InitialLocationCustomFolder(); }
      set { Rhino.Render.SupportOptions.FileExplorer_SetInitialLocationCustomFolder(value); }
    }

    public override string LastNavigatedLocation
    {
      get { return Rhino.Render.SupportOptions.FileExplorer_LastNavigatedLocation(); }
      set { Rhino.Render.SupportOptions.FileExplorer_SetLastNavigatedLocation(value); }
    }

    public override string FallbackRootFolder
    {
      // Shares the Libraries root, so File Explorer and Libraries fall back to the same folder,
      // although their settings are stored apart.
      get { return Rhino.Render.Utilities.LibrariesRootFolder; }
    }

    public override string DefaultContentFolder
    {
      get { return Rhino.Render.Utilities.DefaultLibrariesRootFolder; }
    }

    public override string DefaultContentFolderName
    {
      get { return "Render Content"; }
    }

    public override string ContentFolderMenuText
    {
      get { return Rhino.UI.Localization.LocalizeString("Render Content", 961); }
    }

    public override string ContentFolderIconResourceId
    {
      get { return Rhino.Resources.ResourceIds.Svg_contentsSvg; }
    }

    public override string ShowContentFolderText
    {
      get { return Rhino.UI.Localization.LocalizeString("Show \"Render Content\" folder", 1763); }
    }

    public override string ContentFolderRadioText
    {
      get { return Rhino.UI.Localization.LocalizeString("Render Content folder", 1764); }
    }
  }

  /// <summary>
  /// OptionsDialogPage for the Libraries panel settings.
  /// </summary>
  public class LibrariesOptionsDialogPage : OptionsDialogPage
  {
    /// <summary>
    /// Built once in the constructor with the Libraries settings singleton. The same instance is
    /// returned as PageControl every time.
    /// </summary>
    private LibsFileExpOptionsDialogSection Section { get; }

    /// <summary>
    /// The base receives an English page name; the localized title comes from LocalPageTitle.
    /// </summary>
    public LibrariesOptionsDialogPage()
      : base("Libraries")
    {
      Section = new LibsFileExpOptionsDialogSection(LibraryPanelSettings.Libraries);
    }

    public override object PageControl
    {
      get { return Section; }
    }

    /// <summary>
    /// With Apply and Defaults hidden, changes reach the section only through OnApply and
    /// OnActivate.
    /// </summary>
    public override bool ShowApplyButton
    {
      get { return false; }
    }

    public override bool ShowDefaultsButton
    {
      get { return false; }
    }

    public override string LocalPageTitle
    {
      get { return Rhino.UI.Localization.LocalizeString("Libraries", 2040); }
    }

    public override void OnHelp()
    {
      Rhino.UI.RhinoHelp.Show("options/libraries.htm");
    }

    private static System.Drawing.Image g_page_image;
    // Sidebar icon for this page, built once and cached.
    public override System.Drawing.Image PageImage
    {
      get
      {
        // The image is cached in a static field and shared by every instance of this page class.
        // If TryGet returns null, the ?? tries again on the next access.
        return g_page_image ?? (g_page_image = Rhino.Resources.Assets.Rhino.SystemDrawing.Bitmaps.TryGet(
          Rhino.Resources.ResourceIds.Tabs_LibrariesPanelSettingsSvg, new System.Drawing.Size(48, 48)));
      }
    }

    public override bool OnApply()
    {
      // The section applies its changes before the base result is returned.
      Section.OnApply();
      return base.OnApply();
    }

    public override bool OnActivate(bool activate)
    {
      // The same activation flag the dialog gives this page is passed to the section.
      Section.OnActivate(activate);
      return base.OnActivate(activate);
    }

    public override void OnCancel()
    {
      // The section is not told about cancellation; only the base handler runs.
      base.OnCancel();
    }

    public override Rhino.Commands.Result RunScript(RhinoDoc doc, Rhino.Commands.RunMode mode)
    {

      // The work is done by a native function that takes the document's runtime serial number. Its
      // integer result is cast to Commands.Result. Of the three pages, only the Libraries page
      // overrides RunScript.
      var retval = UnsafeNativeMethods.Rdk_Libraries_RunScript(doc.RuntimeSerialNumber);
      return (Rhino.Commands.Result)retval;
    }
  }

  /// <summary>
  /// OptionsDialogPage wrapper for the Block Content panel.
  /// </summary>
  public class BlockContentOptionsDialogPage : OptionsDialogPage
  {
    private LibsFileExpOptionsDialogSection Section { get; }

    public BlockContentOptionsDialogPage()
      : base("BlockContent")
    {
      // Same page structure as Libraries, bound to the Block Content settings singleton.
      Section = new LibsFileExpOptionsDialogSection(LibraryPanelSettings.BlockContent);
    }

    public override object PageControl
    {
      get { return Section; }
    }

    public override bool ShowApplyButton
    {
      get { return false; }
    }

    public override bool ShowDefaultsButton
    {
      get { return false; }
    }

    public override string LocalPageTitle
    {
      get { return Rhino.UI.Localization.LocalizeString("Block Content", 2260); }
    }

    public override void OnHelp()
    {
      Rhino.UI.RhinoHelp.Show("options/block_content.htm");
    }


    private static System.Drawing.Image g_page_image;
    // Sidebar icon for this page, built once and cached.
    public override System.Drawing.Image PageImage
    {
      get
      {
        // This cache is a separate static field per page class, so each page keeps its own icon.
        return g_page_image ?? (g_page_image = Rhino.Resources.Assets.Rhino.SystemDrawing.Bitmaps.TryGet(
          Rhino.Resources.ResourceIds.Svg_DraftingSymbols24x24Svg, new System.Drawing.Size(48, 48)));
      }
    }

    public override bool OnApply()
    {
      Section.OnApply();
      return base.OnApply();
    }

    public override bool OnActivate(bool activate)
    {
      Section.OnActivate(activate);
      return base.OnActivate(activate);
    }

    public override void OnCancel()
    {
      base.OnCancel();
    }

  }

  /// <summary>
  /// OptionsDialogPage wrapper for the File Explorer panel.
  /// </summary>
  public class FileExplorerOptionsDialogPage : OptionsDialogPage
  {
    private LibsFileExpOptionsDialogSection Section { get; }

    public FileExplorerOptionsDialogPage()
      : base("File Explorer")
    {
      // Same page structure, bound to the File Explorer singleton. Its base page name contains a
      // space, unlike the other two.
      Section = new LibsFileExpOptionsDialogSection(LibraryPanelSettings.FileExplorer);
    }

    public override object PageControl
    {
      get { return Section; }
    }

    public override bool ShowApplyButton
    {
      get { return false; }
    }

    public override bool ShowDefaultsButton
    {
      get { return false; }
    }

    public override string LocalPageTitle
    {
      get { return Rhino.UI.Localization.LocalizeString("File Explorer", 1041); }
    }

    public override void OnHelp()
    {
      Rhino.UI.RhinoHelp.Show("options/file_explorer.htm");
    }

    private static System.Drawing.Image g_page_image;
    // Sidebar icon for this page, built once and cached.
    public override System.Drawing.Image PageImage
    {
      get
      {
        return g_page_image ?? (g_page_image = Rhino.Resources.Assets.Rhino.SystemDrawing.Bitmaps.TryGet(
          Rhino.Resources.ResourceIds.Svg_FileExplorerSvg, new System.Drawing.Size(48, 48)));
      }
    }

    public override bool OnApply()
    {
      // As on the other pages, the section applies before the base result is returned.
      Section.OnApply();
      return base.OnApply();
    }

    public override bool OnActivate(bool activate)
    {
      Section.OnActivate(activate);
      return base.OnActivate(activate);
    }

    public override void OnCancel()
    {
      base.OnCancel();
    }

  }

  #endregion

}
