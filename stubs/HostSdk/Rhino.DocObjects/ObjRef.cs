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

    public ObjRef(RhinoDoc doc, Guid id) : this(doc?.Objects.FindId(id)) { }

    /// <summary>Objects are picked whole here (by their numbers), never a part of one.</summary>
    public ComponentIndex GeometryComponentIndex => ComponentIndex.Unset;

    /// <summary>The curve picked and the parameter of the pick point; picks here have no point, so none.</summary>
    public Curve CurveParameter(out double parameter)
    {
      parameter = RhinoMath.UnsetValue;
      return null;
    }

    /// <summary>The block definition the picked object is a part of; objects are picked in the model here, so none.</summary>
    public InstanceDefinition InstanceDefinitionPart() => null;

    /// <summary>The detail view the object was picked through; views here have no details, so 0.</summary>
    public uint SelectionViewDetailSerialNumber() => 0;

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
