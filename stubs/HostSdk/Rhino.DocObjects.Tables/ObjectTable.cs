// Stand-in for the host SDK's object table: the document's objects as an in-memory list.
using System;
using System.Collections;
using System.Collections.Generic;
using Rhino.Geometry;

namespace Rhino.DocObjects.Tables
{
  public class ObjectTable : IEnumerable<RhinoObject>
  {
    readonly List<RhinoObject> m_objects = new List<RhinoObject>();

    internal ObjectTable(RhinoDoc doc) { Document = doc; }

    public RhinoDoc Document { get; }

    public int Count => m_objects.Count;

    public Guid Add(GeometryBase geometry, ObjectAttributes attributes = null)
    {
      if (geometry == null)
        return Guid.Empty;
      var obj = new RhinoObject(geometry, attributes);
      m_objects.Add(obj);
      return obj.Id;
    }

    public Guid AddMesh(Mesh mesh, ObjectAttributes attributes = null) => Add(mesh, attributes);

    public Guid AddPoint(Point3d point) => Add(new Point(point));

    public Guid AddLine(Point3d from, Point3d to) => Add(new LineCurve(from, to));

    readonly HashSet<Guid> m_selected = new HashSet<Guid>();

    public IEnumerable<RhinoObject> GetSelectedObjects(bool includeLights, bool includeGrips) => m_objects.FindAll(o => m_selected.Contains(o.Id));

    /// <summary>Selects or deselects the objects with these ids; answers how many changed.</summary>
    public int Select(IEnumerable<Guid> objectIds, bool select)
    {
      var count = 0;
      foreach (var id in objectIds)
        if (FindId(id) != null && (select ? m_selected.Add(id) : m_selected.Remove(id)))
          count++;
      return count;
    }

    public RhinoObject FindId(Guid id) => m_objects.Find(o => o.Id == id);

    public IEnumerator<RhinoObject> GetEnumerator() => m_objects.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
