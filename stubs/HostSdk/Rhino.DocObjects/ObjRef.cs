// Stand-in for the host SDK's reference to a document object, as object prompts return it.
using System;
using Rhino.Geometry;

namespace Rhino.DocObjects
{
  public class ObjRef : IDisposable
  {
    readonly RhinoObject m_object;

    public ObjRef(RhinoObject rhinoObject) { m_object = rhinoObject; }

    public ObjRef(Guid id) : this(RhinoDoc.ActiveDoc?.Objects.FindId(id)) { }

    public Guid ObjectId => m_object?.Id ?? Guid.Empty;

    public RhinoObject Object() => m_object;

    public GeometryBase Geometry() => m_object?.Geometry;

    public Mesh Mesh() => Geometry() as Mesh;

    public Curve Curve() => Geometry() as Curve;

    /// <summary>Picks are made on the command line; the view is the document's active one.</summary>
    public Display.RhinoView SelectionView() => m_object?.Document?.Views.ActiveView;

    public void Dispose() { }

    public Brep Brep() => Geometry() as Brep;
  }
}
