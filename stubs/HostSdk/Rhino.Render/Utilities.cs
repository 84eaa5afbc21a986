// Stand-in for the host SDK's Utilities: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public static class Utilities
  {
    public enum PreviewRenderResult
    {
      InProgress,
      Unset,
      Rendered,
      DoNotTryAgain,
      Success,
      Canceled,
      UsedCache,
      CreatedPreview,
      Ok,
      Failed,
      OK,
      INVALID,
    }
    public enum PreviewQuality
    {
      Default_uninitialized,
      Final,
      Unknown,
    }

    /// <summary>The host's folder of block files: Libraries/Blocks in its data folder.</summary>
    public static string BlocksRootFolder { get; set; } = System.IO.Path.Combine(ApplicationSettings.FileSettings.LocalProfileDataFolder, "Libraries", "Blocks");

    /// <summary>The host's folder of render content libraries: Libraries in its data folder, made when missing.</summary>
    public static string DefaultLibrariesRootFolder { get; set; } = System.IO.Directory.CreateDirectory(System.IO.Path.Combine(ApplicationSettings.FileSettings.LocalProfileDataFolder, "Libraries")).FullName;

    /// <summary>The file name with its environment variables (%NAME%) replaced by their values.</summary>
    public static string ExpandEnvVarsInFileName(this string fileName) => fileName == null ? null : Environment.ExpandEnvironmentVariables(fileName);

    public static string FindFile(Rhino.RhinoDoc doc, string file_name) => default;

    public static string LibrariesRootFolder { get; set; } = DefaultLibrariesRootFolder;

    public static void ShowContentNewExistingBrowser(Rhino.RhinoDoc doc, object doubleSidedMaterialType, Guid empty, object kind, object none, string old_id, List<string> exclude_type_ids, List<Guid> exclude_self_and_descendants_of, out Guid[] new_content_ids) { new_content_ids = default; }

    public enum ContentNewExistingFlags
    {
      None,
    }

    public static Guid DefaultRenderPlugInId { get; set; }

    public enum UiFrameworks
    {
      Eto,
      OriginalUi,
    }

    public static Rhino.Render.Utilities.UiFrameworks UiFramework { get; set; }
  }
}
