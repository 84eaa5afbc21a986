// Stand-in for the host SDK's bitmap extension that makes an in-memory bitmap a texture file: the bitmap is written as
// a PNG named by its CRC into the host's folder of embedded files, and referred to by that path.
using System.IO;

namespace Rhino.DocObjects
{
  public static class BitmapExtensions
  {
    public static FileIO.FileReference BitmapAsTextureFileReference(this System.Drawing.Bitmap bitmap, uint crc)
    {
      var folder = Path.Combine(ApplicationSettings.FileSettings.LocalProfileDataFolder, "Embedded Files");
      Directory.CreateDirectory(folder);
      var path = Path.Combine(folder, crc.ToString("X8") + ".png");
      bitmap.Save(path, System.Drawing.Imaging.ImageFormat.Png);
      return FileIO.FileReference.CreateFromFullPath(path);
    }
  }
}
