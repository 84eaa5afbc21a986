// Stand-in for the host SDK's leader object of the document.
using Rhino.Geometry;

namespace Rhino.DocObjects
{
  public class LeaderObject : AnnotationObjectBase
  {
    internal LeaderObject(Leader geometry, ObjectAttributes attributes) : base(geometry, attributes) { }

    public Leader LeaderGeometry => Geometry as Leader;
  }
}
