// The library's resource module, missing from the repo: its component icons, as blank placeholder bitmaps.
using System.Drawing;

namespace VectorComponents.My.Resources
{
  internal static class Resources
  {
    static Bitmap Blank() => new Bitmap(24, 24);

    internal static Bitmap CurveFrame_24x24 => Blank();
    internal static Bitmap CurveFrames_24x24 => Blank();
    internal static Bitmap CurveFramesHorizontal_24x24 => Blank();
    internal static Bitmap DivideCurve_24x24 => Blank();
    internal static Bitmap DivideCurveLength_24x24 => Blank();
    internal static Bitmap DivideDistance_24x24 => Blank();
  }
}
