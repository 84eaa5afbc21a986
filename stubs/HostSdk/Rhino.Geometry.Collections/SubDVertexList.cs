// Stand-in for the host SDK's SubD vertex list: a linked list from First, found by id.
using System.Collections.Generic;

namespace Rhino.Geometry.Collections
{
  public class SubDVertexList
  {
    internal readonly List<SubDVertex> m_vertices = new List<SubDVertex>();

    public int Count => m_vertices.Count;

    public SubDVertex First => m_vertices.Count > 0 ? m_vertices[0] : null;

    public SubDVertex Find(int id) => m_vertices.Find(v => v.Id == id);
  }
}
