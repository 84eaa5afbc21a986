// Stand-in for the host SDK's 4x4 transformation matrix.
namespace Rhino.Geometry
{
  public struct Transform
  {
    public double M00, M01, M02, M03, M10, M11, M12, M13, M20, M21, M22, M23, M30, M31, M32, M33;

    public static Transform Identity => new Transform { M00 = 1, M11 = 1, M22 = 1, M33 = 1 };

    public static Transform Translation(Vector3d motion)
    {
      var xform = Identity;
      xform.M03 = motion.X; xform.M13 = motion.Y; xform.M23 = motion.Z;
      return xform;
    }

    public static Transform Scale(Point3d anchor, double scaleFactor)
    {
      var xform = Identity;
      xform.M00 = xform.M11 = xform.M22 = scaleFactor;
      xform.M03 = anchor.X * (1 - scaleFactor); xform.M13 = anchor.Y * (1 - scaleFactor); xform.M23 = anchor.Z * (1 - scaleFactor);
      return xform;
    }

    public static Point3d operator *(Transform m, Point3d p)
    {
      var w = m.M30 * p.X + m.M31 * p.Y + m.M32 * p.Z + m.M33;
      if (w == 0) w = 1;
      return new Point3d((m.M00 * p.X + m.M01 * p.Y + m.M02 * p.Z + m.M03) / w,
                         (m.M10 * p.X + m.M11 * p.Y + m.M12 * p.Z + m.M13) / w,
                         (m.M20 * p.X + m.M21 * p.Y + m.M22 * p.Z + m.M23) / w);
    }

    public static Vector3d operator *(Transform m, Vector3d v) =>
      new Vector3d(m.M00 * v.X + m.M01 * v.Y + m.M02 * v.Z, m.M10 * v.X + m.M11 * v.Y + m.M12 * v.Z, m.M20 * v.X + m.M21 * v.Y + m.M22 * v.Z);
  }
}
