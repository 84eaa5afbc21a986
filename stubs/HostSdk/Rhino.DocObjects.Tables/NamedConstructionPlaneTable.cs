// Stand-in for the host SDK's table of the document's named construction planes: an in-memory list.
using System;
using System.Collections.Generic;

namespace Rhino.DocObjects.Tables
{
  public class NamedConstructionPlaneTable
  {
    readonly List<ConstructionPlane> m_planes = new List<ConstructionPlane>();

    public int Count => m_planes.Count;

    public ConstructionPlane this[int index] => m_planes[index];

    /// <summary>The index of the plane of that name (ignoring case); -1 when there is none.</summary>
    internal int Find(string name) => m_planes.FindIndex(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));

    /// <summary>Keeps the plane under the name (replacing a plane of that name); its index.</summary>
    internal int Add(string name, Geometry.Plane plane)
    {
      var index = Find(name);
      var cplane = new ConstructionPlane { Name = name, Plane = plane };
      if (index >= 0)
        m_planes[index] = cplane;
      else
        m_planes.Add(cplane);
      return index >= 0 ? index : m_planes.Count - 1;
    }

    internal void Delete(int index) => m_planes.RemoveAt(index);
  }
}
