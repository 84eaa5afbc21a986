// Stand-in for the host SDK's document object of a brep (the kernel makes none here, so the document holds none).
namespace Rhino.DocObjects
{
  public class BrepObject : RhinoObject
  {
    internal BrepObject(Geometry.Brep geometry, ObjectAttributes attributes) : base(geometry, attributes) { }

    public Geometry.Brep BrepGeometry => Geometry as Geometry.Brep;
  }
}
