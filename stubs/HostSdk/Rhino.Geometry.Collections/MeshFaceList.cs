// Stand-in for the host SDK's mesh face list.
using System.Collections.Generic;

namespace Rhino.Geometry.Collections
{
  public class MeshFaceList : List<MeshFace>
  {
    public int AddFace(int a, int b, int c) => AddFace(new MeshFace(a, b, c));

    public int AddFace(int a, int b, int c, int d) => AddFace(new MeshFace(a, b, c, d));

    public int AddFace(MeshFace face)
    {
      Add(face);
      return Count - 1;
    }
  }
}
