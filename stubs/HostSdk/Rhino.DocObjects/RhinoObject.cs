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

    public RhinoDoc Document { get; internal set; }

    public bool IsSelected { get; internal set; }

    /// <summary>This host keeps no groups.</summary>
    public int GroupCount => 0;

    public int Select(bool on)
    {
      IsSelected = on;
      return 1;
    }

    /// <summary>Meshes of surfaces and breps are the host kernel's work: none are kept or made here.</summary>
    public Rhino.Geometry.Mesh[] GetMeshes(Rhino.Geometry.MeshType meshType) => new Rhino.Geometry.Mesh[0];

    public int CreateMeshes(Rhino.Geometry.MeshType meshType, Rhino.Geometry.MeshingParameters parameters, bool ignoreCustomParameters) => 0;

    public Rhino.Geometry.MeshingParameters GetRenderMeshParameters() => Rhino.Geometry.MeshingParameters.Default;
  }
}
