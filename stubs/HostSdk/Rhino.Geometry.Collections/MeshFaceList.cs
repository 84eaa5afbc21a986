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

    /// <summary>Sets the triangle at index; an index one past the end appends.</summary>
    public bool SetFace(int index, int a, int b, int c)
    {
      if (index == Count)
        Add(new MeshFace(a, b, c));
      else
        this[index] = new MeshFace(a, b, c);
      return true;
    }
  }
}
