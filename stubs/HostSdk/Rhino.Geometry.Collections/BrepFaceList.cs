// Stand-in for the host SDK's brep face list.
using System.Collections;
using System.Collections.Generic;

namespace Rhino.Geometry.Collections
{
  public class BrepFaceList : IEnumerable<BrepFace>
  {
    internal readonly List<BrepFace> m_faces = new List<BrepFace>();

    public int Count => m_faces.Count;

    public BrepFace this[int index] => m_faces[index];

    public IEnumerator<BrepFace> GetEnumerator() => m_faces.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
