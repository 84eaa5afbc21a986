/*
 * Writes small zip files into a test folder and imports them through RenderContents. The material
 * takes the images' common prefix as its name, and each image goes to the slot named by its
 * suffix.
 */
using System.Drawing;
using System.IO;
using System.IO.Compression;
using Xunit;

namespace Tests.RDK
{
  /// <summary>Part 015's PBR zip serializer: a zip of texture images becomes a PBR material with the images in its slots.</summary>
  public class RdkSerializerTests
  {
    /// <summary>
    /// Each .png entry holds a blank 4 by 4 PNG; any other entry holds the text "no image", so the
    /// second zip has no image to read.
    /// </summary>
    internal static string Zip(string folder, string name, params string[] entries)
    {
      var path = Path.Combine(folder, name);
      using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
        foreach (var entry in entries)
          using (var stream = zip.CreateEntry(entry).Open())
          {
            if (entry.EndsWith(".png"))
              using (var bitmap = new Bitmap(4, 4))
                bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
            else
              using (var writer = new StreamWriter(stream))
                writer.Write("no image");
          }
      return path;
    }

    [Fact]
    public void AZipOfTextureImagesBecomesAPbrMaterialWithItsSlotsFilled()
    {
      var folder = HostSession.Folder();
      var rust = Zip(folder, "rust.zip", "Rust_basecolor.png", "Rust_roughness.png", "Rust_normal.png");
      var empty = Zip(folder, "empty.zip", "readme.txt");
      // Apply confirms the first import; the zip with no images is imported after the List.
      var output = HostSession.Run("New", "RenderContents", "Import", rust, "Press Apply", "RenderContents", "List",
        "RenderContents", "Import", empty);
      Assert.Contains("Added Material \"Rust\" (Physically Based).", output);
      // The _normal image goes to the Bump slot.
      Assert.Contains("  [BaseColor] Bitmap Texture Rust_basecolor.png\n  [Roughness] Bitmap Texture Rust_roughness.png\n  [Bump] Bitmap Texture Rust_normal.png\n", output);
      Assert.Contains("Physically based texture ZIP files: empty.zip was not read.", output);
    }
  }
}
