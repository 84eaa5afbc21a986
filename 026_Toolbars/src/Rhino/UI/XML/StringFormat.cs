/*
 * Formats colors, sizes, points and rectangles as comma-separated integers in the form StringParse
 * reads back.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Rhino.UI.XML
{
  internal static class StringFormat
  {
    public static string ColorToRGBString(Color color)
    {
      return string.Concat(color.R, ",", color.G, ",", color.B);
    }
    public static string ColorToRGBAString(Color color)
    {
      // Alpha comes last, which matches the fourth value StringToColor reads as alpha.
      return string.Concat(color.R, ",", color.G, ",", color.B, ",", color.A);
    }

    public static string SizeToString(Size size)
    {
      return size.Width.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," +
             size.Height.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }
    public static string PointToString(Point point)
    {
      return point.X.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," +
             point.Y.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }
    /// <summary>
    /// Writes the edges, not the width and height. Rectangle(10,20,30,40) gives "10,20,40,60", and
    /// StringToRectangle turns that back into width 30 and height 40.
    /// </summary>
    public static string RectangleToString(Rectangle r)
    {
      return r.Left.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," +
             r.Top.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," +
             r.Right.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," +
             r.Bottom.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }
  }
}
