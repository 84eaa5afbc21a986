// Stand-in for the host SDK's rendering-kit support options: the libraries, block-content and file-explorer panels'
// settings (where they open, which folders they show, custom paths) and a few others, kept for the session as set.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public static class SupportOptions
  {
    /// <summary>Where a library panel opens. The panels of each version name the same three places differently.</summary>
    public enum RdkInitialLocation
    {
      RenderContent = 0,
      LastOpenedFolder = 1,
      CustomFolder = 2,
      RenderContentFolder = RenderContent,
      RenderContentLocation = RenderContent,
      ContentFolder = RenderContent,
      RENDER_CONTENT = RenderContent,
      LastUsed = LastOpenedFolder,
      LastFolder = LastOpenedFolder,
      LastNavigatedLocation = LastOpenedFolder,
      RecentFolderLocation = LastOpenedFolder,
      LAST_USED_FOLDER = LastOpenedFolder,
      CustomFolderLocation = CustomFolder,
      CUSTOM_FOLDER = CustomFolder,
    }

    /// <summary>
    /// The settings live only in this static dictionary for the life of the process and are never
    /// saved, whereas the host's SupportOptions reads and writes the user's stored rendering-kit
    /// options. A key that was never set, or was stored with a value of another type, gives the
    /// fixed default named in its getter below, not a value from the host.
    /// </summary>
    static readonly Dictionary<string, object> g_values = new Dictionary<string, object>();

    static void Set(string key, object value) => g_values[key] = value;

    static T Get<T>(string key, T unset) => g_values.TryGetValue(key, out var value) && value is T t ? t : unset;

    public static void Libraries_SetLastNavigatedLocation(string value) => Set("Libraries_LastNavigatedLocation", value);
    public static void Libraries_SetInitialLocationCustomFolder(string value) => Set("Libraries_InitialLocationCustomFolder", value);
    public static void Libraries_SetInitialLocation(RdkInitialLocation value) => Set("Libraries_InitialLocation", value);
    public static void Libraries_SetCustomPathList(string value) => Set("Libraries_CustomPathList", value);
    public static void Libraries_SetShowCustom(bool value) => Set("Libraries_ShowCustom", value);
    public static void Libraries_SetShowDocuments(bool value) => Set("Libraries_ShowDocuments", value);
    public static void Libraries_SetShowRenderContent(bool value) => Set("Libraries_ShowRenderContent", value);
    public static void Libraries_SetCustomPath(string value) => Set("Libraries_CustomPath", value);
    public static void Libraries_SetUseDefaultLocation(bool value) => Set("Libraries_UseDefaultLocation", value);
    public static void BlockContent_SetLastNavigatedLocation(string value) => Set("BlockContent_LastNavigatedLocation", value);
    public static void BlockContent_SetInitialLocationCustomFolder(string value) => Set("BlockContent_InitialLocationCustomFolder", value);
    public static void BlockContent_SetInitialLocation(RdkInitialLocation value) => Set("BlockContent_InitialLocation", value);
    public static void BlockContent_SetCustomPathList(string value) => Set("BlockContent_CustomPathList", value);
    public static void BlockContent_SetShowCustom(bool value) => Set("BlockContent_ShowCustom", value);
    public static void BlockContent_SetShowDocuments(bool value) => Set("BlockContent_ShowDocuments", value);
    public static void BlockContent_SetShowBlockContent(bool value) => Set("BlockContent_ShowBlockContent", value);
    public static void BlockContent_SetCustomPath(string value) => Set("BlockContent_CustomPath", value);
    public static void BlockContent_SetUseDefaultLocation(bool value) => Set("BlockContent_UseDefaultLocation", value);
    public static void FileExplorer_SetLastNavigatedLocation(string value) => Set("FileExplorer_LastNavigatedLocation", value);
    public static void FileExplorer_SetInitialLocationCustomFolder(string value) => Set("FileExplorer_InitialLocationCustomFolder", value);
    public static void FileExplorer_SetInitialLocation(RdkInitialLocation value) => Set("FileExplorer_InitialLocation", value);
    public static void FileExplorer_SetCustomPathList(string value) => Set("FileExplorer_CustomPathList", value);
    public static void FileExplorer_SetShowCustom(bool value) => Set("FileExplorer_ShowCustom", value);
    public static void FileExplorer_SetShowDocuments(bool value) => Set("FileExplorer_ShowDocuments", value);
    public static void FileExplorer_SetShowRenderContent(bool value) => Set("FileExplorer_ShowRenderContent", value);
    public static void FileExplorer_SetCustomPath(string value) => Set("FileExplorer_CustomPath", value);
    public static void FileExplorer_SetUseDefaultLocation(bool value) => Set("FileExplorer_UseDefaultLocation", value);
    public static void SetLibrariesInitialLocation(RdkInitialLocation value) => Set("LibrariesInitialLocation", value);
    public static void SetUseDefaultLibraryPath(bool value) => Set("UseDefaultLibraryPath", value);
    public static void SetShowRenderContent(bool value) => Set("ShowRenderContent", value);
    public static void SetShowCustom(bool value) => Set("ShowCustom", value);
    public static void SetShowDocuments(bool value) => Set("ShowDocuments", value);
    public static void SetLibrariesInitialLocationCustomFolder(string value) => Set("LibrariesInitialLocationCustomFolder", value);
    public static void SetCustomLibraryPath(string value) => Set("CustomLibraryPath", value);
    public static void SetCustomPaths(string value) => Set("CustomPaths", value);
    public static void SetCheckSupportFilesBeforeRendering(bool value) => Set("CheckSupportFilesBeforeRendering", value);
    public static void SetLastNavigatedLocation(string value) => Set("LastNavigatedLocation", value);
    public static void SetLabelFormatUtc(int value) => Set("LabelFormatUtc", value);
    public static void SetLabelFormatLoc(int value) => Set("LabelFormatLoc", value);
    public static string Libraries_LastNavigatedLocation() => Get("Libraries_LastNavigatedLocation", "");
    public static string Libraries_InitialLocationCustomFolder() => Get("Libraries_InitialLocationCustomFolder", "");
    public static RdkInitialLocation Libraries_InitialLocation() => Get("Libraries_InitialLocation", RdkInitialLocation.RenderContent);
    public static string Libraries_CustomPathList() => Get("Libraries_CustomPathList", "");
    public static bool Libraries_ShowCustom() => Get("Libraries_ShowCustom", true);
    public static bool Libraries_ShowDocuments() => Get("Libraries_ShowDocuments", true);
    public static bool Libraries_ShowRenderContent() => Get("Libraries_ShowRenderContent", true);
    public static bool Libraries_UseDefaultLocation() => Get("Libraries_UseDefaultLocation", true);
    public static string BlockContent_LastNavigatedLocation() => Get("BlockContent_LastNavigatedLocation", "");
    public static string BlockContent_InitialLocationCustomFolder() => Get("BlockContent_InitialLocationCustomFolder", "");
    public static RdkInitialLocation BlockContent_InitialLocation() => Get("BlockContent_InitialLocation", RdkInitialLocation.RenderContent);
    public static string BlockContent_CustomPathList() => Get("BlockContent_CustomPathList", "");
    public static bool BlockContent_ShowCustom() => Get("BlockContent_ShowCustom", true);
    public static bool BlockContent_ShowDocuments() => Get("BlockContent_ShowDocuments", true);
    public static bool BlockContent_ShowBlockContent() => Get("BlockContent_ShowBlockContent", true);
    public static string BlockContent_CustomPath() => Get("BlockContent_CustomPath", "");
    public static bool BlockContent_UseDefaultLocation() => Get("BlockContent_UseDefaultLocation", true);
    public static string FileExplorer_LastNavigatedLocation() => Get("FileExplorer_LastNavigatedLocation", "");
    public static string FileExplorer_InitialLocationCustomFolder() => Get("FileExplorer_InitialLocationCustomFolder", "");
    public static RdkInitialLocation FileExplorer_InitialLocation() => Get("FileExplorer_InitialLocation", RdkInitialLocation.RenderContent);
    public static string FileExplorer_CustomPathList() => Get("FileExplorer_CustomPathList", "");
    public static bool FileExplorer_ShowCustom() => Get("FileExplorer_ShowCustom", true);
    public static bool FileExplorer_ShowDocuments() => Get("FileExplorer_ShowDocuments", true);
    public static bool FileExplorer_ShowRenderContent() => Get("FileExplorer_ShowRenderContent", true);
    public static string FileExplorer_CustomPath() => Get("FileExplorer_CustomPath", "");
    public static bool FileExplorer_UseDefaultLocation() => Get("FileExplorer_UseDefaultLocation", true);
    public static string LastNavigatedLocation() => Get("LastNavigatedLocation", "");
    public static string CustomPaths() => Get("CustomPaths", "");
    public static string LibrariesInitialLocationCustomFolder() => Get("LibrariesInitialLocationCustomFolder", "");
    public static RdkInitialLocation LibrariesInitialLocation() => Get("LibrariesInitialLocation", RdkInitialLocation.RenderContent);
    public static bool ShowCustom() => Get("ShowCustom", true);
    public static bool ShowDocuments() => Get("ShowDocuments", true);
    public static bool ShowRenderContent() => Get("ShowRenderContent", true);
    public static string CustomLibraryPath() => Get("CustomLibraryPath", "");
    public static bool UseDefaultLibraryPath() => Get("UseDefaultLibraryPath", true);
    public static string Libraries_CustomPath() => Get("Libraries_CustomPath", "");
    /// <summary>
    /// No setter in this stub stores UseQuickInitialPreview or UsePreview, so both always return
    /// true here, while in the host they follow the user's preview options.
    /// </summary>
    public static bool UseQuickInitialPreview() => Get("UseQuickInitialPreview", true);
    public static bool UsePreview() => Get("UsePreview", true);
    public static int LabelFormatUtc() => Get("LabelFormatUtc", 0);
    public static int LabelFormatLoc() => Get("LabelFormatLoc", 0);
  }
}
