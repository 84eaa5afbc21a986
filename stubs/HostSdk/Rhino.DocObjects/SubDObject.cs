// Stand-in for the host SDK's document object of a SubD (the kernel makes none here, so the document holds none).
namespace Rhino.DocObjects
{
  public class SubDObject : RhinoObject
  {
    internal SubDObject(Geometry.SubD geometry, ObjectAttributes attributes) : base(geometry, attributes) { }
  }
}
