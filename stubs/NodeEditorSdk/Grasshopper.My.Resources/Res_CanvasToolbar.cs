// Stand-in for the node editor SDK's canvas toolbar icons: blank bitmaps (the SDK's images are not here).
using System.Drawing;

namespace Grasshopper.My.Resources
{
  public static class Res_CanvasToolbar
  {
    public static Bitmap BeforeAfterSolveInstance_24x24 => new Bitmap(24, 24);
    public static Bitmap NamedView_24x24 => new Bitmap(24, 24);
    public static Bitmap ShrinkWindow_24x24 => new Bitmap(24, 24);
  }
}
