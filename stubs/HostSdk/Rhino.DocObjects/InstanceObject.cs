// Stand-in for the host SDK's block instance: a placement of an instance definition.
using Rhino.Geometry;

namespace Rhino.DocObjects
{
  public class InstanceObject : RhinoObject
  {
    internal InstanceObject(InstanceReferenceGeometry geometry, ObjectAttributes attributes) : base(geometry, attributes) { }

    public Transform InstanceXform => ((InstanceReferenceGeometry)Geometry).Xform;

    public InstanceDefinition InstanceDefinition => Document?.InstanceDefinitions.FindId(((InstanceReferenceGeometry)Geometry).ParentIdefId);
  }
}
