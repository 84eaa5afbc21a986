using System;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace Toolbars.Properties
{
  /// <summary>
  /// The resources of Resources.Designer.cs: its bitmaps and icons are not in the repo (no
  /// Resources.resx), so each one is a blank 16x16 placeholder of the type its property returns.
  /// </summary>
  internal sealed class PlaceholderResourceManager : ResourceManager
  {
    public override object GetObject(string name, CultureInfo culture)
    {
      Type type = typeof(Resources).GetProperty(name, BindingFlags.Static | BindingFlags.NonPublic)?.PropertyType;
      if (type == typeof(Icon))
      {
        using (var bitmap = new Bitmap(16, 16))
          return Icon.FromHandle(bitmap.GetHicon());
      }
      return type == typeof(Bitmap) ? new Bitmap(16, 16) : null;
    }
  }
}
