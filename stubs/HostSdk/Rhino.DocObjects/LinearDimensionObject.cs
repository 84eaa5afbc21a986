// Stand-in for the host SDK's linear dimension object of the document.
using Rhino.Geometry;

namespace Rhino.DocObjects
{
  public class LinearDimensionObject : DimensionObject
  {
    internal LinearDimensionObject(LinearDimension geometry, ObjectAttributes attributes) : base(geometry, attributes) { }
  }
}
