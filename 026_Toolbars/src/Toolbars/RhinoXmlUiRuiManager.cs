/*
 * Keeps the application's RUI toolbar files in step with the user's profile and loaded plug-ins.
 * At startup LoadToolBarFiles creates the two sidebar dock bars, reloads the file list saved under
 * the plug-in's persistent settings, unpacks an embedded default file when needed and loads each
 * plug-in's RUI copy. PostLoadToolBarsAndRestoreDockBarPositionAndStates runs afterwards to
 * recalculate layouts, fill the sidebar and apply menu bitmaps. SaveToolBarFiles writes the list
 * back on close, while ToolbarReset closes and deletes everything and blocks that save. Shared
 * static state includes the plug-in copy dictionary, the sidebars and the LoadingToolBars,
 * InSaveOnClose and reset flags.
 */
#pragma warning disable 1591

using System;
using System.Linq;
using RhinoWindows.Controls;

namespace Toolbars
{
  static class RhinoXmlUiRuiManager
  {
    /// <summary>
    /// Maps the full path of each plug-in RUI copy in the settings folder to the owning plug-in id.
    /// CopyRuiFile fills it. SaveToolBarFiles reads it to keep those paths out of the saved list,
    /// and ToolbarReset reads it to delete them. It is created lazily through
    /// PlugInRuiFileNameDictionary.
    /// </summary>
    static System.Collections.Generic.Dictionary<string, Guid> g_plug_in_rui_file_names;
    /// <summary>
    /// Set on the first LoadToolBarFiles call so that later calls return at once; nothing in this
    /// class clears it.
    /// </summary>
    static bool g_toolbar_files_loaded;
    /// <summary>
    /// Main sidebar, created docked left with Sidebar1Id; it is null if creation failed or the id
    /// was already in use.
    /// </summary>
    static Rhino.UI.Controls.ToolBarGroupDockBar g_sidebar1;
    /// <summary>
    /// Floating sidebar created with SidebarMRUID; when it is non-null, LoadToolBarFiles
    /// initializes MRU toolbar support.
    /// </summary>
    static Rhino.UI.Controls.ToolBarGroupDockBar g_sidebar_mru;
    
    /// <summary>
    /// Fixed ids by which DockBar.Show, Hide and Dock find the two sidebars.
    /// </summary>
    public static readonly Guid Sidebar1Id = new Guid("{7491FFAC-EBF2-4214-BF42-D3D1E4E0F0E1}");
    public static readonly Guid SidebarMRUID = new Guid("{AA8EDF9A-8692-4a83-9683-0387231F3CAD}");
    /// <summary>
    /// Float point for the next sidebar. Each successful CreateSideBarControl moves it 48 pixels
    /// right and down, so the first bar is created at (200, 200) and the second at (248, 248).
    /// </summary>
    static System.Drawing.Point g_pt_create_sidebar = new System.Drawing.Point(200, 200);

    #region Plugin RUI files

    /// <summary>
    /// Returns the Plug-ins subfolder of the roaming-profile toolbar folder, which is where
    /// LoadPlugInRuiFile asks CopyRuiFile to put plug-in RUI copies.
    /// </summary>
    internal static string PlugInRuiFolder(Guid plugInId)
    {
      string pathToFiles;
      Rhino.UI.Controls.Internal.Utilities.RhinoRoamingProfileToolBarFolder(out pathToFiles);
      return System.IO.Path.Combine(pathToFiles, "Plug-ins");
    }

    // Helper function so output path and found path are the same
    static bool CopyRuiFile(Guid plugInId, string fromFullPath, string outputFolder, string fileNamePlusExtension, ref string result)
    { 
      // Without an output folder no copy can be made, and the caller's result is left as it was.
      if (string.IsNullOrEmpty(outputFolder)) { return false; }
      string copyToName = outputFolder + System.IO.Path.DirectorySeparatorChar + fileNamePlusExtension;
      // The target name is registered before anything else, so even a failed copy leaves its path
      // in the dictionary. That path is then excluded from the saved list and deleted on reset.
      PlugInRuiFileNameDictionary[copyToName] = plugInId;
      if (System.IO.File.Exists(copyToName)) // check if copy already exists
      {
        // An existing copy is returned as is and the plug-in folder file is not copied over it, so
        // edits made to the copy survive.
        result = copyToName;
        return true;
      }
     
      // Creates the folder on first use; any failure is reported through the system message box
      // and no copy is attempted.
      if (!System.IO.Directory.Exists(outputFolder))
      {
        try { System.IO.Directory.CreateDirectory(outputFolder); }
        catch (Exception e)
        {
          SystemErrorMessageBox(string.Format(Rhino.UI.Localization.LocalizeString("Error creating plug-in settings folder {0}.\n\nException:{1}\n", 123), outputFolder, e.Message), Rhino.UI.Localization.LocalizeString("Create Plug-in Settings Folder Error", 124));
          return false;
        }
      }
      // copy file to settings folder
      try { System.IO.File.Copy(fromFullPath, copyToName); }
      catch (Exception e)
      {
        // File.Copy is called without overwrite. A failure leaves result untouched and returns
        // false.
        SystemErrorMessageBox(string.Format(Rhino.UI.Localization.LocalizeString("Error copying plug-in RUI file from {0} to {1}.\n\nException:{2}\n", 133), fromFullPath, copyToName, e.Message), Rhino.UI.Localization.LocalizeString("Copy Plug-in RUI File Error", 136));
        return false;
      }

      // Only on success does result point at the settings-folder copy.
      result = copyToName;
      return true;
    }

    // Helper function that provides a consistent interface
    internal static bool GetPlugInRuiFileName(Guid plugInId, string plugInFileName, string outputFolder, out string ruiFileName)
    {
      ruiFileName = null;
      // Look for same name rui file in plug-in folder
      string folder = System.IO.Path.GetDirectoryName(plugInFileName);
      string fileName = System.IO.Path.GetFileNameWithoutExtension(plugInFileName);
      // Example: Plugins/Foo/Bin/Foo.rhp is first checked as Plugins/Foo/Bin/Foo.rui, then as
      // Plugins/Foo/Foo.rui in the parent folder.
      string pathToFiles = folder + System.IO.Path.DirectorySeparatorChar + fileName + ".rui";
      if (!System.IO.File.Exists(pathToFiles))
      {
        // special case of plugin installer with a plugin in SubFolder of plugin folder
        pathToFiles = System.IO.Path.GetDirectoryName(folder) + System.IO.Path.DirectorySeparatorChar + fileName + ".rui";
        // If neither location has the file, this returns false with ruiFileName null, so
        // LoadPlugInRuiFile stops.
        if (!System.IO.File.Exists(pathToFiles)) { return false; }
      }
      // Set before copying because CopyRuiFile only overwrites it on success. If the copy fails,
      // the caller still gets this plug-in-folder path and loads the file in place, even though
      // false is returned.
      ruiFileName = pathToFiles;
      return CopyRuiFile(plugInId, pathToFiles, outputFolder, fileName + ".rui", ref ruiFileName); 
    }

    /// <summary>
    /// Lazy getter that never returns null.
    /// </summary>
    internal static System.Collections.Generic.Dictionary<string, Guid> PlugInRuiFileNameDictionary
    { get { return g_plug_in_rui_file_names ?? (g_plug_in_rui_file_names = new System.Collections.Generic.Dictionary<string, Guid>()); }} // Lazy initialization

