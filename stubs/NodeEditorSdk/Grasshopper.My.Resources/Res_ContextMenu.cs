// Stand-in for the node editor SDK's context menu icons: blank bitmaps (the SDK's images are not here).
using System.Drawing;

namespace Grasshopper.My.Resources
{
  public static class Res_ContextMenu
  {
    public static Bitmap Font_Trebuchet_16x16 => new Bitmap(16, 16);
  }
}
