/*
 * Lets Rhino load ZIP archives of texture images as physically based materials. A
 * RenderContentSerializer subclass registered for the "zip" extension and for materials handles
 * loading only: Read returns null and Write returns false. For each file, LoadMultiple either
 * reports a placeholder for deferred loading, or unzips the archive into a folder named from its
 * first image entry and collects the image files by extension. Those files go to a modal texture
 * selection dialog, whose choices are then applied to a new PBR material. A private, built-in
 * RenderMaterial type serves as the deferred placeholder.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.IO.Compression;
using System.IO;
using Rhino;
using Rhino.Geometry;
using Rhino.Render;
using Rhino.Runtime;
using Rhino.PlugIns;
using RDK.RenderContent.PBRMaterial;
using static Rhino.Render.ContentUuids;

namespace RDK.Serializers
{
  using RenderContent = Rhino.Render.RenderContent;

  /// <summary>
  /// Texture IO Deferred content - For PBR zips
  /// </summary>
  [Guid("A8201479-08D2-4142-9A38-4ECD597FD67B")]
  [CustomRenderContent("", false, "General", IsElevated = false, IsBuiltIn = true, IsPrivate = true)]
  public class PBRTextureIODeferredContent : RenderMaterial
  {
    /// <summary>
    /// The name of this render content type. This is a persistent value and should not be localized.
    /// </summary>
    public override string TypeName { get { return "PBRTextureIODeferredContent"; } }

    /// <summary>
    /// The description of this render content type for inclusion in UIs. This can be localized..
    /// </summary>
    public override string TypeDescription { get { return "PBRTextureIODeferredContent description"; } }
  }
  public class PBRTextureIOContentSerializer : RenderContentSerializer
  {
    public PBRTextureIOContentSerializer() : base("zip", RenderContentKind.Material, false, false) { }

    public override string EnglishDescription
    {
      get
      {

        return "Physically based texture ZIP files";
      }
    }

    /// <summary>
    /// Shows the texture selection dialog for the files and applies its result to each target
    /// material. With aContents null, a new PBR material is created, named from the dialog and
    /// returned. Otherwise the name box is hidden, the given contents are changed in place and null
    /// is returned. Cancelling the dialog also returns null.
    /// </summary>
    public static RenderContent CreatePBRMaterialFromFiles(uint doc_serial, string name, RenderContentCollection aContents, List<string> filenames)
    {
      RenderContent ret_mat = null;
      bool show_name = (aContents == null);

      var sd = new RDK.RenderContent.PBRMaterial.TextureSelectionDlg(filenames, doc_serial, name) { ShowAbortButton = false, ShowMaterialNameTextBox = show_name };

      if (sd.ShowModal(Rhino.UI.RhinoEtoApp.MainWindow) == false)
        return null;

      using (var target = new RenderContentCollection())
      {
        // If we didn't get anything from the user, create a new material.
        if (show_name) // Else use the existing content collection.
        {
          ret_mat = RenderContentType.NewContentFromTypeId(PhysicallyBasedMaterialType, null);
          target.Append(ret_mat);
        }

        else
          target.Add(aContents);

        // One settings object built from the dialog is reused for every target, so all of them
        // receive the same dialog choices.
        var pbr_modifier = new PBRPreCreationSettings(doc_serial, sd);

        foreach (var material in target)
        {
          if (show_name)
            material.Name = sd.MaterialName; // Set the name of the content.

          // BeginChange and EndChange bracket the edit so it is reported as a single change with
          // the Program context; each BeginChange needs its matching EndChange.
          material.BeginChange(RenderContent.ChangeContexts.Program);
          pbr_modifier.RunCreationCommand(material);
          material.EndChange();
        }
      }

      return ret_mat;
    }

    /// <summary>
    /// CheckFileExtension
    /// </summary>
    public static bool CheckFileExtension(string file)
    {
      // Matches on the extension only, ignoring case: "Wood.PNG" becomes ".png" and matches, while
      // "notes.txt", or a name with no extension (empty string), returns false.
      bool ret = false;

      // This first use may be raised to common for Reflections, Disp, etc
      string[] extensions = new string[] { "bmp", "jpg", "jpeg", "jpe", "png", "tif", "tiff", "tga", "dds", "hdr", "hdri", "exr" };
      string ext = Path.GetExtension(file).ToLowerInvariant();
      for (int i = 0; i < extensions.Length; ++i)
        if (ext == "." + extensions[i])
        {
          ret = true;
          break;
        }

      return ret;
    }

    /// <summary>
    /// Extracts every image entry flat into output_path, dropping any folder path inside the
    /// archive, and appends each target path to files. A later entry with the same name overwrites
    /// the earlier file. Any exception ends extraction silently, and files keeps whatever was added
    /// before it.
    /// </summary>
    public static void ExtractFile(string input_path, string output_path, ref List<string> files)
    {
      try
      {
        using (ZipArchive archive = ZipFile.OpenRead(input_path))
        {
          foreach (ZipArchiveEntry entry in archive.Entries)
          {
            if (!HostUtils.RunningOnOSX || !entry.FullName.Contains("__MACOSX"))
            {
              if (CheckFileExtension(entry.Name))
              {
                files.Add(Path.Combine(output_path, entry.Name));
                entry.ExtractToFile(Path.Combine(output_path, entry.Name), true);
              }
            }
          }
        }
      }
      catch { }
    }

    /// <summary>
    /// Takes the material name from the first image entry, filtered as in ExtractFile, and appends
    /// it to output_path as a subfolder with a trailing platform separator. If no entry qualifies,
    /// or the platform is neither macOS nor Windows, output_path is left unchanged. Exceptions from
    /// opening the archive reach the caller.
    /// </summary>
    public static string GetOutputPath(string zip_file, ref string output_path)
    {
      using (ZipArchive archive = ZipFile.OpenRead(zip_file))
      {
        bool first = true;

        string name = "";
        foreach (ZipArchiveEntry entry in archive.Entries)
        {
          if (!HostUtils.RunningOnOSX || !entry.FullName.Contains("__MACOSX"))
          {
            if (CheckFileExtension(entry.Name))
            {
              if (first)
              {
                name = RDK.RenderContent.AddParamCommand.GuessPBRMaterialName(entry.Name);

                if (HostUtils.RunningOnOSX)
                  output_path = output_path + "/" + name + "/";
                else if (HostUtils.RunningOnWindows)
                  output_path = output_path + "\\" + name + "\\";
                return name;
              }
            }
          }
        }
        return name;
      }
    }

    /// <summary>
    /// The output root is the document's unpacked-files cache folder when the native call succeeds,
    /// and otherwise a PBRZipPackages folder in the temp directory. Returns null if no image was
    /// extracted, the dialog is cancelled or anything throws.
    /// </summary>
    public static RenderContent UnzipFilesAndCreateMaterial(uint doc_serial, string input_path)
    {
      List<string> files = new List<string>();
      string output_path = Path.GetTempPath() + "PBRZipPackages";

      using (var sw = new Rhino.Runtime.InteropWrappers.StringWrapper())
      {
        if (UnsafeNativeMethods.Rdk_Globals_UnpackedFilesCacheFolder(doc_serial, sw.NonConstPointer, true))
          output_path = sw.ToString();
      }
      try
      {
        string outer_folder = GetOutputPath(input_path, ref output_path);
        // create temporal folder
        Directory.CreateDirectory(output_path);

        ExtractFile(input_path, output_path, ref files);
        if (files.Count == 0)
          return null;

        return CreatePBRMaterialFromFiles(doc_serial, outer_folder, null, files);
      }
      catch
      {
        return null;
      }
    }

    public override bool CanLoadMultiple()
    {
      return true;
    }

    /// <summary>
    /// Returns true only if every non-deferred file produced a material. A failing file sets the
    /// result to false, but the loop goes on with the remaining files. Deferred requests report the
    /// placeholder without opening the file.
    /// </summary>
    public override bool LoadMultiple(RhinoDoc doc, System.Collections.Generic.IEnumerable<string> file_names, RenderContentKind content_kind, LoadMultipleFlags flags)
    {
      bool ret = true;
      foreach (string file_name in file_names)
      {
        if ((flags & LoadMultipleFlags.Deferred) != 0)
        {
          // Report the file, without loading, to the deferral manager.
          ReportDeferredContentAndFile(new PBRTextureIODeferredContent(), file_name, 0);
        }
        else
        {
          // A null document maps to serial 0, which is passed on to the cache-folder lookup and to
          // the dialog.
          var docSerial = doc == null ? 0U : doc.RuntimeSerialNumber;
          // Create content from file (don't report to manager)
          var c = UnzipFilesAndCreateMaterial(docSerial, file_name);
          if (c == null)
            ret = false;
          else
            ReportContentAndFile(c, file_name, 0);
        }
      }

      return ret;
    }

    public override RenderContent Read(string pathToFile)
    {
      return null;
    }

    public override bool Write(string pathToFile, RenderContent renderContent, CreatePreviewEventArgs previewArgs)
    {
      return false;
    }
  }
}