    internal static void LoadPlugInRuiFile(Guid plugInId, string plugInfileName)
    {
      // Plug-ins with no file name are skipped.
      if (string.IsNullOrWhiteSpace(plugInfileName)) { return; }    
      // check for .rui alongside pui file
      // Check for .rui in the settings folder
      string pathToFiles = PlugInRuiFolder(plugInId);
      // With no toolbar folder there is nowhere to copy to, so nothing is loaded.
      if (string.IsNullOrWhiteSpace(pathToFiles)) { return; }

      string ruiFileName;
      // The return value is ignored and only whether a name came back matters. A file that was
      // found but not copied is therefore still loaded from the plug-in folder.
      GetPlugInRuiFileName(plugInId, plugInfileName, pathToFiles, out ruiFileName);
      // load file(copying from same name rui in plug-in folder if needed)
      if (string.IsNullOrWhiteSpace(ruiFileName)) { return; }    // no rui found, nothing to do

      // Check if user has closed this rui file
      if (Rhino.UI.RuiEnvironment.InClosedPlugInRuiFileList(plugInId)) { return; }

      // If the file is already open, it is only tagged with the plug-in id rather than opened a
      // second time.
      RuiFile ruiFile = Rhino.UI.RuiEnvironment.FileCollection.File(ruiFileName);
      if (ruiFile != null)
      {
        ruiFile.LoadedByPlugIn = plugInId;
      }
      else 
      { 
        // isDefaultRuiFile is false, so a failure shows the generic RUI error message.
        TryLoadRuiFile(ruiFileName, plugInId, false);
      }
    }

    internal static void LoadPlugInRuiFiles()
    {
      // Get io name of each plug-in loaded
      using (var str = new Rhino.Runtime.InteropWrappers.StringWrapper())
      {
        // Walks every plug-in known to the native plug-in manager by index, reusing the same
        // StringWrapper for each file name.
        int plugInCount = UnsafeNativeMethods.CRhinoPlugInManager_PlugInCount();
        for (int i = 0; i < plugInCount; i++)
        {
          Guid idPlugIn = UnsafeNativeMethods.CRhinoPlugInManager_GetID(i);
          // Entries with an empty id are skipped.
          if (Guid.Empty != idPlugIn)
          {
            bool loadsInNewInstances = false;
            int loadProtected = 0;
            // The file is loaded when the plug-in is not load-disabled, when its load protection
            // cannot be read, or when it does not load in new instances and its protection value
            // is 1. Otherwise it is skipped.
            if (!UnsafeNativeMethods.CRhinoPlugInManager_IsLoadDisabled(idPlugIn, ref loadsInNewInstances)
              || !UnsafeNativeMethods.CRhinoPluginRecord_GetLoadProtection(idPlugIn, ref loadProtected)
              || (!loadsInNewInstances && loadProtected == 1))
            {
              IntPtr pString = str.NonConstPointer;
              // The native call fills the wrapper's buffer, which is read back on the next line.
              UnsafeNativeMethods.CRhinoPlugInManager_GetFileName(i, pString);
              string sPlugIn = str.ToString();
              if (!string.IsNullOrWhiteSpace(sPlugIn))
              {
                LoadPlugInRuiFile(idPlugIn, sPlugIn);
              }
            }
          }
        }
      }
    }

    internal static void OnLoadPLugIn(Guid plugInId, string plugInFileName)
    {
      // During LoadToolBarFiles the plug-in files are loaded in one pass by LoadPlugInRuiFiles, so
      // per-plug-in load events arriving in that window are ignored.
      if (LoadingToolBars) { return; }

      // load rui
      if (Guid.Empty == plugInId || string.IsNullOrWhiteSpace(plugInFileName))
        return;
      LoadPlugInRuiFile(plugInId, plugInFileName);
    }

    #endregion

    internal static void LoadToolBarFiles()
    {
      Rhino.Runtime.HostUtils.RecordInitInstanceTime("Start of C# LoadToolBarFiles");
      // Only the first call does any work past the timing record.
      if (g_toolbar_files_loaded)
        return;
      g_toolbar_files_loaded = true;
      // Set while loading so that OnLoadPLugIn ignores plug-in load events; it is cleared at the
      // end.
      LoadingToolBars = true;

      // Load the toolbar sidebar if needed
      var assem = typeof(RhinoXmlUiRuiManager).Assembly;
      // Read up front, but the sidebar is shown only after all files, including plug-in ones, are
      // open.
      bool show_sidebar = Rhino.ApplicationSettings.AppearanceSettings.ShowSideBar;
      // The main sidebar docks left and the MRU sidebar floats; either stays null if creation
      // fails.
      if (null == g_sidebar1)
        g_sidebar1 = CreateSideBarControl(Sidebar1Id, DockBarDockLocation.Left, Rhino.UI.Localization.LocalizeString("Sidebar", assem, 458));

      if (null == g_sidebar_mru)
        g_sidebar_mru = CreateSideBarControl(SidebarMRUID, DockBarDockLocation.Floating, Rhino.UI.Localization.LocalizeString("MRU Tool Bar Button Sidebar", assem, 313));


      Rhino.Runtime.HostUtils.RecordInitInstanceTime("  - LoadToolBarFiles step 1");
      // Baseline count: if the loop below adds no file, the default file is unpacked.
      int original_rui_file_count = Rhino.UI.RuiEnvironment.FileCollection.Count;
      // Encodes the default file's state: 0 means not listed or missing on disk, 1 means listed
      // and present but failed to load, 2 means loaded.
      int profile_file_count = 0;

      Rhino.PersistentSettings toolbar_settings;
      // The saved list lives under the StartupSettings child. On a first run it is absent and
      // toolbar_files stays null.
      ToolbarsPlugIn.ThePlugIn.Settings.TryGetChild(ToolBarsChildKey, out toolbar_settings);

      string[] toolbar_files = null;
      if (toolbar_settings != null)
      {
        toolbar_settings.TryGetStringList(ToolBarFilesEntry, out toolbar_files);
      }
      if (toolbar_files != null)
      {
        string default_toolbar_file_name = Rhino.ApplicationSettings.FileSettings.DefaultRuiFile;
        foreach (string filename in toolbar_files)
        {
          // Ordinal, case-sensitive comparison against the current default RUI path.
          bool toolbar_file_is_default = filename.Equals(default_toolbar_file_name, StringComparison.Ordinal);
          if( toolbar_file_is_default )
          {
            // A listed default file that is missing on disk is skipped here and recreated below.
            profile_file_count = System.IO.File.Exists(filename)?1:0;
            if (0 == profile_file_count) { continue; }
          }

          // Profile files get Guid.Empty as their plug-in id.
          if (TryLoadRuiFile(filename, Guid.Empty, toolbar_file_is_default))
          {
            if (toolbar_file_is_default)
              profile_file_count = 2;
          };
        }
      }
      // This will be true the first time the program is run after it is installed
      if ((1 == profile_file_count) || ((1 != profile_file_count) && (original_rui_file_count == Rhino.UI.RuiEnvironment.FileCollection.Count)))
      {
        string default_rui_file_name = UnpackDefaultRuiFile(1 == profile_file_count);
        if (!string.IsNullOrEmpty(default_rui_file_name))  // Could be null if file is read-only
        {
          TryLoadRuiFile(default_rui_file_name, Guid.Empty, true);
        }
      }

      Rhino.Runtime.HostUtils.RecordInitInstanceTime("  - LoadToolBarFiles step 2");
      // Expected Load Packages for Plug-ins here
      LoadPlugInRuiFiles();

      // show the sidebar, if applicable, but prior to checking for
      // maximizing any of the MDI windows
      if (show_sidebar)
      {
        // Shown before InitSidebar embeds the saved group.
        DockBar.Show(Sidebar1Id, true);
      }

      // Restores the group that SaveToolBarFiles stored in RuiSettings.SideBar1; does nothing when
      // no settings were saved.
      InitSidebar(g_sidebar1, Rhino.UI.Controls.RuiSettings.SideBar1);

      // Perhaps, restore the auxiliary MRU support
      if (null != g_sidebar_mru)
        Rhino.UI.RuiEnvironment.MRUToolBarFile.MRUInitialize();


      // Ensure the data is cleared
      Rhino.UI.Controls.RuiSettings.SideBar1 = null;

      // From here on, plug-in load events are handled normally again.
      LoadingToolBars = false;
      Rhino.Runtime.HostUtils.RecordInitInstanceTime("End of C# LoadToolBarFiles");
    }

