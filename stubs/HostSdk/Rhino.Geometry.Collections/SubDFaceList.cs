// Stand-in for the host SDK's SubD face list.
using System.Collections;
using System.Collections.Generic;

namespace Rhino.Geometry.Collections
{
  public class SubDFaceList : IEnumerable<SubDFace>
  {
    internal readonly List<SubDFace> m_faces = new List<SubDFace>();

    public int Count => m_faces.Count;

    public IEnumerator<SubDFace> GetEnumerator() => m_faces.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
