// Stand-in for the host SDK's document object of a surface (the kernel makes none here, so the document holds none).
namespace Rhino.DocObjects
{
  public class SurfaceObject : RhinoObject
  {
    internal SurfaceObject(Geometry.Surface geometry, ObjectAttributes attributes) : base(geometry, attributes) { }
  }
}
