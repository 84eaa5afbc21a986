// Stand-in for the host SDK's light object: a document object whose geometry is a light of the document's light table.
namespace Rhino.DocObjects
{
  public class LightObject : RhinoObject
  {
    internal LightObject(Geometry.Light light, ObjectAttributes attributes) : base(light, attributes) { }

    public Geometry.Light LightGeometry => Geometry as Geometry.Light;

    internal void SetLightGeometry(Geometry.Light light) => Geometry = light;
  }
}
