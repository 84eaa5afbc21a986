// Stand-in for the host SDK's text object of the document.
using Rhino.Geometry;

namespace Rhino.DocObjects
{
  public class TextObject : AnnotationObjectBase
  {
    internal TextObject(TextEntity geometry, ObjectAttributes attributes) : base(geometry, attributes) { }

    public TextEntity TextGeometry => Geometry as TextEntity;
  }
}
