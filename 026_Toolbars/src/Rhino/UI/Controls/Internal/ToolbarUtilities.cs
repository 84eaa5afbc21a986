/*
 * Helpers for the toolbar UI. They restore a saved cursor, marshal control refreshes to the UI
 * thread, run a macro's script through Rhino and launch a bitmap editor. They also find the
 * roaming toolbar folder and embedded resources, format a Guid as a C++ initializer, deep-copy
 * menu descriptions and map localized menu names to English. The static methods keep no state
 * between calls. Several of them report exceptions through HostUtils.ExceptionReport and return
 * null or false instead of throwing.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Rhino.Runtime;
using Toolbars;
using Toolbars.InteropWrappers;

namespace Rhino.UI.Controls.Internal
{
  /// <summary>
  /// Restores Cursor.Current when disposed.
  /// To use, just use a new instance of it inside a using() block, like this:
  /// using (UseWaitCursor wc = new UseWaitCursor()) {
  ///   DoLongOperation();
  /// }
  /// </summary>
  internal class UseWaitCursor : IDisposable
  {
    /// <summary>
    /// Cursor captured at construction; set to null by Dispose, so a second Dispose leaves
    /// Cursor.Current untouched.
    /// </summary>
    private Cursor m_CurrentCursor;

    /// <summary>
    /// Only records Cursor.Current; any cursor change is made by the caller inside the using block
    /// and undone by Dispose.
    /// </summary>
    public UseWaitCursor()
    {
      m_CurrentCursor = Cursor.Current;
    }

    /// <summary>
    /// Called when this instance is destroyed.  If using()'s are used, <see cref="IDisposable.Dispose"/> will
    /// be called when they leave scope.
    /// </summary>
    public void Dispose()
    {
      if (null != m_CurrentCursor)
        Cursor.Current = m_CurrentCursor;
      m_CurrentCursor = null;
    }
  }

  static internal class Utilities
  {
    // Delegates.
    public delegate void VoidDelegate();

    public static void RefreshControl(Control control)
    {
      // Off the thread that owns the control's handle, Invoke runs Refresh on that thread and
      // blocks until it finishes; otherwise Refresh runs directly.
      if (control.InvokeRequired)
      {
        control.Invoke(new VoidDelegate(control.Refresh));
        return;
      }

      control.Refresh();
    }

    public static bool ParentHMenuAndSubMenuIndex(string sExtendRhinoMenu, System.Guid idFile, System.Guid idMenu, System.Guid idMenuItem, out System.IntPtr hMenuParent, out int iSubMenuIndex)
    {
      // Outputs are reset first so they are defined on every return path, including the early
      // false return for a null or empty menu name.
      hMenuParent = System.IntPtr.Zero;
      iSubMenuIndex = -1;
      if (string.IsNullOrEmpty(sExtendRhinoMenu))
        return false;

      hMenuParent = RuiUtilities.FindExtendMenuItem(sExtendRhinoMenu, idFile, idMenu, idMenuItem, ref iSubMenuIndex);
      // Succeeds for any non-negative index, including a sub-menu at index 0.
      return (hMenuParent != System.IntPtr.Zero && iSubMenuIndex >= 0);
    }

    public static void PrintDebugMessage(string s)
    {
    }

    public static bool InDesignMode
    {
      get
      {
        // True whenever the code is not running inside Rhino.
        return !HostUtils.RunningInRhino;
      }
    }

    public static void RunScript(Control control, Macro macro, bool bFromMenu)
    {
      try
      {
        // Releasing capture keeps the control from holding the mouse while the command runs.
        if (null != control && control.Capture)
          control.Capture = false;

        if (null != macro)
        {
          Rhino.RhinoApp.SetFocusToMainWindow();

          string script = macro.Script;
          // Menu clicks go through RunMenuScript, other sources go to the native toolbar manager
          // with the tooltip, and any exception is reported rather than thrown.
          if (!string.IsNullOrEmpty(script) && macro.File != null)
          {
            // The RUI file name is inserted quoted, e.g. with file tools.rui the script -Load
            // %RUIFILE% becomes -Load "tools.rui".
            script = script.Replace("%RUIFILE%", "\"" + macro.File.FileName + "\"");
          }

          if (bFromMenu) // System.Windows.Forms.MenuItem
            Rhino.RhinoApp.RunMenuScript(script);
          else
            global::UnsafeNativeMethods.CRhinoUiToolBarManager_OnToolBarButtonClicked(script, macro.ToolTipString);
        }
      }
      catch (System.Exception ex)
      {
        Rhino.Runtime.HostUtils.ExceptionReport(ex);
      }
    }

    public static void SetFocusToActiveView()
    {
      Rhino.RhinoApp.SetFocusToMainWindow();
    }

    public static Process ProcessExecuteEditBitmapFile(string sFileName)
    {
      // An existing RuiSettings.BitmapEditor is started with the quoted file as its argument.
      // Otherwise the file's registered shell verbs are searched case-insensitively for Edit.
      // Returns null if neither applies.
      Process process = null;
      ProcessStartInfo psi = new ProcessStartInfo(sFileName);

      if (!string.IsNullOrEmpty(RuiSettings.BitmapEditor) && System.IO.File.Exists(RuiSettings.BitmapEditor))
      {
        psi.FileName = RuiSettings.BitmapEditor;
        psi.Arguments = "\"" + sFileName + "\"";
        process = Process.Start(psi);
      }
      else
      {
        // The loop stops at the first match because Verb is then no longer empty.
        for (int v = 0; string.IsNullOrEmpty(psi.Verb) && v < psi.Verbs.Length; v++)
        {
          if (string.Compare(psi.Verbs[v], "Edit", System.StringComparison.OrdinalIgnoreCase) == 0)
            psi.Verb = psi.Verbs[v];
        }

        if (!string.IsNullOrEmpty(psi.Verb))
          process = Process.Start(psi);
      }

      return process;
    }

    /// <summary>
    /// Returns the path to the folder where Rhino saves all toolbar related files.
    /// </summary>
    /// <param name="sDataFolder">The path whene the toolbar data is stored.</param>
    /// <returns>true if successful, false otherwise.</returns>
    public static bool RhinoRoamingProfileToolBarFolder(out string sDataFolder)
    {
      sDataFolder = Rhino.ApplicationSettings.FileSettings.GetDataFolder(true);

      if (string.IsNullOrWhiteSpace(sDataFolder))
        return false;

      // On success the path ends with a separator, e.g. <data folder>\UI\ on Windows; on failure
      // sDataFolder keeps what GetDataFolder returned.
      sDataFolder = Path.Combine(sDataFolder, "UI" + Path.DirectorySeparatorChar);
      return true;
    }


    public static StreamReader GetEmbeddedResourceStreamReader(string resourceName)
    {
      StreamReader result = null;

      try
      {
        // Returns null when no resource matches or an exception was reported; disposing the reader
        // also closes the stream.
        Stream stream = GetEmbeddedResourceStream(resourceName);
        if (stream != null)
        {
          result = new StreamReader(stream);
        }
      }
      catch (System.Exception ex)
      {
        Rhino.Runtime.HostUtils.ExceptionReport(ex);
      }

      return result;
    }

    public static Stream GetEmbeddedResourceStream(string sResourceName)
    {
      Stream stream = null;

      try
      {
        if (!string.IsNullOrEmpty(sResourceName))
        {
          // Manifest names are namespace-qualified, so a leading dot is added and matched by
          // Contains: Default.rui becomes .Default.rui and matches Toolbars.Resources.Default.rui.
          // The first resource in manifest order wins.
          string sEndsWith = '.' == sResourceName[0] ? sResourceName : '.' + sResourceName;
          Assembly assembly = Assembly.GetExecutingAssembly();
          string[] resources = assembly.GetManifestResourceNames();
          string sResourceExists = string.Empty;
          for (int i = 0; string.IsNullOrEmpty(sResourceExists) && i < resources.Length; i++)
          {
            if (resources[i].Contains(sEndsWith))
              sResourceExists = resources[i];
          }

          if (!string.IsNullOrEmpty(sResourceExists))
            stream = assembly.GetManifestResourceStream(sResourceExists);
        }
      }
      catch (System.Exception ex)
      {
        Rhino.Runtime.HostUtils.ExceptionReport(ex);
      }

      return stream;
    } // GetEmbeddedResourceStream

    /// <summary>
    /// Get the C++ structure initialization code for the guid
    /// </summary>
    /// <param name="guid">12345678_abcd_efgh_ijkl_0123456789ab</param>
    /// <returns>Formatted as
    /// static struct ON_UUID = {...
    /// { 0x12345678, 0xabcd, 0xcdef, { 0xij, 0xkl, 0x01, 0x23, 0x45, 0x67, 0x89, 0xab } };
    /// </returns>
    public static string GuidToCppStructString(System.Guid guid)
    {
      // ToByteArray stores the first three fields little-endian, so on little-endian machines
      // BitConverter reads them back whole. Guid 00000001-0002-0003-0405-060708090a0b gives {
      // 0x00000001, 0x0002, 0x0003, { 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0a, 0x0b } }.
      byte[] gb = guid.ToByteArray();

      if (gb.Length < 16)
        return string.Empty;

      // Format for the struct of
      // { 0x12345678, 0xabcd, 0xcdef, { 0x01, 0x23, 0x45, 0x67, 0x89, 0xab, 0xcd, 0xef } }; // 2 componets, 4 bytes
      string sComponent1_4 = string.Format("0x{0:x08}, 0x{1:x04}, 0x{2:x04}, ", BitConverter.ToInt32(gb, 0), BitConverter.ToInt16(gb, 4), BitConverter.ToInt16(gb, 6));
      string sComponent5_8 = string.Format("0x{0:x02}, 0x{1:x02}, 0x{2:x02}, 0x{3:x02}, 0x{4:x02}, 0x{5:x02}, 0x{6:x02}, 0x{7:x02}",
        gb[8], gb[9], gb[10], gb[11], gb[12], gb[13], gb[14], gb[15]);

      return "{ " + sComponent1_4 + "{ " + sComponent5_8 + " } }";
    } // GuidToCppStructString

    public static MRuiCreateMenu NewMRuiCreateMenu(MRuiCreateMenu src)
    {
      MRuiCreateMenu new_menu = null;

      // Null src returns null. The copy's m_idMenu and m_idMenuItem are Guid.Empty, while other
      // fields are assigned straight from the source.
      if (null != src)
      {
        new_menu = new MRuiCreateMenu();
        new_menu.m_iCustomMenuType = src.m_iCustomMenuType;
        new_menu.m_bChecked = src.m_bChecked;
        new_menu.m_bEnabled = src.m_bEnabled;
        new_menu.m_bIsSeporator = src.m_bIsSeporator;
        new_menu.m_hBitmap = src.m_hBitmap;
        new_menu.m_hMenu = src.m_hMenu;
        new_menu.m_idFile = src.m_idFile;
        new_menu.m_idMenu = System.Guid.Empty;
        new_menu.m_idMenuItem = System.Guid.Empty;
        new_menu.m_iMenuItemIndex = src.m_iMenuItemIndex;
        new_menu.m_RuntimeMenuItemID = src.m_RuntimeMenuItemID;
        new_menu.m_sMenuString = src.m_sMenuString;
        new_menu.m_sExtendRhinoMenuString = src.m_sExtendRhinoMenuString;

        // Child items and the sub-menu are copied recursively, so every descendant also gets empty
        // menu and item ids.
        for (int i = 0; i < src.m_MenuItems.Count; i++)
          new_menu.m_MenuItems.Add(NewMRuiCreateMenu(src.m_MenuItems[i]));

        if (null != src.m_SubMenu)
          new_menu.m_SubMenu = NewMRuiCreateMenu(src.m_SubMenu);
      }

      return new_menu;
    }

    private static string LocalizationFileName()
    {
      string folder_name = System.IO.Path.GetDirectoryName(typeof(Rhino.RhinoApp).Assembly.Location);
      // Builds <folder of the Rhino assembly>\Languages\<language identifier> with literal
      // backslashes.
      return folder_name + @"\Languages" + @"\" + Rhino.ApplicationSettings.AppearanceSettings.LanguageIdentifier;
    }

    public static System.Collections.Generic.Dictionary<string, string> LocaleToEnglistMenuDictionary()
    {
      // Stays null if the language file is missing or an exception is thrown before the dictionary
      // exists. A later exception returns the entries added so far.
      System.Collections.Generic.Dictionary<string, string> dictionary = null;

      try
      {
        string sLanguageFile = LocalizationFileName();

        if (!string.IsNullOrEmpty(sLanguageFile) && System.IO.File.Exists(sLanguageFile))
        {
          dictionary = new System.Collections.Generic.Dictionary<string, string>();

          System.Xml.XmlDocument xmldoc = new System.Xml.XmlDocument();
          // With no resolver, a snippet's external references are not fetched.
          xmldoc.XmlResolver = null;

          string sLanguageFileContents = System.IO.File.ReadAllText(sLanguageFile);
          int iStartIndex = 0;
          while (iStartIndex >= 0)
          {
            // Each <MENU tag is parsed on its own as a one-element XML document rather than
            // loading the whole file.
            iStartIndex = sLanguageFileContents.IndexOf("<MENU", iStartIndex, System.StringComparison.Ordinal);

            // A tag at offset 0 is picked up like any other.
            if (iStartIndex >= 0)
            {
              int iEndIndex = sLanguageFileContents.IndexOf(">", iStartIndex, System.StringComparison.Ordinal);
              if (iEndIndex > iStartIndex)
              {
                string sXMLSnippet = sLanguageFileContents.Substring(iStartIndex, (iEndIndex - iStartIndex + 1));

                // The tag runs to the first '>'; an unclosed tag is made self-closing, e.g. <MENU
                // Localized="A" English="B"> becomes <MENU Localized="A" English="B"/>.
                if (!sXMLSnippet.EndsWith("/>"))
                  sXMLSnippet = sLanguageFileContents.Substring(iStartIndex, (iEndIndex - iStartIndex)) + "/>";

                xmldoc.LoadXml(sXMLSnippet);

                string sLocalizedMenu = string.Empty;
                string sEnglishMenu = string.Empty;
                if (Rhino.UI.XML.StringParse.GetNodeAttributeString(xmldoc.FirstChild, "Localized", ref sLocalizedMenu)
                  && Rhino.UI.XML.StringParse.GetNodeAttributeString(xmldoc.FirstChild, "English", ref sEnglishMenu))
                {
                  // A leading MENU:: prefix (six characters) is stripped from both names before
                  // storing.
                  if (sLocalizedMenu.StartsWith("MENU::"))
                    sLocalizedMenu = sLocalizedMenu.Substring(6);
                  if (sEnglishMenu.StartsWith("MENU::"))
                    sEnglishMenu = sEnglishMenu.Substring(6);

                  // Empty names are skipped, and for a repeated localized name the first English
                  // mapping is kept.
                  if (!string.IsNullOrEmpty(sLocalizedMenu) && !string.IsNullOrEmpty(sEnglishMenu)
                    && !dictionary.ContainsKey(sLocalizedMenu))
                  {
                    dictionary.Add(sLocalizedMenu, sEnglishMenu);
                  }
                }

                // Resuming after the '>' keeps the same tag from being found again; a missing '>'
                // ends the scan.
                iStartIndex = iEndIndex + 1;
              }
              else
                iStartIndex = -1;
            }
          }
        }
      }
      catch (System.Exception ex)
      {
        Rhino.Runtime.HostUtils.ExceptionReport(ex);
      }
      return dictionary;
    }

  } // Utilities
}
