// Stand-in for the host SDK's block instance geometry: the definition it places and where, and the box it fills.
using System;
using System.Linq;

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

    /// <summary>The box around the block's objects placed by the instance's transform; empty when no open document has the block.</summary>
    public override BoundingBox GetBoundingBox(bool accurate)
    {
      var box = BoundingBox.Empty;
      var idef = RhinoDoc.OpenDocuments().Select(d => d.InstanceDefinitions.FindId(ParentIdefId)).FirstOrDefault(d => d != null);
      foreach (var obj in idef?.GetObjects() ?? new DocObjects.RhinoObject[0])
        box.Union(obj.Geometry.GetBoundingBox(Xform));
      return box;
    }

    public override bool Transform(Transform xform)
    {
      Xform = xform * Xform;
      return true;
    }
  }
}
