using System.Drawing;

namespace ZooClient
{
  /// <summary>
  /// The pictures the licence manager shows; the picture files are not in the repo, so they are drawn.
  /// </summary>
  static class UIResources
  {
    /// <summary>
    /// A grey head and shoulders: the avatar of a user with no picture.
    /// </summary>
    public static Image silhouette
    {
      get
      {
        var image = new Bitmap(64, 64);
        using (var g = Graphics.FromImage(image))
        using (var brush = new SolidBrush(Color.Gray))
        {
          g.FillEllipse(brush, 20, 8, 24, 24);
          g.FillEllipse(brush, 8, 36, 48, 48);
        }
        return image;
      }
    }
  }
}