    /// <summary>
    /// Returns true only if LoadFile gives a non-negative index and the file can then be found by
    /// name. Every other outcome, including an exception, shows a message box and returns false.
    /// </summary>
    static bool TryLoadRuiFile(string filename, Guid plugInId, bool isDefaultRuiFile)
    {
      Rhino.Runtime.HostUtils.RecordInitInstanceTime("  - Start TryLoadRuiFile: " + filename);
      try
      {
        if (Rhino.UI.RuiEnvironment.FileCollection.LoadFile(filename, true, true, true) >= 0)
        { // Set LoadedByPlugin

          RuiFile ruiFile = Rhino.UI.RuiEnvironment.FileCollection.File(filename); 
          if (null != ruiFile)
          {
            // Records the owning plug-in, which is Guid.Empty for profile files.
            ruiFile.LoadedByPlugIn = plugInId;
            Rhino.Runtime.HostUtils.RecordInitInstanceTime("  - END TryLoadRuiFile");
            return true; // Success
          }

        }

        // For the default file, the message names the .error file that UnpackDefaultRuiFile will
        // move the broken file to. Both use GetErrorFileName, so the names agree as long as no new
        // .error file appears in between. The name is computed even when it is not shown.
        string errorFilename = GetErrorFileName(filename);
        SystemErrorMessageBox(
          isDefaultRuiFile
            ? string.Format(Rhino.UI.Localization.LocalizeString("There was an error loading the existing default toolbar file.  A new default toolbar file has been opened instead.\n\nThe previous file has been renamed as \"{0}\"", 121), errorFilename)
            : string.Format(Rhino.UI.Localization.LocalizeString("Error loading RUI file.\n{0}\n\nSee Rhino command history window for more information.", 137), filename),
          Rhino.UI.Localization.LocalizeString("RUI File Error", 150));
      }
      catch (Exception ex)
      {
        // Reports the exception, then picks between the same two messages, adding the exception
        // text to the generic one.
        Rhino.Runtime.HostUtils.ExceptionReport(ex);

        string errorFilename = GetErrorFileName(filename);

        SystemErrorMessageBox(
          isDefaultRuiFile
            ? string.Format(Rhino.UI.Localization.LocalizeString("There was an error loading the existing default toolbar file.  A new default toolbar file has been opened instead.\n\nThe previous file has been renamed as \"{0}\"", 122), errorFilename)
            : string.Format(Rhino.UI.Localization.LocalizeString("Error loading RUI file.\n{0}\n\nException:{1}\n\nSee Rhino command history window for more information.", 151), filename, ex.Message),
          Rhino.UI.Localization.LocalizeString("RUI File Error", 184));
      }
      Rhino.Runtime.HostUtils.RecordInitInstanceTime("  - Error TryLoadRuiFile");
      return false;
    }

    // This method is needed when InSaveOnClose is true.  The Rhino user interface has been destroyed
    // and ShowMessage statements will not pop up a dialog box.  So we will directly use the system's
    // MessageBox.
    internal static void SystemErrorMessageBox(string message, string caption)
    {
      // DefaultDesktopOnly shows the box on the desktop with no owner window, so it can still
      // appear after the main window is gone.
      System.Windows.Forms.MessageBox.Show(message, caption, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation, System.Windows.Forms.MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly);
    }

    // This method is needed when InSaveOnClose is false and the Rhino main window exists.
    internal static void RhinoErrorMessageBox(string message, string caption)
    {
      // While saving on close this does nothing at all; ErrorMessageBox picks the system box in
      // that case instead.
      if (!InSaveOnClose)
      {
        Rhino.UI.Dialogs.ShowMessage(message, caption, Rhino.UI.ShowMessageButton.OK, Rhino.UI.ShowMessageIcon.Exclamation);
      }
    }

    // Decide to use Rhino or System messages based on InSaveOnClose flag
    internal static void ErrorMessageBox(string message, string caption)
    {
      if (InSaveOnClose)
      {
        SystemErrorMessageBox(message, caption);
        return;
      }
      RhinoErrorMessageBox(message, caption);
    }

    /// <summary>
    /// Call this after toolbar files have been loaded and Rhino.UI, along
    /// with everything else has been initialized.
    /// </summary>
    internal static void PostLoadToolBarsAndRestoreDockBarPositionAndStates()
    {
      // Prepare the shared Sidebar1 for V5 RTM using V4 settings
      if (ProfileMajorVersion <= 1 && ProfileMinorVersion < 4)
      {   // Version 1.3 and earlier
        // Reached for saved versions up to 1.3 and also when no version was saved, because both
        // numbers then stay 0. SaveToolBarFiles writes 1.4.
        if (null != Sidebar1)
        {
          // Applies the sidebar defaults and shows it. If no group ended up embedded, the loop
          // below takes the first open file that has a group named Main.
          Sidebar1.SetSidebar1Default();
          DockBar.Show(Sidebar1.Id);
          if (Sidebar1.GroupControl.EmbeddedToolBarGroup == null)
          {
            // Find the category with the "Main" toolbar in it.  This is needed when someone creates a profile with
            // a V4 Rhino using the \Profile command, which automatically loads the default toolbar.  This profile
            // is then loaded on top of default V5 toolbar files and then placed into the prior V4 persistent settings
            for (int i = 0; i < Rhino.UI.RuiEnvironment.FileCollection.Count; ++i)
            {
              RuiFile file = Rhino.UI.RuiEnvironment.FileCollection.File(i);
              if (null != file)
              {
                ToolBarGroup tbg = file.ToolBarGroups.ItemFrom("Main");
                if (null != tbg)
                {
                  Sidebar1.GroupControl.EmbeddedToolBarGroup = tbg;
                  break;
                }
              }
            }
          }
        }
      }

      // Allow all toolbars in all tabs to be reclaculated on their initial load
      for (int i = 0; i < Rhino.UI.RuiEnvironment.FileCollection.Count; ++i)
      {
        RuiFile file = Rhino.UI.RuiEnvironment.FileCollection.File(i);
        if (null == file)
          continue;
        for (int j = 0; j < file.ToolBarGroups.Count; ++j)
        {
          ToolBarGroup tbg = file.ToolBarGroups.Item(j);
          // Only visible, floating group dock bars are recalculated; null files and groups are
          // skipped.
          if (tbg != null && tbg.DockBar != null && tbg.DockBar.IsVisible && tbg.DockBar.IsFloating)
          {
            tbg.DockBar.GroupControl.RecalcLayout(true, true); // This will recalc layout and DockBar.RecalcAllChildren
            tbg.DockBar.GroupControl.ToolBarControl.RecalcLayout(true); // Force the 2-D layout
          }
        }
      }

      // Perform the same recalcs, this time on the sidebars -- ignoring the docked ones
      var sidebars = Sidebars;
      // Sidebars can hold a null entry when the sidebar was not created, and the filter drops it.
      if (sidebars != null)
      {
        foreach (var db in sidebars.Where(db => db != null && db.IsVisible && db.IsFloating))
        {
          db.GroupControl.RecalcLayout(true, true); // This will recalc layout and DockBar.RecalcAllChildren
          db.GroupControl.ToolBarControl.RecalcLayout(true); // Force the 2-D layout
        }
      }

      // If the sidebar is empty, try to put something there
      if (null != Sidebar1)
      {
        // Searches files in collection order and stops at the first one with a group named Main,
        // trying the localized name when the literal one is absent in that file.
        if (Sidebar1.GroupControl.EmbeddedToolBarGroup == null)
        {
          ToolBarGroup target = null;
          for (int i = 0; null == target && i < Rhino.UI.RuiEnvironment.FileCollection.Count; ++i)
          {
            RuiFile file = Rhino.UI.RuiEnvironment.FileCollection.File(i);
            if (null != file)
            {
              target = file.ToolBarGroups.ItemFrom("Main") ??
                       file.ToolBarGroups.ItemFrom(Rhino.UI.Localization.LocalizeString("Main", 101));
            }
          }
          if (null != target)
            Sidebar1.GroupControl.EmbeddedToolBarGroup = target;
        }
      }
      // Menu bitmaps are applied last, once files are loaded, because each bitmap comes from a
      // macro in an open RUI file.
      UnpackMenuBitmapFile();
    }

