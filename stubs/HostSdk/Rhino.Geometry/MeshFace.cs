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

    /// <summary>Corner 0 to 3: A, B, C, D.</summary>
    public int this[int index] => index == 0 ? A : index == 1 ? B : index == 2 ? C : D;

    /// <summary>No corner index is negative and no two corners of the triangle or quad are the same.</summary>
    public bool IsValid() => A >= 0 && B >= 0 && C >= 0 && D >= 0 && A != B && B != C && A != C && (IsTriangle || (D != A && D != B));
  }
}
