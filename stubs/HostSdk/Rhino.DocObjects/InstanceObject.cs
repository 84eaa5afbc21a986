// Stand-in for the host SDK's block instance: a placement of an instance definition.
using Rhino.Geometry;

namespace Rhino.DocObjects
{
  public class InstanceObject : RhinoObject
  {
    internal InstanceObject(InstanceReferenceGeometry geometry, ObjectAttributes attributes) : base(geometry, attributes) { }

    public Transform InstanceXform => ((InstanceReferenceGeometry)Geometry).Xform;

    /// <summary>Where the definition's origin lands.</summary>
    public Point3d InsertionPoint => InstanceXform * Point3d.Origin;

    /// <summary>
    /// The definition's objects as pieces (nested instances exploded too when <paramref name="explodeNestedInstances"/>),
    /// each with its attributes and the transform that places it where this instance shows it. False without a definition.
    /// </summary>
    public bool Explode(bool explodeNestedInstances, out RhinoObject[] pieces, out ObjectAttributes[] pieceAttributes, out Transform[] pieceTransforms)
    {
      var objects = new System.Collections.Generic.List<RhinoObject>();
      var xforms = new System.Collections.Generic.List<Transform>();
      void Add(InstanceObject instance, Transform xform)
      {
        foreach (var piece in instance.InstanceDefinition?.GetObjects() ?? new RhinoObject[0])
        {
          if (explodeNestedInstances && piece is InstanceObject nested)
            Add(nested, xform * nested.InstanceXform);
          else
          {
            objects.Add(piece);
            xforms.Add(xform);
          }
        }
      }
      Add(this, InstanceXform);
      pieces = objects.ToArray();
      pieceAttributes = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(objects, o => o.Attributes.Duplicate()));
      pieceTransforms = xforms.ToArray();
      return InstanceDefinition != null;
    }

    public InstanceDefinition InstanceDefinition => Document?.InstanceDefinitions.FindId(((InstanceReferenceGeometry)Geometry).ParentIdefId);

    public bool IsInstanceDefinitionGeometry { get; set; }
  }
}
