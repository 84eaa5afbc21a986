// Stand-in for the host SDK's mesh face: a triangle repeats its third index as the fourth.
namespace Rhino.Geometry
{
  public struct MeshFace
  {
    public int A, B, C, D;

    public MeshFace(int a, int b, int c) : this(a, b, c, c) { }

    public MeshFace(int a, int b, int c, int d) { A = a; B = b; C = c; D = d; }

    public bool IsTriangle => C == D;

    public bool IsQuad => C != D;
  }
}
