// Stand-in for the host SDK's 3-D vector (single precision), as mesh normals hold it.
namespace Rhino.Geometry
{
  public struct Vector3f
  {
    public float X, Y, Z;

    public Vector3f(float x, float y, float z) { X = x; Y = y; Z = z; }

    public bool Unitize()
    {
      var length = System.Math.Sqrt(X * X + Y * Y + Z * Z);
      if (length == 0 || !RhinoMath.IsValidDouble(length))
        return false;
      X = (float)(X / length); Y = (float)(Y / length); Z = (float)(Z / length);
      return true;
    }

    public static Vector3f operator +(Vector3f a, Vector3f b) => new Vector3f(a.X + b.X, a.Y + b.Y, a.Z + b.Z);

    /// <summary>The single-precision unset value in each coordinate.</summary>
    public static Vector3f Unset => new Vector3f(-1.234321e+38f, -1.234321e+38f, -1.234321e+38f);

    public float Length => (float)System.Math.Sqrt(X * X + Y * Y + Z * Z);

    /// <summary>The dot product.</summary>
    public static float operator *(Vector3f a, Vector3f b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;

    public static bool operator ==(Vector3f a, Vector3f b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;

    public static bool operator !=(Vector3f a, Vector3f b) => !(a == b);

    public override bool Equals(object obj) => obj is Vector3f v && v == this;

    public override int GetHashCode() => (X, Y, Z).GetHashCode();
  }
}
