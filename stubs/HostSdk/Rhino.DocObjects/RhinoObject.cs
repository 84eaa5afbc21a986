// Stand-in for the host SDK's document object: its geometry, attributes and id.
using System;

namespace Rhino.DocObjects
{
  public class RhinoObject
  {
    internal RhinoObject(Geometry.GeometryBase geometry, ObjectAttributes attributes)
    {
      Geometry = geometry;
      Attributes = attributes ?? new ObjectAttributes();
    }

    public Guid Id { get; } = Guid.NewGuid();

    public Geometry.GeometryBase Geometry { get; internal set; }

    public ObjectAttributes Attributes { get; internal set; }

    public ObjectType ObjectType => Geometry?.ObjectType ?? ObjectType.None;
  }
}
