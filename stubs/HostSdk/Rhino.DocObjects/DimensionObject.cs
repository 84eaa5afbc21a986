// Stand-in for the host SDK's dimension object of the document.
using Rhino.Geometry;

namespace Rhino.DocObjects
{
  public class DimensionObject : AnnotationObjectBase
  {
    internal DimensionObject(Dimension geometry, ObjectAttributes attributes) : base(geometry, attributes) { }
  }
}
