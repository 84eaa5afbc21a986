// Stand-in for the host SDK's annotation object (text, leader or dimension) of the document; its geometry is the annotation.
using Rhino.Geometry;

namespace Rhino.DocObjects
{
  public class AnnotationObjectBase : RhinoObject
  {
    internal AnnotationObjectBase(AnnotationBase geometry, ObjectAttributes attributes) : base(geometry, attributes) { }

    public AnnotationBase AnnotationGeometry => Geometry as AnnotationBase;
  }
}
