using System;
using System.Collections.Generic;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Commands.ViewModels
{
  /// <summary>
  /// A named selection, written from the named selections view model's calls: its objects by kind, its grips and its
  /// sub-objects (faces, edges, vertices). Kept with the document as a serialized list.
  /// </summary>
  [Serializable]
  public class NamedSelection
  {
    public Guid Id { get; set; } = Guid.NewGuid();

    public string Name { get; set; } = "";

    /// <summary>The selection this one is a copy of (copied objects make a copy of each selection they are in).</summary>
    public Guid ParentId { get; set; }

    public bool IsDeleted { get; set; }

    /// <summary>How many objects, grips and sub-objects it holds (that are not deleted).</summary>
    public int ItemCount { get; set; }

    /// <summary>Its place in the panel's list.</summary>
    public int TreeIndex { get; set; }

    public List<NsStandardObject> StandardObjectTypes { get; set; } = new List<NsStandardObject>();

    public NsGrips Grips { get; set; } = new NsGrips();

    public List<NsSubObject> SubObjects { get; set; } = new List<NsSubObject>();
  }

  /// <summary>The objects of one kind in a named selection (e.g. all its curves).</summary>
  [Serializable]
  public class NsStandardObject
  {
    public string LocalName { get; set; } = "";

    public ObjectType ObjectType { get; set; }

    public List<NsGridChildObject> Objects { get; } = new List<NsGridChildObject>();
  }

  /// <summary>The sub-objects of one kind in a named selection (e.g. all its mesh faces).</summary>
  [Serializable]
  public class NsSubObject
  {
    public string LocalName { get; set; } = "";

    public ComponentIndexType ComponentIndexType { get; set; }

    public List<NsGridChildObject> SubObjectChildren { get; } = new List<NsGridChildObject>();
  }

  /// <summary>The grips in a named selection.</summary>
  [Serializable]
  public class NsGrips
  {
    public string LocalName { get; set; } = "";

    public List<NsGridChildObject> GripList { get; } = new List<NsGridChildObject>();
  }

  /// <summary>An object of a named selection, or one of its grips (by the owner's id and the grip's index), or a sub-object.</summary>
  [Serializable]
  public class NsGridChildObject
  {
    int m_component_index = -1;
    ComponentIndexType m_component_index_type;

    public NsGridChildObject() { }

    public NsGridChildObject(Guid id)
    {
      Id = id;
    }

    public NsGridChildObject(Guid ownerId, int gripIndex, GripType gripType, Guid gripId)
    {
      Id = ownerId;
      GripIndex = gripIndex;
      GripType = gripType;
      GripId = gripId;
      ObjectType = ObjectType.Grip;
    }

    public NsGridChildObject(Guid id, ComponentIndex componentIndex)
    {
      Id = id;
      ComponentIndex = componentIndex;
      ComponentIndexType = componentIndex.ComponentIndexType;
    }

    /// <summary>The object's id (a grip's: its owner's).</summary>
    public Guid Id { get; set; }

    public ObjectType ObjectType { get; set; }

    public bool IsDeleted { get; set; }

    public int GripIndex { get; set; } = -1;

    public GripType GripType { get; set; }

    public Guid GripId { get; set; }

    public ComponentIndexType ComponentIndexType { get; set; }

    /// <summary>The sub-object's index; kept as its index and kind, as the index type is no serializable value.</summary>
    public ComponentIndex ComponentIndex
    {
      get => new ComponentIndex(m_component_index_type, m_component_index);
      set
      {
        m_component_index = value.Index;
        m_component_index_type = value.ComponentIndexType;
      }
    }
  }
}
