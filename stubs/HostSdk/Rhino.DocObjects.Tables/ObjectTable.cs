// Stand-in for the host SDK's object table: the document's objects as an in-memory list.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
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
      var obj = new RhinoObject(geometry, attributes) { Document = Document };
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

    public Guid AddMesh(Mesh mesh, ObjectAttributes attributes, HistoryRecord history, bool reference, bool requireValidMesh) =>
      requireValidMesh && !(mesh?.IsValidWithLog(out _) ?? false) ? Guid.Empty : Add(mesh, attributes);

    public Guid AddCurve(Curve curve, ObjectAttributes attributes = null) => Add(curve, attributes);

    public Guid AddPolyline(Polyline polyline, ObjectAttributes attributes = null) => polyline == null || polyline.Count < 2 ? Guid.Empty : Add(new PolylineCurve(polyline), attributes);

    public bool Select(Guid id) => FindId(id)?.Select(true) == 1;

    public int UnselectAll()
    {
      var selected = m_objects.FindAll(o => o.IsSelected);
      selected.ForEach(o => o.Select(false));
      return selected.Count;
    }

    public bool Delete(Guid id, bool quiet) => m_objects.RemoveAll(o => o.Id == id) > 0;

    public bool Delete(ObjRef objref, bool quiet) => Delete(objref.ObjectId, quiet);

    public int Delete(IEnumerable<Guid> ids, bool quiet) => ids.Count(id => Delete(id, quiet));

    public IEnumerator<RhinoObject> GetEnumerator() => m_objects.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