    /// <summary>
    /// Loads each listed file with all three LoadFile flags false, unlike TryLoadRuiFile. An
    /// exception stops the rest of the list but still clears LoadingToolBars.
    /// </summary>
    internal static void ConvertToolBars(System.Collections.Generic.IEnumerable<string> fileList, bool bLoad)
    {
      LoadingToolBars = true;
      try
      {
        if (fileList != null)
        {
          foreach (string filename in fileList)
          {
            int rui_file_count = Rhino.UI.RuiEnvironment.FileCollection.Count;
            int iFile = Rhino.UI.RuiEnvironment.FileCollection.LoadFile(filename, false, false, false);
            // A non-negative index is not enough on its own; the collection must also have grown,
            // otherwise the file is left alone.
            if (iFile >= 0 && Rhino.UI.RuiEnvironment.FileCollection.Count > rui_file_count)
            {
              bool bCloseFile = true;
              RuiFile file = Rhino.UI.RuiEnvironment.FileCollection.File(iFile);
              if (null != file)
              {
                // Example: a file with 21 groups is closed again, while one with 20 keeps its
                // groups and gets a dock bar created for each.
                bCloseFile = file.ToolBarGroups.Count > 20;
                if (!bCloseFile)
                {
                  for (int j = 0; j < file.ToolBarGroups.Count; j++)
                  {
                    ToolBarGroup tbg = file.ToolBarGroups.Item(j);
                    if (null != tbg)
                      tbg.CreateDockBar();
                  }
                }
              }
              if (bCloseFile)
                Rhino.UI.RuiEnvironment.FileCollection.CloseFile(iFile, true, false, false);
            }
          }
        }
      }
      catch (Exception ex)
      {
        Rhino.Runtime.HostUtils.ExceptionReport(ex);
      }
      LoadingToolBars = false;
    }

    /// <summary>
    /// True only inside SaveToolBarFiles. It routes errors to the system message box and makes
    /// RhinoErrorMessageBox do nothing.
    /// </summary>
    public static bool InSaveOnClose{get;private set;}

    internal static void SaveToolBarFiles()
    {
      // After ToolbarReset nothing is saved, so the settings and files it deleted are not written
      // back on exit.
      if (g_tool_bar_reset)
        return;
      InSaveOnClose = true;
      try
      {
        // The child is deleted and recreated so that entries from older saves do not linger.
        ToolbarsPlugIn.ThePlugIn.Settings.DeleteChild(ToolBarsChildKey);
        Rhino.PersistentSettings toolbar_settings = ToolbarsPlugIn.ThePlugIn.Settings.AddChild(ToolBarsChildKey);

        // Major version
        toolbar_settings.SetInteger(ToolBarMajorVersionEntry, 1);
        // Version 1.4 is the number that PostLoadToolBarsAndRestoreDockBarPositionAndStates
        // compares against to skip the old-profile sidebar setup.
        toolbar_settings.HideSettingFromUserInterface(ToolBarMajorVersionEntry);

        // Minor version
        toolbar_settings.SetInteger(ToolBarMinorVersionEntry, 4);
        toolbar_settings.HideSettingFromUserInterface(ToolBarMinorVersionEntry);

        // Save the toolbar files
        System.Collections.Generic.List<string> toolbarFileList = new System.Collections.Generic.List<string>();
        // Every open file is saved; a save exception is reported and the loop continues.
        foreach (RuiFile file in Rhino.UI.RuiEnvironment.FileCollection)
        {
          try { file.SaveFile(false); }
          catch (Exception ex) { Rhino.Runtime.HostUtils.ExceptionReport(ex); }
          // save if not loaded by a plug-in and not in dictionary. 
          // This would catch the case of a user unloading a plug-in and loading it again, 
          // the plug-in rui will be in a different folder
          if (!file.WasLoadedByPlugIn && !PlugInRuiFileNameDictionary.ContainsKey(file.FileName))
            toolbarFileList.Add(file.FileName);
        }

        // Plug-in files are kept out of this list because LoadPlugInRuiFiles reopens them from
        // their plug-in folders.
        toolbar_settings.SetStringList(ToolBarFilesEntry, toolbarFileList.ToArray());
        toolbar_settings.HideSettingFromUserInterface(ToolBarFilesEntry);
      }
      catch (Exception ex)
      {
        Rhino.Runtime.HostUtils.ExceptionReport(ex);
      }

      try
      {
        // Captures the sidebar's current file and group for InitSidebar on the next start.
        Rhino.UI.Controls.RuiSettings.SideBar1 = new Rhino.UI.Controls.SidebarSaveSettings(Sidebar1);
      }
      catch (Exception ex)
      {
        Rhino.Runtime.HostUtils.ExceptionReport(ex);
      }

      // Save the MRU button settings
      Rhino.UI.RuiEnvironment.MRUToolBarFile.MRUSave();
      
      InSaveOnClose = false;
    }

    /// <summary>
    /// Resolves sToolbar to a toolbar group or a single toolbar and pops it up centred on ptScreen.
    /// A name beginning with $group$ (in any case) is looked up as a group first.
    /// </summary>
    internal static void PopUpToolBar(System.Drawing.Point ptScreen, string sToolbar)
    {
      if (string.IsNullOrEmpty(sToolbar))
      {
        Rhino.UI.Dialogs.ShowMessage(string.Format(Rhino.UI.Localization.LocalizeString("Toolbar name to pop-up is empty, nothing to pop-up",102),sToolbar), Rhino.UI.Localization.LocalizeString("Pop-up Toolbar Error",103), Rhino.UI.ShowMessageButton.OK, Rhino.UI.ShowMessageIcon.None);
        return;
      }
      ToolBar tb = null;
      ToolBarGroup tbg = null;

      // $group$ has 7 characters, so Length > 6 keeps Substring(7) in range; for exactly $group$
      // it yields an empty name.
      bool bIsGroup = sToolbar.Length > 6 && sToolbar.StartsWith("$group$", StringComparison.OrdinalIgnoreCase);
      if (bIsGroup)
      {
        tbg = Rhino.UI.RuiEnvironment.FileCollection.ToolBarGroupFromString(sToolbar.Substring(7));
        if( null == tbg)
        {
          // Example: $group$Tools.Draw, if it fails as a whole, is retried with Draw as a group in
          // every file, then as a toolbar.
          int iDotPos = sToolbar.LastIndexOf('.');
          if (iDotPos > 0)
          {
            tbg = SearchAllFilesForGroup(sToolbar.Substring(iDotPos + 1));
            if (null == tbg)
              tb = SearchAllFilesForToolBar(sToolbar.Substring(iDotPos + 1));
          }
        }
      }
      else
      {
        // First, check for tool bar
        tb = Rhino.UI.RuiEnvironment.FileCollection.ToolBarFromString(sToolbar);
        if( null == tb)
        {  // Look at all files
          // Same fallback for plain names: File.Bar is retried as toolbar Bar in every open file.
          // A dot at index 0 gives no retry.
          int iDotPos = sToolbar.LastIndexOf('.');
          if( iDotPos > 0)
            tb = SearchAllFilesForToolBar(sToolbar.Substring(iDotPos+1));
        }
      }

      // Last try: a plain name is looked up as a group, and if that fails, either name form is
      // looked up as a toolbar.
      if (null == tb && null == tbg)
      {
        if (!bIsGroup)
          tbg = Rhino.UI.RuiEnvironment.FileCollection.ToolBarGroupFromString(sToolbar);
        if (null == tbg)
          tb = Rhino.UI.RuiEnvironment.FileCollection.ToolBarFromString(bIsGroup ? sToolbar.Substring(7): sToolbar);
      }

      // A group with fewer than two toolbars is dropped when a toolbar was also found.
      if (null != tbg && null != tb  && tbg.Count < 2)
        tbg = null;
 
      // If nothing was found, the first message is shown. Otherwise the group is popped up when
      // present, else the toolbar, and a false result from that call shows the second message.
      if (tb== null && tbg == null)
      {
        Rhino.UI.Dialogs.ShowMessage(string.Format(Rhino.UI.Localization.LocalizeString("No toolbar or group named \"{0}\"\nfound to pop-up", 104), sToolbar), Rhino.UI.Localization.LocalizeString("Pop-up Toolbar Error", 105), Rhino.UI.ShowMessageButton.OK, Rhino.UI.ShowMessageIcon.None);
      }
      else if ((null != tbg && !tbg.PopUpToolBarGroup(ToolBar.PopUpToolBarJustification.Center, ptScreen, null)) ||
        (null == tbg && null != tb && !tb.PopUpToolBar(ToolBar.PopUpToolBarJustification.Center, ptScreen, null, null)))
      {
        Rhino.UI.Dialogs.ShowMessage(string.Format(Rhino.UI.Localization.LocalizeString("Unable to pop-up toolbar \"{0}\"",106), sToolbar), Rhino.UI.Localization.LocalizeString("Pop-up Toolbar Error",108), Rhino.UI.ShowMessageButton.OK, Rhino.UI.ShowMessageIcon.None);
      }
    }

