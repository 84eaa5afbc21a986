// Stand-in for the host SDK's table of the document's named construction planes: an in-memory list.
using System.Collections.Generic;

namespace Rhino.DocObjects.Tables
{
  public class NamedConstructionPlaneTable
  {
    readonly List<ConstructionPlane> m_planes = new List<ConstructionPlane>();

    public int Count => m_planes.Count;

    public ConstructionPlane this[int index] => m_planes[index];
  }
}
