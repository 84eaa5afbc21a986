// Stand-in for the host SDK's clipping plane object: no host command adds one here, so the document holds none.
namespace Rhino.DocObjects
{
  public class ClippingPlaneObject : RhinoObject
  {
    internal ClippingPlaneObject(Geometry.ClippingPlaneSurface geometry, ObjectAttributes attributes) : base(geometry, attributes) { }

    public Geometry.ClippingPlaneSurface ClippingPlaneGeometry => Geometry as Geometry.ClippingPlaneSurface;
  }
}