    /// <summary>
    /// Returns the first group with that name in collection order, or null.
    /// </summary>
    private static ToolBarGroup SearchAllFilesForGroup(string sGroup)
    {
      ToolBarGroup tbg = null;
      for (int i = 0, iCount = Rhino.UI.RuiEnvironment.FileCollection.Count; null == tbg && i < iCount; ++i)
        tbg = Rhino.UI.RuiEnvironment.FileCollection.File(i).ToolBarGroups.ItemFrom(sGroup);
      return tbg;
    }
    
    /// <summary>
    /// Returns the first toolbar with that name in collection order, or null.
    /// </summary>
    private static ToolBar SearchAllFilesForToolBar(string toolbar)
    {
      ToolBar tb = null;
      for (int i = 0, iCount = Rhino.UI.RuiEnvironment.FileCollection.Count; null == tb && i < iCount; ++i)
        tb = Rhino.UI.RuiEnvironment.FileCollection.File(i).ToolBars.ItemFrom(toolbar);
      return tb;
    }

    /// <summary>
    /// Shows or hides the group holding a toolbar. With stringIsFileName the string names the file
    /// and itemId must be supplied; otherwise the toolbar is looked up by name and its own file and
    /// id replace the ones passed in.
    /// </summary>
    internal static bool ShowToolBar(bool stringIsFileName, Guid itemId, string fileNameOrToolbarName, bool show)
    {
      bool result = false;

      ToolBarGroup tbg = null;

      RuiFile file = null;

      if (stringIsFileName)
      {
        file = Rhino.UI.RuiEnvironment.FileCollection.File(fileNameOrToolbarName);
      }
      else
      {
        ToolBar tb = Rhino.UI.RuiEnvironment.FileCollection.ToolBarFromString(fileNameOrToolbarName);
        if (null != tb)
        {
          file = tb.File;
          itemId = tb.ID;
        }
      }

      // With no file or an empty id, tbg stays null.
      if (null != file && (Guid.Empty != itemId))
      {
        tbg = file.ToolBarGroups.ItemFrom(itemId);
        // Showing a toolbar that has no group tears it off into a new group; hiding never creates
        // a group.
        if (null == tbg && show)
          tbg = file.ToolBarGroups.TearOffToolBar(itemId);
      }

      // Hiding something that has no group counts as success. Example: show false for an unknown
      // name returns true, while show true for it returns false.
      if ((null == tbg) && (false == show))
        result = true;

      if (null != tbg)
      {
        tbg.Visible = show;
        result = true;
      }

      return result;
    }

    // Prompts user to see if s/he wants to reset = true if s/he says yes
    public static bool OkToResetToolbarsMessage(System.Windows.Forms.IWin32Window parent)
    {
      // A null parent falls back to the main window as owner. Only OK returns true; Cancel or
      // closing the box gives false.
      System.Windows.Forms.DialogResult result = System.Windows.Forms.MessageBox.Show(parent ?? RhinoWindows.RhinoWinApp.MainWindow, Rhino.UI.Localization.LocalizeString("Resetting the toolbars will close all currently open toolbar files and open the default Rhino toolbar. You will be asked to restart Rhino to complete the process.", 132), Rhino.UI.Localization.LocalizeString("Reset To Default", 144), System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Exclamation);
      return result == System.Windows.Forms.DialogResult.OK;
    }

    // Reset the toolbars
    public static void ToolbarReset()
    {
      // Diagnostics for the open files are gathered before anything is closed, since closing
      // removes what they describe.
      var log = new OpenFileDiagnostics(); 
      log.WriteLog();

      // Set first so that SaveToolBarFiles skips writing during the exit that follows.
      g_tool_bar_reset = true;
      UnsafeNativeMethods.Toolbar_Reset();

      // Removing the saved file list and version numbers makes the next start look like a first
      // run, so the default file is unpacked again.
      ToolbarsPlugIn.ThePlugIn.Settings.DeleteChild(ToolBarsChildKey);
      // Moved this code above the rui file closing for-loop, so we don't reset the mainmenu a bunch of times
      try
      {
        string menu_registry_path;
        using (var holder = new Rhino.Runtime.InteropWrappers.StringHolder())
        {
          var ptr_str = holder.NonConstPointer();
          // The native call fills the holder, and the registry path is read back from it.
          UnsafeNativeMethods.CRhinoApp_GetRhinoSchemeRegistryPath(true, ptr_str);
          menu_registry_path = holder.ToString();
        }
        if (!string.IsNullOrEmpty(menu_registry_path))
        {
          // This key remains if user had a terminal failure (& did
          //  not exit properly with File|Exit) or the Command Window was not closed.
          var pathOneExists = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(menu_registry_path + "\\Install\\rhiexec");
          // The subkey is deleted only if it can be opened.
          if (pathOneExists != null)
            Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(menu_registry_path + "\\Install\\rhiexec");
        }
      }
      catch (Exception ex)
      {
        Rhino.Runtime.HostUtils.ExceptionReport(ex);
      }

      /////////////////////////////////////////////////////////////////////
      // close all files that are open - including the default collection
      for (int i = Rhino.UI.RuiEnvironment.FileCollection.Count - 1; i >= 0; i--)
      {
        // Files are closed from the last index down so that removing one does not shift the
        // indices still to be visited.
        Rhino.UI.RuiEnvironment.FileCollection.CloseFile(i, true, true, false);
      }

      // Reset the sidebar, if applicable
      DockBar.Hide(Sidebar1Id, true);
      // Hide, dock left, show: puts the sidebar back at its default place and makes it visible.
      DockBar.Dock(Sidebar1Id, DockBarDockLocation.Left);
      DockBar.Show(Sidebar1Id, true);

      DockBar.RecalcRhinoLayout();

      // Delete any existing toolbar settings
      // These use Shell OpenFile, which the registry changes in RhinoCommon can cause to fail
      ResetDeleteFileHelper(Rhino.ApplicationSettings.FileSettings.DefaultRuiFile);
      
      // remove any saved plug-in rui copies
      foreach (var item in PlugInRuiFileNameDictionary)
      {
        // Deletes every plug-in copy that CopyRuiFile recorded in this session.
        ResetDeleteFileHelper(item.Key);
      }
      // Forgets which plug-in files were closed, so plug-in RUI files load again after a restart.
      Rhino.UI.RuiEnvironment.ResetClosedPlugInRuiFileList();

      ResetDeleteFileHelper(System.IO.Path.Combine(Rhino.ApplicationSettings.FileSettings.GetDataFolder(true), "Package.xml"));

      Rhino.UI.Dialogs.ShowMessage(Rhino.UI.Localization.LocalizeString("You must restart rhino for the Toolbars to finish resetting.", 109), Rhino.UI.Localization.LocalizeString("Toolbar Reset", 110), Rhino.UI.ShowMessageButton.OK, Rhino.UI.ShowMessageIcon.Exclamation);
      // The reset only finishes with a restart; this flag lets other code know one is pending.
      ToolbarResetPending = true;
    }

