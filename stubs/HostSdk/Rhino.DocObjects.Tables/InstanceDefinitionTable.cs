// Stand-in for the host SDK's block table: instance definitions, each holding its own objects, in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

namespace Rhino.DocObjects.Tables
{
  public class InstanceDefinitionTable : IEnumerable<InstanceDefinition>
  {
    readonly List<InstanceDefinition> m_definitions = new List<InstanceDefinition>();

    internal InstanceDefinitionTable(RhinoDoc doc) { Document = doc; }

    public RhinoDoc Document { get; }

    public int Count => m_definitions.Count;

    public InstanceDefinition this[int index] => index >= 0 && index < m_definitions.Count ? m_definitions[index] : null;

    /// <summary>
    /// Adds a definition of the geometry, moved so that <paramref name="basePoint"/> becomes its origin; returns
    /// its index, or -1 when the name is taken or there is no geometry.
    /// </summary>
    public int Add(string name, string description, Point3d basePoint, IEnumerable<GeometryBase> geometry, IEnumerable<ObjectAttributes> attributes)
    {
      if (string.IsNullOrWhiteSpace(name) || Find(name) != null)
        return -1;
      var idef = new InstanceDefinition(Document, m_definitions.Count) { Name = name, Description = description };
      if (!SetObjects(idef, geometry.Select(g => { g.Transform(Transform.Translation(Point3d.Origin - basePoint)); return g; }), attributes))
        return -1;
      m_definitions.Add(idef);
      Document.OnChanged();
      Document.OnInstanceDefinitionTableEvent(InstanceDefinitionTableEventType.Added, idef);
      return idef.Index;
    }

    bool SetObjects(InstanceDefinition idef, IEnumerable<GeometryBase> geometry, IEnumerable<ObjectAttributes> attributes)
    {
      var geometryList = geometry.ToList();
      var attributeList = attributes?.ToList() ?? new List<ObjectAttributes>();
      if (geometryList.Count == 0 || geometryList.Any(g => g == null))
        return false;
      idef.Objects.Clear();
      Document.OnChanged();
      for (int i = 0; i < geometryList.Count; i++)
      {
        var attributesCopy = (i < attributeList.Count ? attributeList[i] : null)?.Duplicate() ?? new ObjectAttributes();
        attributesCopy.Mode = ObjectMode.Normal;
        var obj = ObjectTable.MakeObject(geometryList[i], attributesCopy);
        obj.Document = Document;
        idef.Objects.Add(obj);
      }
      return true;
    }

    /// <summary>Every definition, the deleted ones too.</summary>
    internal IEnumerable<InstanceDefinition> All => m_definitions;

    /// <summary>Undo puts back the definitions a record kept.</summary>
    internal void Restore(IEnumerable<InstanceDefinition> definitions)
    {
      var kept = definitions.ToList();
      m_definitions.Clear();
      m_definitions.AddRange(kept);
    }

    /// <summary>Puts back a definition read from a file, with its id and objects.</summary>
    internal void AddRead(InstanceDefinition idef, IEnumerable<RhinoObject> objects)
    {
      idef.Objects.AddRange(objects);
      m_definitions.Add(idef);
    }

    internal InstanceDefinition NewDefinition() => new InstanceDefinition(Document, m_definitions.Count);

    /// <summary>A name no block has, from the root: "root 01", "root 02", …</summary>
    public string GetUnusedInstanceDefinitionName(string root)
    {
      for (var i = 1; ; i++)
      {
        var name = $"{root} {i:00}";
        if (Find(name) == null)
          return name;
      }
    }

    public InstanceDefinition Find(string instanceDefinitionName) =>
      m_definitions.FirstOrDefault(d => !d.IsDeleted && string.Equals(d.Name, instanceDefinitionName, StringComparison.OrdinalIgnoreCase));

    public InstanceDefinition Find(Guid instanceId, bool ignoreDeletedInstanceDefinitions) =>
      m_definitions.FirstOrDefault(d => d.Id == instanceId && !(ignoreDeletedInstanceDefinitions && d.IsDeleted));

    internal InstanceDefinition FindId(Guid id) => Find(id, true);

    /// <summary>An object that one of the definitions holds.</summary>
    internal RhinoObject FindObject(Guid id) => m_definitions.SelectMany(d => d.Objects).FirstOrDefault(o => o.Id == id);

    public bool Modify(InstanceDefinition idef, string newName, string newDescription, bool quiet)
    {
      if (idef == null || string.IsNullOrWhiteSpace(newName) || (Find(newName) is InstanceDefinition other && other != idef))
        return false;
      idef.Name = newName;
      idef.Description = newDescription;
      Document.OnChanged();
      Document.OnInstanceDefinitionTableEvent(InstanceDefinitionTableEventType.Modified, idef);
      return true;
    }

    /// <summary>Deletes a block no instance places (in the model or in another block); false for one in use.</summary>
    internal bool Delete(InstanceDefinition idef)
    {
      if (idef == null || idef.IsDeleted || idef.InUse(1))
        return false;
      idef.IsDeleted = true;
      Document.OnChanged();
      Document.OnInstanceDefinitionTableEvent(InstanceDefinitionTableEventType.Deleted, idef);
      return true;
    }

    /// <summary>Replaces the definition's objects; every instance of it shows the new ones.</summary>
    public bool ModifyGeometry(int idefIndex, IEnumerable<GeometryBase> newGeometry, IEnumerable<ObjectAttributes> newAttributes)
    {
      var idef = this[idefIndex];
      return idef != null && !idef.IsDeleted && SetObjects(idef, newGeometry, newAttributes);
    }

    public bool ModifySourceArchive(int idefIndex, FileIO.FileReference sourceArchive, InstanceDefinitionUpdateType updateType, bool quiet)
    {
      var idef = this[idefIndex];
      if (idef == null)
        return false;
      idef.SourceArchive = string.IsNullOrEmpty(sourceArchive?.FullPath) ? null : sourceArchive.FullPath;
      idef.UpdateType = updateType;
      Document.OnChanged();
      return true;
    }

    /// <summary>Drops the file a linked-and-embedded block came from; it is then a plain embedded block.</summary>
    public bool DestroySourceArchive(InstanceDefinition definition, bool quiet)
    {
      if (definition == null || string.IsNullOrEmpty(definition.SourceArchive))
        return false;
      definition.SourceArchive = null;
      definition.UpdateType = InstanceDefinitionUpdateType.Static;
      Document.OnChanged();
      return true;
    }

    /// <summary>Reading a linked file needs the host's file reader for it; there is none here, so this fails.</summary>
    public bool RefreshLinkedBlock(InstanceDefinition definition) => false;

    public IEnumerator<InstanceDefinition> GetEnumerator() => m_definitions.Where(d => !d.IsDeleted).GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    /// <summary>Adds a definition of copies of the geometry, with a web address; its index, or -1 as the other Add.</summary>
    public int Add(string name, string description, string url, string urlDescription, Point3d basePoint, IEnumerable<GeometryBase> geometry, IEnumerable<ObjectAttributes> attributes)
    {
      var index = Add(name, description, basePoint, geometry.Select(g => g.Duplicate()).ToList(), attributes);
      if (index >= 0)
      {
        m_definitions[index].Url = url;
        m_definitions[index].UrlDescription = urlDescription;
      }
      return index;
    }
  }
}
