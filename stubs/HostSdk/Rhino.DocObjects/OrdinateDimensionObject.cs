// Stand-in for the host SDK's ordinate dimension object of the document.
using Rhino.Geometry;

namespace Rhino.DocObjects
{
  public class OrdinateDimensionObject : DimensionObject
  {
    internal OrdinateDimensionObject(OrdinateDimension geometry, ObjectAttributes attributes) : base(geometry, attributes) { }
  }
}