    static void ResetDeleteFileHelper(string fileName)
    {
      // Blank names and missing files are skipped. A delete failure is shown and reported but does
      // not stop the reset.
      if (string.IsNullOrWhiteSpace(fileName)) { return; }
      if (System.IO.File.Exists(fileName))
      {
        try { System.IO.File.Delete(fileName); }
        catch (Exception e)
        {
          Rhino.UI.Dialogs.ShowMessage(string.Format(Rhino.UI.Localization.LocalizeString("Unable to delete file\"{0}\"\n\nException: {1}", 220), fileName, e.Message), Rhino.UI.Localization.LocalizeString("Error Deleting File",221), Rhino.UI.ShowMessageButton.OK, Rhino.UI.ShowMessageIcon.Exclamation);  
          Rhino.Runtime.HostUtils.ExceptionReport(e);
        }
      }
    }
    
    // Set this true when Reset is called.  Checked in C# code.
    public static bool ToolbarResetPending { get; private set; }

    // Called from C++ code
    public static Macro MacroFromMenuItem(Guid idFile, Guid idMenu, Guid idMenuItem)
    {
      // Null when no menu item matches the three ids.
      MenuItem mi = Rhino.UI.RuiEnvironment.FileCollection.MenuItemFromId(idFile, idMenu, idMenuItem);
      return (null != mi) ? mi.Macro : null;
    }

    // Called when user misses nVida bitmap item in Options;  Called from C++ code
    public static bool UpdateNvidiaDriverMessage()
    {
      // Shows the form modally over the main window and returns true only for OK; the form is
      // disposed either way.
      using (var form = new UpdateNvidiaDriverForm())
      {
        var dr = form.ShowDialog(RhinoWindows.RhinoWinApp.MainWindow);
        return dr == System.Windows.Forms.DialogResult.OK;
      }
    }

    /// <summary>
    /// Walks one native menu and its submenus in step with the XML. Each submenu level appends
    /// /rhino_menu to the XPath. Each leaf item that has text, a native menu handle, a position and
    /// a runtime id, but no RUI menu ids, is matched by its text.
    /// </summary>
    static void UpdateRhinoMenuItemBitmap(System.Xml.XmlDocument doc, Toolbars.InteropWrappers.MRuiCreateMenu menu, string sSelect)
    {
      for (int i = 0, iCount = menu.m_MenuItems.Count; i < iCount; ++i)
      {
        Toolbars.InteropWrappers.MRuiCreateMenu miMenu = menu.m_MenuItems[i];
        if (null != miMenu.m_SubMenu)
        {  // Recursive router... all sub(ordinate) menus and menu items are in a menu format.  It is a dense data structure!
          // The step names no submenu, so SelectSingleNode below takes the first match in document
          // order at that depth. Example: a second-level item is sought under
          // //rhino_menus/rhino_menu/rhino_menu.
          string subSelect = sSelect + "/rhino_menu";
          UpdateRhinoMenuItemBitmap(doc, miMenu.m_SubMenu, subSelect);
        }
        else if (!miMenu.m_bIsSeporator
          && !string.IsNullOrEmpty(miMenu.m_sMenuString)
          && Guid.Empty == miMenu.m_idMenu
          && Guid.Empty == miMenu.m_idMenuItem
          && IntPtr.Zero != miMenu.m_hMenu
          && miMenu.m_iMenuItemIndex >= 0
          && miMenu.m_RuntimeMenuItemID > 0)
        {
          // MenuStringToXmlString converts the menu text into the form held in the text attribute,
          // and the result is placed between single quotes in the XPath.
          string select = sSelect + "/rhino_menu_item[@text='" + Rhino.UI.XML.StringParse.MenuStringToXmlString(miMenu.m_sMenuString) + "']";
          System.Xml.XmlNode node = doc.SelectSingleNode(select);

          // Insert any new bitmaps into the menu item
          if (null != node)
          {
            Guid idFile = Guid.Empty, idItem = Guid.Empty;
            // Both macro_file and macro must parse as non-empty GUIDs; they name the RUI file and
            // the macro whose bitmap is used.
            if (Rhino.UI.XML.StringParse.GetNodeAttributeGuid(node, "macro_file", ref idFile)
              && Guid.Empty != idFile 
              && Rhino.UI.XML.StringParse.GetNodeAttributeGuid(node, "macro", ref idItem)
              && Guid.Empty != idItem)
            {
              RuiFile file = Rhino.UI.RuiEnvironment.GetRuiFile(idFile);
              if (null != file)
              {
                Macro m = file.Macros.ItemFrom(idItem);
                if (null != m)
                {
                  var bmSmall = file.Bitmaps.CachedExtractedBitmap(BitmapCollections.CollectionImageSize.Small, m.BitmapId);
                  // The clone is drawn on, so the cached bitmap itself is left as it is.
                  var bm = null == bmSmall ? null : (System.Drawing.Bitmap)bmSmall.Clone();
                  if (null != bm)
                  {
                    using (var g = System.Drawing.Graphics.FromImage(bm))
                    {
                      // Filling with the menu bar colour and drawing the original over it flattens
                      // transparent pixels onto the menu background before conversion to an
                      // HBITMAP.
                      g.Clear(System.Drawing.SystemColors.MenuBar);
                      g.DrawImageUnscaled(bmSmall, 0, 0);
                    }
                    var hBitmap = bm.GetHbitmap();
                    if (IntPtr.Zero != hBitmap)
                    {
                      // MF_BYPOSITION: the item is addressed by m_iMenuItemIndex and
                      // not by command id.
                      RhInteropServices.SetMenuItemBitmaps(miMenu.m_hMenu, (uint)miMenu.m_iMenuItemIndex, RhInteropServices.MF_BYPOSITION, hBitmap, IntPtr.Zero);
                    }
                    bm.Dispose();
                  }
                }
              }
            }
          }
        }
      }  // End for, noy recursion
    }

    // Load the bitmap assignments for the main menu from an embedded resource.  This will allow us to show pictures
    // for all the rhino main menus.
    static void UnpackMenuBitmapFile()
    {
      try
      {
        // The embedded resource is found by the name suffix .RhinoMenuBitmaps.xml. If there is no
        // resource, there are no bitmaps and no error.
        using (var strmReader = Rhino.UI.Controls.Internal.Utilities.GetEmbeddedResourceStreamReader(".RhinoMenuBitmaps.xml"))
        {
          if (null == strmReader) { return; }

          var doc = new System.Xml.XmlDocument();
          doc.Load(strmReader);

          AssignMacroBitmapsToRhinoMenus(doc);
        }
      }
      catch (Exception ex)
      {   // Not fatal... user gets program without bitmaps
        Rhino.Runtime.HostUtils.ExceptionReport(ex);
      }
    }

    /// <summary>
    /// Example: for a.rui this gives a.rui.error, or a.rui.error1, a.rui.error2 and so on when
    /// earlier names exist. The name is only chosen; no file is created.
    /// </summary>
    static string GetErrorFileName(string fileName)
    {
      string errorFilename = fileName + ".error";
      int uniquer = 0;
      while (System.IO.File.Exists(errorFilename))
        errorFilename = fileName + ".error" + (++uniquer);
      return errorFilename;
    }

