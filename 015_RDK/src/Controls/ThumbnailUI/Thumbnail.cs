using System;

namespace RDK.Controls.ThumbnailUI
{
  /// <summary>
  /// One thumbnail of a thumbnail list, as the native side hands it over (by its native pointer).
  /// </summary>
  internal class Thumbnail : Rhino.UI.Controls.IRhRdkThumbnail
  {
    public Thumbnail(IntPtr pThumb)
    {
      CppPointer = pThumb;
    }

    public IntPtr CppPointer { get; }
  }
}
