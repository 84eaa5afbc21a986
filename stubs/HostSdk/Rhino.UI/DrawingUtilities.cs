// Stand-in for the host SDK's drawing helpers: a bitmap or icon read from an assembly's resources, scaled down to a
// size.
using System.Drawing;
using System.Reflection;

namespace Rhino.UI
{
  public static class DrawingUtilities
  {
    /// <summary>The resource's icon at the size; null when the resource is absent.</summary>
    public static Icon IconFromResource(string resourceName, Size size, Assembly assembly)
    {
      using (var stream = assembly.GetManifestResourceStream(resourceName))
        return stream == null ? null : new Icon(stream, size);
    }

    /// <summary>The resource's image at the given width (its height in proportion); null when the resource is absent.</summary>
    public static Bitmap LoadBitmapWithScaleDown(string iconName, int sizeDesired, Assembly assembly)
    {
      using (var stream = assembly.GetManifestResourceStream(iconName))
      {
        if (stream == null)
          return null;
        using (var image = iconName.EndsWith(".ico", System.StringComparison.OrdinalIgnoreCase) ? new Icon(stream, sizeDesired, sizeDesired).ToBitmap() : new Bitmap(stream))
        {
          if (image.Width <= sizeDesired)
            return new Bitmap(image);
          return new Bitmap(image, sizeDesired, System.Math.Max(1, image.Height * sizeDesired / image.Width));
        }
      }
    }
  }
}
