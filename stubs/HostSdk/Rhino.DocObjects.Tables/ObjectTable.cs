// Stand-in for the host SDK's object table: the document's objects as an in-memory list, with its events.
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

    internal bool Contains(RhinoObject obj) => m_objects.Contains(obj);

    /// <summary>The box of the visible objects.</summary>
    public BoundingBox BoundingBox
    {
      get
      {
        var box = BoundingBox.Empty;
        foreach (var obj in m_objects.Where(o => o.Visible))
          box.Union(obj.Geometry.GetBoundingBox(true));
        return box;
      }
    }

    public RhinoObject[] FindByObjectType(ObjectType typeFilter) => m_objects.Where(o => (o.ObjectType & typeFilter) != 0).ToArray();

    /// <summary>Adds an object made from the geometry, with a copy of the attributes.</summary>
    public Guid Add(GeometryBase geometry, ObjectAttributes attributes = null)
    {
      if (geometry == null)
        return Guid.Empty;
      // The document keeps a copy, as the host's does: the caller's geometry stays its own.
      var obj = MakeObject(geometry.Duplicate(), attributes?.Duplicate());
      obj.Document = Document;
      m_objects.Add(obj);
      Document.OnAddObject(obj);
      return obj.Id;
    }

    /// <summary>Undo puts back the objects a record kept.</summary>
    internal void Restore(IEnumerable<RhinoObject> objects)
    {
      var kept = objects.ToList();
      m_objects.Clear();
      m_objects.AddRange(kept);
    }

    /// <summary>Puts back an object read from a file, with its id and attributes.</summary>
    internal void AddRead(RhinoObject obj)
    {
      m_objects.Add(obj);
      Document.OnAddObject(obj);
    }

    /// <summary>The object the geometry makes: a block instance, a hatch, a mesh, an annotation, a brep, a light, a curve, … or a plain object.</summary>
    internal static RhinoObject MakeObject(GeometryBase geometry, ObjectAttributes attributes) =>
      geometry is InstanceReferenceGeometry reference ? new InstanceObject(reference, attributes)
      : geometry is Hatch hatch ? new HatchObject(hatch, attributes)
      : geometry is Mesh mesh ? new MeshObject(mesh, attributes)
      : geometry is TextEntity text ? new TextObject(text, attributes)
      : geometry is Leader leader ? new LeaderObject(leader, attributes)
      : geometry is LinearDimension linear ? new LinearDimensionObject(linear, attributes)
      : geometry is AngularDimension angular ? new AngularDimensionObject(angular, attributes)
      : geometry is RadialDimension radial ? new RadialDimensionObject(radial, attributes)
      : geometry is OrdinateDimension ordinate ? new OrdinateDimensionObject(ordinate, attributes)
      : geometry is TextDot dot ? new TextDotObject(dot, attributes)
      : geometry is Light light ? new LightObject(light, attributes)
      : geometry is Brep brep ? new BrepObject(brep, attributes)
      : geometry is SubD subd ? new SubDObject(subd, attributes)
      : geometry is Surface surface ? new SurfaceObject(surface, attributes)
      : geometry is Curve curve ? new CurveObject(curve, attributes)
      : new RhinoObject(geometry, attributes);

    public Guid AddMesh(Mesh mesh, ObjectAttributes attributes = null) => Add(mesh, attributes);

    public Guid AddPoint(Point3d point) => Add(new Point(point));

    public Guid AddLine(Point3d from, Point3d to) => Add(new LineCurve(from, to));

    /// <summary>Adds an instance of the block at <paramref name="instanceDefinitionIndex"/>.</summary>
    public Guid AddInstanceObject(int instanceDefinitionIndex, Transform instanceXform, ObjectAttributes attributes = null)
    {
      var idef = Document.InstanceDefinitions[instanceDefinitionIndex];
      if (idef == null || idef.IsDeleted)
        return Guid.Empty;
      return Add(new InstanceReferenceGeometry(idef.Id, instanceXform), attributes);
    }

    /// <summary>A model object or an object of a block definition, by id.</summary>
    public RhinoObject FindId(Guid id) => m_objects.Find(o => o.Id == id) ?? Document.InstanceDefinitions.FindObject(id);

    public RhinoObject Find(Guid id) => FindId(id);

    public RhinoObject[] FindByFilter(ObjectEnumeratorSettings filter) =>
      m_objects.Where(o => (o.IsNormal ? filter.NormalObjects : o.IsLocked ? filter.LockedObjects : o.IsHidden && filter.HiddenObjects)
        && (!filter.SelectedObjectsFilter || o.IsSelected(filter.SubObjectSelected) > 0) && (o.ObjectType & filter.ObjectTypeFilter) != 0).ToArray();

    public IEnumerable<RhinoObject> GetObjectList(ObjectEnumeratorSettings settings) => FindByFilter(settings);

    public bool Hide(ObjRef objref, bool ignoreLayerMode) => Hide(objref?.Object(), ignoreLayerMode);

    public bool Show(ObjRef objref, bool ignoreLayerMode) => Show(objref?.Object(), ignoreLayerMode);

    public bool Hide(RhinoObject obj, bool ignoreLayerMode) => SetMode(obj, ObjectMode.Hidden, o => !o.IsHidden);

    public bool Show(RhinoObject obj, bool ignoreLayerMode) => SetMode(obj, ObjectMode.Normal, o => o.IsHidden);

    public bool Lock(RhinoObject obj, bool ignoreLayerMode) => SetMode(obj, ObjectMode.Locked, o => o.IsNormal);

    public bool Unlock(RhinoObject obj, bool ignoreLayerMode) => SetMode(obj, ObjectMode.Normal, o => o.IsLocked);

    bool SetMode(RhinoObject obj, ObjectMode mode, Func<RhinoObject, bool> allowed)
    {
      if (obj == null || !m_objects.Contains(obj) || !allowed(obj))
        return false;
      obj.Attributes.Mode = mode;
      Document.OnModifyAttributes(obj);
      return true;
    }

    public bool Delete(ObjRef objref, bool quiet, bool ignoreModes) => Delete(objref?.Object(), quiet, ignoreModes);

    /// <summary>Removes a model object; a hidden or locked one only when <paramref name="ignoreModes"/> is set.</summary>
    public bool Delete(RhinoObject obj, bool quiet, bool ignoreModes)
    {
      if (obj == null || !m_objects.Contains(obj) || (!ignoreModes && !obj.IsNormal))
        return false;
      m_objects.Remove(obj);
      Document.OnDeleteObject(obj);
      return true;
    }

    /// <summary>Moves an object in place, or adds a moved copy (with a copy of its attributes) and returns the copy's id.</summary>
    public Guid Transform(Guid objectId, Transform xform, bool deleteOriginal)
    {
      var obj = FindId(objectId);
      var geometry = obj?.DuplicateGeometry();
      if (geometry == null || !geometry.Transform(xform))
        return Guid.Empty;
      if (deleteOriginal && m_objects.Contains(obj))
      {
        obj.Geometry = geometry;
        obj.GripsOn = false;
        Document.OnReplaceObject(obj);
        return obj.Id;
      }
      return Add(geometry, obj.Attributes);
    }

    public RhinoObject[] GetSelectedObjects(bool includeLights, bool includeGrips) => m_objects.FindAll(o => o.IsSelected(false) > 0).ToArray();

    /// <summary>Selects or deselects the objects with these ids; answers how many changed.</summary>
    public int Select(IEnumerable<Guid> objectIds, bool select)
    {
      var count = 0;
      foreach (var id in objectIds)
      {
        var obj = FindId(id);
        if (obj != null && (obj.IsSelected(false) > 0) != select && obj.Select(select) == 1)
          count++;
      }
      return count;
    }

    public Guid AddMesh(Mesh mesh, ObjectAttributes attributes, HistoryRecord history, bool reference, bool requireValidMesh) =>
      requireValidMesh && !(mesh?.IsValidWithLog(out _) ?? false) ? Guid.Empty : Add(mesh, attributes);

    public Guid AddCurve(Curve curve, ObjectAttributes attributes = null) => Add(curve, attributes);

    /// <summary>Adds the geometry; this host replays no history (the record is not kept) and adds no reference objects apart.</summary>
    public Guid Add(GeometryBase geometry, ObjectAttributes attributes, HistoryRecord history, bool reference) => Add(geometry, attributes);

    public Guid AddHatch(Hatch hatch, ObjectAttributes attributes) => Add(hatch, attributes);

    public Guid AddBrep(Brep brep, ObjectAttributes attributes = null) => Add(brep, attributes);
    public Guid AddLine(Line line, ObjectAttributes attributes = null) => Add(new LineCurve(line), attributes);

    public Guid AddTextDot(TextDot dot, ObjectAttributes attributes) => Add(dot, attributes);

    public Guid AddPolyline(Polyline polyline, ObjectAttributes attributes = null) => polyline == null || polyline.Count < 2 ? Guid.Empty : Add(new PolylineCurve(polyline), attributes);

    public bool Select(Guid id) => FindId(id)?.Select(true) == 1;

    public bool Select(Guid objectId, bool select) => FindId(objectId)?.Select(select) == 1;

    public bool Select(ObjRef objref, bool select) => Select(objref?.ObjectId ?? Guid.Empty, select);

    public int Select(IEnumerable<ObjRef> objRefs) => Select(objRefs, true);

    public int Select(IEnumerable<ObjRef> objRefs, bool select) => Select(objRefs.Select(r => r.ObjectId), select);

    /// <summary>Unselects every object and every selected part of one; answers how many objects were selected.</summary>
    public int UnselectAll()
    {
      var selected = m_objects.FindAll(o => o.IsSelected(false) > 0);
      selected.ForEach(o => o.Selected = false);
      m_objects.ForEach(o => o.SelectedSubObjects.Clear());
      if (selected.Count > 0)
        Document.OnDeselectAllObjects(selected.Count);
      return selected.Count;
    }

    /// <summary>As UnselectAll: this host keeps every selection alike, persistent or not.</summary>
    public int UnselectAll(bool ignorePersistentSelections) => UnselectAll();

    /// <summary>The object takes the moves of its grips: each control point moved as its grip was (a replace); false when it has no grips.</summary>
    public bool GripUpdate(RhinoObject obj, bool deleteOriginal)
    {
      var grips = obj?.GetGrips();
      var points = GripObject.ControlPoints(obj?.Geometry);
      if (grips == null || points?.Length != grips.Length || grips.Length == 0 || !Replace(obj, GripObject.WithControlPoints(obj.Geometry,
        points.Select((p, i) => p + (grips[i].CurrentLocation - grips[i].OriginalLocation)).ToArray()), true))
        return false;
      points = GripObject.ControlPoints(obj.Geometry);
      for (int i = 0; i < grips.Length; i++)
        grips[i].Settle(points[i]);
      return true;
    }

    public bool Delete(Guid id, bool quiet) => m_objects.RemoveAll(o => o.Id == id) > 0;

    public bool Delete(ObjRef objref, bool quiet) => Delete(objref.ObjectId, quiet);

    /// <summary>Removes a normal object (not a hidden or locked one).</summary>
    public bool Delete(RhinoObject obj) => Delete(obj, true, false);

    public int Delete(IEnumerable<Guid> ids, bool quiet) => ids.Count(id => Delete(id, quiet));

    public IEnumerator<RhinoObject> GetEnumerator() => m_objects.GetEnumerator();

    public IEnumerable<T> GetObjectsByType<T>() where T : RhinoObject => m_objects.OfType<T>().ToList();

    public IEnumerable<T> GetObjectsByType<T>(ObjectEnumeratorSettings settings) where T : RhinoObject => FindByFilter(settings).OfType<T>().ToList();

    /// <summary>Sets the object's texture mapping on a mapping channel; false when the document holds no such object.</summary>
    public bool ModifyTextureMapping(Guid objId, int channel, Render.TextureMapping mapping)
    {
      var obj = FindId(objId);
      return obj != null && obj.SetTextureMapping(channel, mapping, Geometry.Transform.Identity);
    }

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    /// <summary>Gives the referenced object a copy of the attributes; false for an object not in the table.</summary>
    public bool ModifyAttributes(ObjRef objref, ObjectAttributes newAttributes, bool quiet) => ModifyAttributes(objref?.Object(), newAttributes, quiet);

    /// <summary>Gives the object a copy of the attributes; false for an object not in the table.</summary>
    public bool ModifyAttributes(RhinoObject obj, ObjectAttributes newAttributes, bool quiet)
    {
      if (obj == null || newAttributes == null || !m_objects.Contains(obj))
        return false;
      obj.Attributes = newAttributes.Duplicate();
      Document.OnModifyAttributes(obj);
      return true;
    }

    /// <summary>Puts new geometry in place of the object's, keeping its id and attributes.</summary>
    public bool Replace(Guid objectId, Polyline polyline) => polyline != null && polyline.Count >= 2 && Replace(FindId(objectId), new PolylineCurve(polyline));

    public bool Replace(Guid objectId, TextEntity text) => Replace(FindId(objectId), text);

    public bool Replace(ObjRef objref, Leader leader) => Replace(objref?.Object(), leader);

    public bool Replace(Guid objectId, Mesh mesh) => Replace(FindId(objectId), mesh);

    public bool Replace(ObjRef objref, Mesh mesh) => Replace(objref?.Object(), mesh);

    public bool Replace(ObjRef objref, PointCloud pointcloud) => Replace(objref?.Object(), pointcloud);

    public bool Replace(ObjRef objref, TextDot dot) => Replace(objref?.Object(), dot);

    public bool Replace(ObjRef objref, Hatch hatch) => Replace(objref?.Object(), hatch);

    public bool Replace(ObjRef objref, TextEntity text) => Replace(objref?.Object(), text);

    /// <summary>The referenced object takes the given object's geometry (an object whose geometry was changed in place).</summary>
    public bool Replace(ObjRef objref, RhinoObject obj) => Replace(objref?.Object(), obj?.Geometry);

    public Guid AddLinearDimension(LinearDimension dimension) => Add(dimension);

    /// <summary>Text on the plane in the current style, of that height, in the named font.</summary>
    public Guid AddText(string text, Plane plane, double height, string fontName, bool bold, bool italic)
    {
      var entity = TextEntity.Create(text, plane, Document.DimStyles.Current, false, 0, 0);
      entity.TextHeight = height;
      entity.Font = new Font(fontName) { Bold = bold, Italic = italic };
      return Add(entity);
    }

    /// <summary>A box is added as a brep, which is the kernel's to make: nothing is added (empty id).</summary>
    public Guid AddBox(Box box) => AddBrep(Brep.CreateFromBox(box));
    public bool Replace(ObjRef objref, Curve curve) => Replace(objref?.Object(), curve);

    /// <summary>Replaces the object's geometry; its grips stay on only where they made the change.</summary>
    internal bool Replace(RhinoObject obj, GeometryBase geometry, bool throughGrips = false)
    {
      if (obj == null || geometry == null || !m_objects.Contains(obj))
        return false;
      obj.Geometry = geometry.Duplicate();
      obj.GripsOn &= throughGrips;
      Document.OnReplaceObject(obj);
      return true;
    }

    /// <summary>Adds a point object for each point; answers their ids.</summary>
    public Guid[] AddPoints(IEnumerable<Point3d> points) => points.Select(AddPoint).ToArray();

    public Guid AddPointCloud(IEnumerable<Point3d> points) => Add(new PointCloud(points));

    public Guid AddPointCloud(PointCloud cloud, ObjectAttributes attributes) => Add(cloud, attributes);

    /// <summary>A SubD only the kernel makes: a null one adds nothing.</summary>
    public Guid AddSubD(SubD subD) => Add(subD);

    public Guid AddExtrusion(Extrusion extrusion) => Add(extrusion);

    public Guid AddExtrusion(Extrusion extrusion, ObjectAttributes attributes) => Add(extrusion, attributes);

    public Guid AddText(TextEntity text, ObjectAttributes attributes = null) => Add(text, attributes);

    /// <summary>Adds the leader; this host keeps no history, so the record is not kept.</summary>
    public Guid AddLeader(Leader leader, ObjectAttributes attributes, HistoryRecord history, bool reference) => Add(leader, attributes);

    /// <summary>The normal and locked objects of those types (as the default filter with the type set).</summary>
    public IEnumerable<RhinoObject> GetObjectList(ObjectType typeFilter) => GetObjectList(new ObjectEnumeratorSettings { ObjectTypeFilter = typeFilter });

    /// <summary>The object with that runtime serial number; null when there is none.</summary>
    public RhinoObject Find(uint runtimeSerialNumber) => m_objects.Find(o => o.RuntimeSerialNumber == runtimeSerialNumber);
  }
}
