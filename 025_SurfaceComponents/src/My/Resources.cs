// The library's resource module, missing from the repo: its component icons, as blank placeholder bitmaps.
using System.Drawing;

namespace SurfaceComponents.My.Resources
{
  internal static class Resources
  {
    /// <summary>
    /// Each call makes a new 24 by 24 bitmap, so every property read below returns its own
    /// instance, which the reader may dispose without affecting later reads.
    /// </summary>
    static Bitmap Blank() => new Bitmap(24, 24);

    /// <summary>
    /// These getters run on every access, so two reads of the same name give two distinct bitmap
    /// objects.
    /// </summary>
    internal static Bitmap SrfCorners_24x24 => Blank();
    internal static Bitmap PlanarSrf_24x24 => Blank();
    internal static Bitmap SrfPtGrid_24x24 => Blank();
    internal static Bitmap Parameter_LoftOptions_24x24 => Blank();
    internal static Bitmap Contour_24x24 => Blank();
    internal static Bitmap Contour2_24x24 => Blank();
    internal static Bitmap CurveContour_24x24 => Blank();
    internal static Bitmap MeshSection_24x24 => Blank();
    internal static Bitmap OcclusionSimple_24x24 => Blank();
    internal static Bitmap OcclusionAdvanced_24x24 => Blank();
  }
}
