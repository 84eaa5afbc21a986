// Stand-in for the host SDK's direct access to a mesh's native arrays: this mesh keeps its lists in
// managed memory, so there is no native array to hand out and each answers a null pointer.
using System;

namespace Rhino.Geometry
{
  public unsafe class MeshUnsafeLock : IDisposable
  {
    public Point3f* VertexPoint3fArray(out int length) { length = 0; return null; }

    public Point3d* VertexPoint3dArray(out int length) { length = 0; return null; }

    public Vector3f* NormalVector3fArray(out int length) { length = 0; return null; }

    public MeshFace* FacesArray(out int length) { length = 0; return null; }

    public void Dispose() { }
  }
}
