// Stand-in for the host SDK's ImageResources: SVG text read from an assembly's resources; SVG drawing is the host's
// renderer, which draws nothing here.
using System.Reflection;

namespace Rhino.UI
{
  public static class ImageResources
  {
    public static string SvgFromResourceId(string resourceName, Assembly assembly)
    {
      using (var stream = assembly?.GetManifestResourceStream(resourceName))
      {
        if (stream == null)
          return null;
        using (var reader = new System.IO.StreamReader(stream))
          return reader.ReadToEnd();
      }
    }

    public static Eto.Drawing.Bitmap CreateEtoBitmap(string resourceName, Assembly assembly, int width, int height) => null;
  }
}