    // Only unpack default rui file if need to, if it is in the profile, don't 
    // overwrite user's work
    internal static string UnpackDefaultRuiFile(bool replaceExisting) 
    {
      // With replaceExisting false, an existing default file is returned untouched. With true, it
      // is moved to a .error name, any file still at the path is deleted, and a fresh copy is
      // extracted. Returns null if the delete or the extraction fails.
      string defaultRuiFilename = Rhino.ApplicationSettings.FileSettings.DefaultRuiFile;
      if (System.IO.File.Exists(defaultRuiFilename))
      {
        if (!replaceExisting) { return defaultRuiFilename; }
        try
        {
          string renamedCopy = GetErrorFileName(defaultRuiFilename);
          // A failed move is ignored. The delete below then removes the file so extraction can
          // still go ahead, and the broken copy is lost.
          System.IO.File.Move(defaultRuiFilename, renamedCopy);
        }
        catch (Exception) 
        {
          // Ignored
        }
        
        try
        {
          if (System.IO.File.Exists(defaultRuiFilename))
          {
            System.IO.File.Delete(defaultRuiFilename);
          }
        }
        catch (Exception ex)
        {
          SystemErrorMessageBox(string.Format(Rhino.UI.Localization.LocalizeString("Unable to delete default RUI file: {0}\n\nException:\n{1}", 236), defaultRuiFilename, ex.Message), Rhino.UI.Localization.LocalizeString("Rhino Delete File Error", 237));
          return null;
        }
      }

      // Reached when the file was absent or has just been cleared away.
      bool good = UnpackDefaultRuiFile(defaultRuiFilename);
      if (!good)
      {
        SystemErrorMessageBox(string.Format(Rhino.UI.Localization.LocalizeString("Unable to extract default RUI file to: {0}", 238), defaultRuiFilename), Rhino.UI.Localization.LocalizeString("Rhino Extract default RUI File Error", 239));
        return null;
      }

      return defaultRuiFilename;
    }

    internal static bool UnpackDefaultRuiFile(string outputFileName)
    {
      try
      {
        // Copies the embedded .default.rui resource to outputFileName in 1024-byte chunks,
        // creating the folder first; File.Create overwrites any file already there. Returns false
        // when the resource is missing, or after a message box on any other failure.
        using (var strmIn = Rhino.UI.Controls.Internal.Utilities.GetEmbeddedResourceStream(".default.rui"))
        {
          if (null == strmIn) { return false; }
          string outputFolder = System.IO.Path.GetDirectoryName(outputFileName);
          if (!System.IO.Directory.Exists(outputFolder))
          {
            try { System.IO.Directory.CreateDirectory(outputFolder); }
            catch (Exception ex)
            {
              SystemErrorMessageBox(string.Format(Rhino.UI.Localization.LocalizeString("Unable create default RUI folder: {0}\n\nException\n{1}", 245), outputFolder, ex.Message), Rhino.UI.Localization.LocalizeString("Rhino Delete File Error",248));
              return false;
            }
          }

          using (var strmOut = System.IO.File.Create(outputFileName))
          {
            int iBytesRead;
            const int cBytesToRead = 1024;
            var oBuffer = new byte[cBytesToRead];
            while ((iBytesRead = strmIn.Read(oBuffer, 0, oBuffer.Length)) > 0)
              strmOut.Write(oBuffer, 0, iBytesRead);
            strmOut.Close();
          }
        }
      }
      catch (Exception ex)
      {
        SystemErrorMessageBox(string.Format(Rhino.UI.Localization.LocalizeString("Error extracting default RUI file to {0}\n\nException\n{1}", 266), outputFileName, ex.Message), Rhino.UI.Localization.LocalizeString("Rhino Delete File Error",267));
        return false;
      }
      return true;
    }

    private static void InitSidebar(Rhino.UI.Controls.ToolBarGroupDockBar db, Rhino.UI.Controls.SidebarSaveSettings settings)
    {
      // Does nothing without a dock bar, saved settings, an open file with the saved file id, or a
      // group with the saved group id.
      if (null == db || null == settings)
        return;
      RuiFile file = Rhino.UI.RuiEnvironment.FileCollection.File(settings.GuidFile);
      if (null == file)
        return;
      ToolBarGroup tbg = file.ToolBarGroups.ItemFrom(settings.GuidGroup);
      if (null != tbg)
        db.GroupControl.EmbeddedToolBarGroup = tbg;
    }

    /// <summary>
    /// Returns null when the id is already used by a dock bar, when Create fails, or on an
    /// exception.
    /// </summary>
    private static Rhino.UI.Controls.ToolBarGroupDockBar CreateSideBarControl(Guid id, DockBarDockLocation dockLocation, string sCaption) 
    {
      Rhino.UI.Controls.ToolBarGroupDockBar db = null; // Return value
      try
      {
        var dbc = new Rhino.UI.Controls.ToolBarGroupDockBarControl();
        
        if (!DockBar.DockBarIdInUse(id))
        {
          // Allow side bar to update contents immedialy, even if off screen.
          // Necessary because if toolbar changes position while file is being opened.
          dbc.GroupControl.DelayRecalc = false;
          
          db = new Rhino.UI.Controls.ToolBarGroupDockBar(dbc, id, sCaption, true);
          var ptCreate = g_pt_create_sidebar;
          // Created hidden, with docking allowed on every side, and floated at the current
          // staggered point.
          var createOptions = new DockBarCreateOptions { DockLocation = dockLocation, Visible = false, DockStyle = DockBarDockStyle.All, FloatPoint = ptCreate };
          if (db.Create(createOptions))
          {
            g_pt_create_sidebar.Offset(48, 48);
            db.InitialValues();  // Sets visible true
            if (DockBarDockLocation.Floating == dockLocation)
            {
              // Make sure the sidebar is on visible screen before showing it
              if (ptCreate.X == 0 && ptCreate.Y == 0)
              {
                // A point of (0, 0) is replaced by the centre of that screen's working area. For a
                // working area at X 0 with width 1920, the bar floats at X 960.
                var wa = System.Windows.Forms.Screen.FromPoint(ptCreate).WorkingArea;
                ptCreate.X = wa.X + wa.Width / 2;
                ptCreate.Y = wa.Y + wa.Height / 2;
              }
              db.Float(ptCreate);
            }
            else
              db.Dock(dockLocation);
          }
          else
          {
            db.Hose(); // This can be done safely here because the DockBar create failed
            dbc.Dispose(); // Need to clean controls up manually
            db = null;
          }
        }
      }
      catch (Exception ex)
      {
        Rhino.Runtime.HostUtils.ExceptionReport(ex);
        db = null;
      }
      return db;
    }

    public static Rhino.UI.Controls.ToolBarGroupDockBar Sidebar1 // The same as in Rhino.UI
    {
      get { return g_sidebar1; }
    }

    public static Rhino.UI.Controls.ToolBarGroupDockBar SidebarMRU
    {
      get { return g_sidebar_mru; }
    }

    public static Rhino.UI.Controls.ToolBarGroupDockBar[] Sidebars
    {
      get
      {
        // A one-element array holding Sidebar1, which may be null.
        return new[] { Sidebar1 };
      }
    }
    #region MajorMinorSettings

    /// <summary>
    /// 0.0 means not read yet; GetPersistentSettingsVersion fills in both numbers.
    /// </summary>
    static int g_profile_context_major = 0;
    static int g_profile_context_minor = 0;

    static int ProfileMajorVersion
    {
      get
      {
        GetPersistentSettingsVersion();
        return g_profile_context_major;
      }
    }

    static int ProfileMinorVersion
    {
      get
      {
        GetPersistentSettingsVersion();
        return g_profile_context_minor;
      }
    }

