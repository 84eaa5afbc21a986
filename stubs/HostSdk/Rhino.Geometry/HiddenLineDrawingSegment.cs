// Stand-in for the host SDK's piece of a hidden line drawing curve (none is made: drawings are kernel work).
namespace Rhino.Geometry
{
  public class HiddenLineDrawingSegment
  {
    HiddenLineDrawingSegment() { }

    [System.Flags]
    public enum Visibility
    {
      Unset = 0,
      Visible = 1,
      Hidden = 2,
      Clipped = 4,
    }

    public int Index { get; private set; }

    public Visibility SegmentVisibility { get; private set; }

    public HiddenLineDrawingObjectCurve ParentCurve { get; private set; }

    public bool IsSceneSilhouette { get; private set; }

    public Curve CurveGeometry { get; private set; }
  }
}
