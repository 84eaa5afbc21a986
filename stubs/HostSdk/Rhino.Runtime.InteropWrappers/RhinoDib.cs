// Stand-in for the host SDK's RhinoDib: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Runtime.InteropWrappers
{
  public static class RhinoDib
  {
    public static System.Drawing.Bitmap ToBitmap(object pBmp, bool arg1) => default;

    public static System.Drawing.Bitmap ToBitmap(IntPtr dib, bool arg1) => default;
  }
}
