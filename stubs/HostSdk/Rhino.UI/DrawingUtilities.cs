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

    /// <summary>The resource's icon; null when the resource is absent.</summary>
    public static Icon IconFromResource(string resourceName, Assembly assembly)
    {
      using (var stream = assembly.GetManifestResourceStream(resourceName))
        return stream == null ? null : new Icon(stream);
    }

    /// <summary>The resource's image; null when the resource is absent.</summary>
    public static Image ImageFromResource(string resourceName, Assembly assembly)
    {
      using (var stream = assembly.GetManifestResourceStream(resourceName))
        return stream == null ? null : new Bitmap(Image.FromStream(stream));
    }

    public static Icon LoadIconWithScaleDown(string resourceName, int size, Assembly assembly) => IconFromResource(resourceName, new Size(size, size), assembly);

    /// <summary>The icon resource drawn at that size; null when the resource is absent.</summary>
    public static Bitmap BitmapFromIconResource(string resourceName, Size size, Assembly assembly)
    {
      var icon = IconFromResource(resourceName, size, assembly);
      if (icon == null)
        return null;
      var bitmap = new Bitmap(size.Width, size.Height);
      using (var graphics = Graphics.FromImage(bitmap))
        graphics.DrawIcon(icon, new Rectangle(0, 0, size.Width, size.Height));
      return bitmap;
    }

    /// <summary>Drawing SVG is the host's renderer, which draws nothing here: null.</summary>
    public static Bitmap BitmapFromSvg(string svg, int width, int height) => null;

    public static Bitmap BitmapFromSvg(string svg, int width, int height, bool adjustForDarkMode) => null;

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
