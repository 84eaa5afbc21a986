// Stand-in for the host SDK's SubD face: its edges and vertices in order.
using System.Collections.Generic;

namespace Rhino.Geometry
{
  public class SubDFace
  {
    internal readonly List<SubDEdge> m_edges = new List<SubDEdge>();
    internal readonly List<SubDVertex> m_vertices = new List<SubDVertex>();

    /// <summary>The face's id in its SubD.</summary>
    public uint Id { get; internal set; }

    /// <summary>The face's own colour (Color.Empty: none, the object's colour).</summary>
    public System.Drawing.Color PerFaceColor { get; set; } = System.Drawing.Color.Empty;

    public int EdgeCount => m_edges.Count;

    public int VertexCount => m_vertices.Count;

    public SubDEdge EdgeAt(int index) => m_edges[index];

    public SubDVertex VertexAt(int index) => m_vertices[index];

    /// <summary>The limit surface is kernel work: unset, as the host answers when it fails.</summary>
    public Point3d LimitSurfaceCenterPoint => Point3d.Unset;
  }
}
