// Stand-in for the host SDK's hidden line drawing: computing one is kernel work, answered as the host does when it
// fails (null).
using System.Collections.Generic;

namespace Rhino.Geometry
{
  public class HiddenLineDrawing
  {
    HiddenLineDrawing() { }

    public IEnumerable<HiddenLineDrawingSegment> Segments => new HiddenLineDrawingSegment[0];

    /// <summary>The box of the drawing's curves (none here: empty).</summary>
    public BoundingBox BoundingBox(bool includeHiddenCurves) => Geometry.BoundingBox.Empty;

    public static HiddenLineDrawing Compute(HiddenLineDrawingParameters parameters, bool multipleThreads) => null;
  }
}
