// Stand-in for the host SDK's SubD face list.
using System.Collections;
using System.Collections.Generic;

namespace Rhino.Geometry.Collections
{
  public class SubDFaceList : IEnumerable<SubDFace>
  {
    internal readonly List<SubDFace> m_faces = new List<SubDFace>();

    public int Count => m_faces.Count;

    /// <summary>The face with that id; null when none has it.</summary>
    public SubDFace Find(uint id) => m_faces.Find(f => f.Id == id);

    public IEnumerator<SubDFace> GetEnumerator() => m_faces.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
