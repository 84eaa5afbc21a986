// Stand-in for the host's table of the document's named positions: an in-memory list; each position keeps the objects
// it was saved with and a copy of their geometry, which restoring puts back on those still in the document.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.DocObjects.Tables
{
  internal class NamedPositionTable
  {
    internal class NamedPosition
    {
      public string Name;
      public Dictionary<Guid, Geometry.GeometryBase> Geometry;
    }

    readonly RhinoDoc m_doc;
    readonly List<NamedPosition> m_positions = new List<NamedPosition>();

    internal NamedPositionTable(RhinoDoc doc) { m_doc = doc; }

    public int Count => m_positions.Count;

    public NamedPosition this[int index] => m_positions[index];

    /// <summary>Keeps where the objects are under the name (a new position); its index.</summary>
    internal int Add(string name, IEnumerable<RhinoObject> objects)
    {
      m_positions.Add(new NamedPosition { Name = name, Geometry = objects.ToDictionary(o => o.Id, o => o.DuplicateGeometry()) });
      return m_positions.Count - 1;
    }

    /// <summary>Puts the objects of the position (those still in the document) back where they were; how many.</summary>
    internal int Restore(int index) => m_positions[index].Geometry.Count(p => m_doc.Objects.Replace(m_doc.Objects.FindId(p.Key), p.Value));

    internal void Delete(int index) => m_positions.RemoveAt(index);
  }
}
