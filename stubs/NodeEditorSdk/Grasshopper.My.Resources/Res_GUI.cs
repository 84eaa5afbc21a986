// Stand-in for the node editor SDK's GUI icons: blank bitmaps (the SDK's images are not here).
using System.Drawing;

namespace Grasshopper.My.Resources
{
  public static class Res_GUI
  {
    public static Bitmap LayoutDeleteActive_20x20 => new Bitmap(20, 20);
  }
}
