// Stand-in for the host SDK's reference to a document object, as object prompts return it.
using System;
using Rhino.Geometry;

namespace Rhino.DocObjects
{
  public class ObjRef : IDisposable
  {
    readonly RhinoObject m_object;

    public ObjRef(RhinoObject rhinoObject) { m_object = rhinoObject; }

    /// <summary>A reference to a part of the object (a mesh face, edge or vertex).</summary>
    internal ObjRef(RhinoObject rhinoObject, ComponentIndex part) : this(rhinoObject) { GeometryComponentIndex = part; }

    /// <summary>The part picked; unset where the whole object is.</summary>
    public ComponentIndex GeometryComponentIndex { get; } = ComponentIndex.Unset;

    public ObjRef(Guid id) : this(RhinoDoc.ActiveDoc?.Objects.FindId(id)) { }

    public ObjRef(RhinoDoc doc, Guid id) : this(doc?.Objects.FindId(id)) { }

    public ObjRef(RhinoDoc doc, Guid id, ComponentIndex ci) : this(doc?.Objects.FindId(id), ci) { }

    /// <summary>The block definition the picked object is a part of; objects are picked in the model here, so none.</summary>
    public InstanceDefinition InstanceDefinitionPart() => null;

    /// <summary>The detail view the object was picked through; views here have no details, so 0.</summary>
    public uint SelectionViewDetailSerialNumber() => 0;

    public Guid ObjectId => m_object?.Id ?? Guid.Empty;

    public RhinoObject Object() => m_object;

    /// <summary>A copy of the object's geometry: changing it leaves the document's object as it is, as in the host.</summary>
    public GeometryBase Geometry() => m_object?.Geometry?.Duplicate();

    public Mesh Mesh() => Geometry() as Mesh;

    public Point Point() => Geometry() as Point;

    public Curve Curve() => Geometry() as Curve;

    /// <summary>The curve and the parameter of the point it was picked at (its start: points are typed, never picked on it here).</summary>
    public Curve CurveParameter(out double parameter)
    {
      var curve = Curve();
      parameter = curve?.Domain.Min ?? RhinoMath.UnsetValue;
      return curve;
    }

    public Surface Surface() => Geometry() as Surface;

    /// <summary>Picks are made on the command line; the view is the document's active one.</summary>
    public Display.RhinoView SelectionView() => m_object?.Document?.Views.ActiveView;

    public void Dispose() { }

    public Brep Brep() => Geometry() as Brep;

    public PointCloud PointCloud() => Geometry() as PointCloud;

    public TextDot TextDot() => Geometry() as TextDot;

    public Hatch Hatch() => Geometry() as Hatch;

    /// <summary>No brep face is picked on this host's command line (no brep has faces here): null.</summary>
    public BrepFace Face() => null;

    /// <summary>No SubD face is picked on this host's command line (no SubD has faces here): null.</summary>
    public SubDFace SubDFace() => null;

    /// <summary>Objects are picked by typing their numbers here, never by a mouse click.</summary>
    public SelectionMethod SelectionMethod() => DocObjects.SelectionMethod.Other;

    /// <summary>No brep edge is picked on this host's command line: null.</summary>
    public BrepEdge Edge() => null;
  }
}
