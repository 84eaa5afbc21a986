// Stand-in for the host SDK's curve of a hidden line drawing (none is made: drawings are kernel work).
namespace Rhino.Geometry
{
  public class HiddenLineDrawingObjectCurve
  {
    HiddenLineDrawingObjectCurve() { }

    public SilhouetteType SilhouetteType { get; private set; }

    public HiddenLineDrawingObject SourceObject { get; private set; }

    public bool IsValid { get; private set; }

    public bool IsProjecting { get; private set; }

    public HiddenLineDrawingSegment[] Segments { get; private set; }

    public ComponentIndex SourceObjectComponentIndex { get; private set; }
  }
}
