// Stand-in for the host SDK's block instance geometry: the definition it places and where.
using System;

namespace Rhino.Geometry
{
  public class InstanceReferenceGeometry : GeometryBase
  {
    public InstanceReferenceGeometry(Guid instanceDefinitionId, Transform transform)
    {
      ParentIdefId = instanceDefinitionId;
      Xform = transform;
    }

    public Guid ParentIdefId { get; }

    public Transform Xform { get; private set; }

    public override DocObjects.ObjectType ObjectType => DocObjects.ObjectType.InstanceReference;

    public override bool Transform(Transform xform)
    {
      Xform = xform * Xform;
      return true;
    }
  }
}
