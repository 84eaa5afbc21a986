// Stand-in for the host SDK's radial dimension object of the document.
using Rhino.Geometry;

namespace Rhino.DocObjects
{
  public class RadialDimensionObject : DimensionObject
  {
    internal RadialDimensionObject(RadialDimension geometry, ObjectAttributes attributes) : base(geometry, attributes) { }
  }
}
