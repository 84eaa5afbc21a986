// Stand-in for the host SDK's document object of a morph control (a cage or a curve or surface that deforms objects);
// making one is the kernel's, so none is ever in a document here.
namespace Rhino.DocObjects
{
  public class MorphControlObject : RhinoObject
  {
    internal MorphControlObject(Geometry.MorphControl control, ObjectAttributes attributes) : base(control, attributes) { }
  }
}
