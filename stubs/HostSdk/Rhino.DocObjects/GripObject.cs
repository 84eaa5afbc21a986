// Stand-in for the host SDK's grip: a control point shown on an object while its grips are on. This host shows no
// grips (turning them on keeps nothing), so the document holds none.
using System;

namespace Rhino.DocObjects
{
  public class GripObject : RhinoObject
  {
    internal GripObject(Geometry.GeometryBase geometry, ObjectAttributes attributes) : base(geometry, attributes) { }

    public Guid OwnerId { get; internal set; }

    public int Index { get; internal set; }

    public GripType GetGripType() => GripType.None;
  }
}
