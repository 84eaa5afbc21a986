// Stand-in for the host SDK's curve of a hidden line drawing (none is made: drawings are kernel work).
namespace Rhino.Geometry
{
  public class HiddenLineDrawingObjectCurve
  {
    HiddenLineDrawingObjectCurve() { }

    public SilhouetteType SilhouetteType { get; private set; }

    public HiddenLineDrawingObject SourceObject { get; private set; }
  }
}
