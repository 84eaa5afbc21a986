// Stand-in for the host SDK's 3-D vector (single precision), as mesh normals hold it.
namespace Rhino.Geometry
{
  public struct Vector3f
  {
    public float X, Y, Z;

    public Vector3f(float x, float y, float z) { X = x; Y = y; Z = z; }
  }
}