    static void GetPersistentSettingsVersion()
    {
      // Returns early once either number is non-zero. If the settings are absent or both read as
      // 0, the next property access reads them again.
      if (0 != g_profile_context_major || 0 != g_profile_context_minor)
        return; // One-time only
      try
      {
        Rhino.PersistentSettings persistent_settings;
        ToolbarsPlugIn.ThePlugIn.Settings.TryGetChild(ToolBarsChildKey, out persistent_settings);
        if (null == persistent_settings) { return; }

        // The version entries are hidden from the settings UI again each time they are read.
        if (persistent_settings.TryGetInteger(ToolBarMajorVersionEntry, out g_profile_context_major))
        {
          persistent_settings.HideSettingFromUserInterface(ToolBarMajorVersionEntry);
        }


        if (persistent_settings.TryGetInteger(ToolBarMinorVersionEntry, out g_profile_context_minor))
        {
          persistent_settings.HideSettingFromUserInterface(ToolBarMinorVersionEntry);
        }
      }
      catch (Exception ex)
      {
        Rhino.Runtime.HostUtils.ExceptionReport(ex);
      }
    }
    #endregion //MajorMinorSettings
    
    /// <summary>
    /// True during LoadToolBarFiles and ConvertToolBars; OnLoadPLugIn ignores events while it is
    /// set.
    /// </summary>
    public static bool LoadingToolBars { get; set; }

    public static string RhinoMenuBitmapsFromMacroFileName
    {
      get
      {
        // A file named RhinoMenuBitmaps.xml on the current user's desktop.
        return System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop) + System.IO.Path.DirectorySeparatorChar + "RhinoMenuBitmaps.xml";
      }
    }

    private static void AssignMacroBitmapsToRhinoMenus(System.Xml.XmlDocument doc)
    {
      try
      {
        if (null == doc)  { return; }

        var menu = new Toolbars.InteropWrappers.MRuiCreateMenu();
        // Gives up if the native main menus cannot be read or there are none.
        if (!Toolbars.InteropWrappers.RuiUtilities.GetRhinoMainMenus(ref menu) || 0 >= menu.m_MenuItems.Count) { return; }

        for (int i = 0, iCount = menu.m_MenuItems.Count; i < iCount; ++i)
        {
          // Each top-level menu is matched under //rhino_menus/rhino_menu, anywhere in the
          // document.
          UpdateRhinoMenuItemBitmap(doc, menu.m_MenuItems[i], "//rhino_menus/rhino_menu");
        }
      }
      catch (Exception ex)
      {   // Not fatal... user gets program without bitmaps
        Rhino.Runtime.HostUtils.ExceptionReport(ex);
      }
    }

    internal static void AssignMacroBitmapsToRhinoMenus(string sXmlFile)
    {
      // A missing file is ignored; load or assignment errors are reported, not thrown.
      if (string.IsNullOrEmpty(sXmlFile) || !System.IO.File.Exists(sXmlFile)) { return; }
      try
      {   // Used by debugging tools
        var doc = new System.Xml.XmlDocument();
        doc.Load(sXmlFile);
        AssignMacroBitmapsToRhinoMenus(doc);
      }
      catch (Exception ex)
      {
        Rhino.Runtime.HostUtils.ExceptionReport(ex);
      }
    }
    public static string ToolBarsChildKey
    {
      // Name of the persistent-settings child that holds the version numbers and file list;
      // SaveToolBarFiles and ToolbarReset both delete it.
      get { return "StartupSettings"; }
    }
    static string ToolBarMajorVersionEntry
    {
      get { return "MajorVersion"; }
    }
    static string ToolBarMinorVersionEntry
    {
      get { return "MinorVersion"; }
    }
    static string ToolBarFilesEntry
    {
      get { return "RuiFiles"; }
    }
    /// <summary>
    /// Set by ToolbarReset and not cleared in this class; it makes SaveToolBarFiles return without
    /// saving.
    /// </summary>
    static bool g_tool_bar_reset = false;

    #region Structure to help log open file information to log
    // Helper class to log diagnostics for non-default file in logs
    class FileDiagnostics
    {
      public FileDiagnostics(string fileName)
      {
        // FileName is set first so it keeps the requested path even when that file is not open, in
        // which case FromFile returns early and leaves the counts at zero.
        FileName = fileName;
        FromFile(Rhino.UI.RuiEnvironment.FileCollection.File(fileName));
      }
      public FileDiagnostics(RuiFile file)
      {
        FromFile(file);
      }
      void FromFile(RuiFile file)
      {
        if (null == file)
        {
          return;}
        FileName = file.FileName;
        FileAlias = file.FileAlias;
        // FileExists is false for a blank name, without touching the disk.
        FileExists = !string.IsNullOrWhiteSpace(FileName) && System.IO.File.Exists(FileName);
        ToolBarCount = file.ToolBars.Count;
        ToolBarGroupCount = file.ToolBarGroups.Count;
        VisibleGroupCount = 0;
        // Counts the groups whose Visible is true.
        foreach (var group in file.ToolBarGroups.Cast<ToolBarGroup>().Where(g=>g.Visible))
        {
          VisibleGroupCount++;
        }
        var bmCol = file.Bitmaps.GetBitmapCollection(BitmapCollections.CollectionImageSize.Small);
        // A missing bitmap collection counts as 0 ids.
        Bitmap1Count = bmCol == null ? 0 : bmCol.IdCount;
        bmCol = file.Bitmaps.GetBitmapCollection(BitmapCollections.CollectionImageSize.Medium);
        Bitmap2Count = bmCol == null ? 0 : bmCol.IdCount;
        bmCol = file.Bitmaps.GetBitmapCollection(BitmapCollections.CollectionImageSize.Large);
        Bitmap3Count = bmCol == null ? 0 : bmCol.IdCount;
        MacroCount = file.Macros.Count;
      }

      public void WriteLog(string eventSource)
      {
      }
      public string FileName { get; private set; }
      string FileAlias { get; set; }
      bool FileExists { get; set; }
      int ToolBarCount { get; set; }
      int ToolBarGroupCount { get; set; }
      int VisibleGroupCount { get; set; }
      int MacroCount { get; set; }
      int Bitmap1Count { get; set; }
      int Bitmap2Count { get; set; }
      int Bitmap3Count { get; set; }
    }
    // log about all the open files when reset button is run
    class OpenFileDiagnostics
    {
      public OpenFileDiagnostics()
      {
        // The default file is described whether or not it is open, and it is left out of the list
        // by an ordinal name match.
        DefaultFile = new FileDiagnostics(Rhino.ApplicationSettings.FileSettings.DefaultRuiFile);
        OpenRuiFileList = new System.Collections.Generic.List<FileDiagnostics>();
        foreach(var f in Rhino.UI.RuiEnvironment.FileCollection)
        {
          if (!f.FileName.Equals(DefaultFile.FileName, StringComparison.Ordinal))
          {
            OpenRuiFileList.Add(new FileDiagnostics(f));
          }
        }
        SideBarExists = Sidebar1 != null;
        SideBarIsVisible = Sidebar1 != null && Sidebar1.IsVisible;
        // Without a sidebar, its location is recorded as Left.
        SideBarLocation = Sidebar1 != null ? (int)Sidebar1.DockLocation : (int)DockBarDockLocation.Left;
      }
      FileDiagnostics DefaultFile { get; set; }
      System.Collections.Generic.List<FileDiagnostics> OpenRuiFileList { get; set; }
      bool SideBarExists { get; set; }
      bool SideBarIsVisible { get; set; }
      int SideBarLocation { get; set; }
      public void WriteLog()
      {
        // Only the non-default files are written, each tagged ToolbarReset.
        foreach (var item in OpenRuiFileList)
        {
          item.WriteLog("ToolbarReset");
        }
      }
    }
    
    #endregion
  
  }
}
