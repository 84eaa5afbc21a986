// Stand-in for the host SDK's angular dimension object of the document.
using Rhino.Geometry;

namespace Rhino.DocObjects
{
  public class AngularDimensionObject : DimensionObject
  {
    internal AngularDimensionObject(AngularDimension geometry, ObjectAttributes attributes) : base(geometry, attributes) { }
  }
}
