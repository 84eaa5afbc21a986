// Stand-in for the host SDK's 4x4 transformation matrix.
using System.Linq;
namespace Rhino.Geometry
{
  public struct Transform
  {
    public double M00, M01, M02, M03, M10, M11, M12, M13, M20, M21, M22, M23, M30, M31, M32, M33;

    /// <summary>Valid when every entry is a number.</summary>
    public bool IsValid => new[] { M00, M01, M02, M03, M10, M11, M12, M13, M20, M21, M22, M23, M30, M31, M32, M33 }.All(RhinoMath.IsValidDouble);

    public static Transform Identity => new Transform { M00 = 1, M11 = 1, M22 = 1, M33 = 1 };

    /// <summary>Whether the matrix is the identity (exactly).</summary>
    public bool IsIdentity => Equals(Identity);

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

    public double this[int row, int column]
    {
      get
      {
        // A row or column outside 0 to 3 does not throw here, unlike RhinoCommon's indexer, which
        // throws IndexOutOfRangeException: row 1, column 5 gives 9 and reads M21, and a negative
        // or too large sum falls to the default case and reads M33.
        switch (row * 4 + column)
        {
          case 0: return M00; case 1: return M01; case 2: return M02; case 3: return M03;
          case 4: return M10; case 5: return M11; case 6: return M12; case 7: return M13;
          case 8: return M20; case 9: return M21; case 10: return M22; case 11: return M23;
          case 12: return M30; case 13: return M31; case 14: return M32; default: return M33;
        }
      }
      set
      {
        // As in the getter, an out-of-range row or column writes some other entry (row 1, column 5
        // writes M21) or M33 instead of throwing, as RhinoCommon's indexer does.
        switch (row * 4 + column)
        {
          case 0: M00 = value; break; case 1: M01 = value; break; case 2: M02 = value; break; case 3: M03 = value; break;
          case 4: M10 = value; break; case 5: M11 = value; break; case 6: M12 = value; break; case 7: M13 = value; break;
          case 8: M20 = value; break; case 9: M21 = value; break; case 10: M22 = value; break; case 11: M23 = value; break;
          case 12: M30 = value; break; case 13: M31 = value; break; case 14: M32 = value; break; default: M33 = value; break;
        }
      }
    }

    /// <summary>The matrix product: <paramref name="b"/> applies first.</summary>
    public static Transform operator *(Transform a, Transform b)
    {
      var product = new Transform();
      for (int i = 0; i < 4; i++)
        for (int j = 0; j < 4; j++)
          product[i, j] = a[i, 0] * b[0, j] + a[i, 1] * b[1, j] + a[i, 2] * b[2, j] + a[i, 3] * b[3, j];
      return product;
    }

    /// <summary>The inverse by Gauss-Jordan elimination with partial pivoting; false when the matrix is singular.</summary>
    public bool TryGetInverse(out Transform inverse)
    {
      var a = this;
      inverse = Identity;
      for (int c = 0; c < 4; c++)
      {
        var pivot = c;
        for (int r = c + 1; r < 4; r++)
          if (System.Math.Abs(a[r, c]) > System.Math.Abs(a[pivot, c]))
            pivot = r;
        if (System.Math.Abs(a[pivot, c]) < RhinoMath.ZeroTolerance)
          return false;
        for (int j = 0; j < 4; j++)
        {
          var t = a[c, j]; a[c, j] = a[pivot, j]; a[pivot, j] = t;
          t = inverse[c, j]; inverse[c, j] = inverse[pivot, j]; inverse[pivot, j] = t;
        }
        var d = a[c, c];
        for (int j = 0; j < 4; j++) { a[c, j] /= d; inverse[c, j] /= d; }
        for (int r = 0; r < 4; r++)
        {
          if (r == c) continue;
          var f = a[r, c];
          for (int j = 0; j < 4; j++) { a[r, j] -= f * a[c, j]; inverse[r, j] -= f * inverse[c, j]; }
        }
      }
      return true;
    }

    /// <summary>
    /// A similarity keeps shapes: an affine map whose linear part has orthogonal columns of equal length. Its
    /// determinant's sign tells whether it keeps or reverses orientation.
    /// </summary>
    public TransformSimilarityType SimilarityType
    {
      get
      {
        if (M30 != 0 || M31 != 0 || M32 != 0 || M33 != 1)
          return TransformSimilarityType.NotSimilarity;
        var x = new Vector3d(M00, M10, M20); var y = new Vector3d(M01, M11, M21); var z = new Vector3d(M02, M12, M22);
        var l = x.Length;
        var tol = 1e-9 * (1 + l);
        if (l == 0 || System.Math.Abs(y.Length - l) > tol || System.Math.Abs(z.Length - l) > tol
            || System.Math.Abs(x * y) > tol * l || System.Math.Abs(y * z) > tol * l || System.Math.Abs(z * x) > tol * l)
          return TransformSimilarityType.NotSimilarity;
        return Vector3d.CrossProduct(x, y) * z > 0 ? TransformSimilarityType.OrientationPreserving : TransformSimilarityType.OrientationReversing;
      }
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

    /// <summary>A matrix of unset values: no transform yet.</summary>
    public static Transform Unset => new Transform
    {
      M00 = RhinoMath.UnsetValue, M01 = RhinoMath.UnsetValue, M02 = RhinoMath.UnsetValue, M03 = RhinoMath.UnsetValue,
      M10 = RhinoMath.UnsetValue, M11 = RhinoMath.UnsetValue, M12 = RhinoMath.UnsetValue, M13 = RhinoMath.UnsetValue,
      M20 = RhinoMath.UnsetValue, M21 = RhinoMath.UnsetValue, M22 = RhinoMath.UnsetValue, M23 = RhinoMath.UnsetValue,
      M30 = RhinoMath.UnsetValue, M31 = RhinoMath.UnsetValue, M32 = RhinoMath.UnsetValue, M33 = RhinoMath.UnsetValue,
    };

    /// <summary>Maps coordinates relative to plane0 to coordinates relative to plane1 (same points, other frame).</summary>
    public static Transform ChangeBasis(Plane plane0, Plane plane1)
    {
      Vector3d[] from = { plane0.XAxis, plane0.YAxis, plane0.ZAxis }, to = { plane1.XAxis, plane1.YAxis, plane1.ZAxis };
      var shift = plane0.Origin - plane1.Origin;
      var xform = Identity;
      double[] m = new double[12];
      for (int i = 0; i < 3; i++)
      {
        for (int j = 0; j < 3; j++)
          m[i * 4 + j] = to[i] * from[j];
        m[i * 4 + 3] = to[i] * shift;
      }
      xform.M00 = m[0]; xform.M01 = m[1]; xform.M02 = m[2]; xform.M03 = m[3];
      xform.M10 = m[4]; xform.M11 = m[5]; xform.M12 = m[6]; xform.M13 = m[7];
      xform.M20 = m[8]; xform.M21 = m[9]; xform.M22 = m[10]; xform.M23 = m[11];
      return xform;
    }

    /// <summary>Moves points straight onto the plane (along its normal).</summary>
    public static Transform PlanarProjection(Plane plane)
    {
      var n = plane.ZAxis;
      var d = (Vector3d)plane.Origin * n;
      var xform = Identity;
      xform.M00 = 1 - n.X * n.X; xform.M01 = -n.X * n.Y; xform.M02 = -n.X * n.Z; xform.M03 = d * n.X;
      xform.M10 = -n.Y * n.X; xform.M11 = 1 - n.Y * n.Y; xform.M12 = -n.Y * n.Z; xform.M13 = d * n.Y;
      xform.M20 = -n.Z * n.X; xform.M21 = -n.Z * n.Y; xform.M22 = 1 - n.Z * n.Z; xform.M23 = d * n.Z;
      return xform;
    }

    /// <summary>A turn by angleRadians about the axis through center (right-hand rule).</summary>
    public static Transform Multiply(Transform a, Transform b) => a * b;

    /// <summary>The rotation by the angle whose sine and cosine are given.</summary>
    public static Transform Rotation(double sinAngle, double cosAngle, Vector3d rotationAxis, Point3d rotationCenter) => Rotation(System.Math.Atan2(sinAngle, cosAngle), rotationAxis, rotationCenter);

    public static Transform Rotation(double angleRadians, Vector3d rotationAxis, Point3d rotationCenter)
    {
      var a = rotationAxis;
      if (!a.Unitize())
        return Identity;
      double c = System.Math.Cos(angleRadians), s = System.Math.Sin(angleRadians), t = 1 - c;
      var r = Identity;
      r.M00 = t * a.X * a.X + c; r.M01 = t * a.X * a.Y - s * a.Z; r.M02 = t * a.X * a.Z + s * a.Y;
      r.M10 = t * a.X * a.Y + s * a.Z; r.M11 = t * a.Y * a.Y + c; r.M12 = t * a.Y * a.Z - s * a.X;
      r.M20 = t * a.X * a.Z - s * a.Y; r.M21 = t * a.Y * a.Z + s * a.X; r.M22 = t * a.Z * a.Z + c;
      return Translation((Vector3d)rotationCenter) * r * Translation(-(Vector3d)rotationCenter);
    }

    /// <summary>The turn about center that takes the start direction onto the end direction.</summary>
    public static Transform Rotation(Vector3d startDirection, Vector3d endDirection, Point3d rotationCenter)
    {
      var a = startDirection; var b = endDirection;
      if (!a.Unitize() || !b.Unitize())
        return Identity;
      var axis = Vector3d.CrossProduct(a, b);
      var angle = System.Math.Atan2(axis.Length, a * b);
      if (axis.Length < 1e-12)
      {
        if (a * b > 0)
          return Identity;
        axis = new Plane(rotationCenter, a).XAxis;
      }
      return Rotation(angle, axis, rotationCenter);
    }

    /// <summary>The reflection in the plane.</summary>
    public static Transform Mirror(Plane mirrorPlane)
    {
      var n = mirrorPlane.ZAxis;
      var d = 2 * ((Vector3d)mirrorPlane.Origin * n);
      var m = Identity;
      m.M00 = 1 - 2 * n.X * n.X; m.M01 = -2 * n.X * n.Y; m.M02 = -2 * n.X * n.Z; m.M03 = d * n.X;
      m.M10 = -2 * n.Y * n.X; m.M11 = 1 - 2 * n.Y * n.Y; m.M12 = -2 * n.Y * n.Z; m.M13 = d * n.Y;
      m.M20 = -2 * n.Z * n.X; m.M21 = -2 * n.Z * n.Y; m.M22 = 1 - 2 * n.Z * n.Z; m.M23 = d * n.Z;
      return m;
    }

    /// <summary>The linear map about the plane's origin that takes its X, Y and Z axes onto x, y and z.</summary>
    public static Transform Shear(Plane plane, Vector3d x, Vector3d y, Vector3d z)
    {
      Vector3d[] from = { plane.XAxis, plane.YAxis, plane.ZAxis }, to = { x, y, z };
      double C(Vector3d v, int k) => k == 0 ? v.X : k == 1 ? v.Y : v.Z;
      var l = Identity;
      for (int i = 0; i < 3; i++)
        for (int j = 0; j < 3; j++)
          l[i, j] = C(to[0], i) * C(from[0], j) + C(to[1], i) * C(from[1], j) + C(to[2], i) * C(from[2], j);
      return Translation((Vector3d)plane.Origin) * l * Translation(-(Vector3d)plane.Origin);
    }

    /// <summary>Maps coordinates in the basis X0, Y0, Z0 to coordinates in the basis X1, Y1, Z1 (unit matrix when singular).</summary>
    public static Transform ChangeBasis(Vector3d initialBasisX, Vector3d initialBasisY, Vector3d initialBasisZ, Vector3d finalBasisX, Vector3d finalBasisY, Vector3d finalBasisZ)
    {
      var f = Identity;
      f.M00 = finalBasisX.X; f.M01 = finalBasisY.X; f.M02 = finalBasisZ.X;
      f.M10 = finalBasisX.Y; f.M11 = finalBasisY.Y; f.M12 = finalBasisZ.Y;
      f.M20 = finalBasisX.Z; f.M21 = finalBasisY.Z; f.M22 = finalBasisZ.Z;
      var i = Identity;
      i.M00 = initialBasisX.X; i.M01 = initialBasisY.X; i.M02 = initialBasisZ.X;
      i.M10 = initialBasisX.Y; i.M11 = initialBasisY.Y; i.M12 = initialBasisZ.Y;
      i.M20 = initialBasisX.Z; i.M21 = initialBasisY.Z; i.M22 = initialBasisZ.Z;
      return f.TryGetInverse(out var fi) ? fi * i : Identity;
    }

    /// <summary>The diagonal matrix: the value on the diagonal, zero elsewhere.</summary>
    public Transform(double diagonalValue) : this()
    {
      M00 = M11 = M22 = M33 = diagonalValue;
    }
  
    /// <summary>Moves what lies in plane0 onto plane1: a point's coordinates on plane0's axes become its coordinates on plane1's.</summary>
    public static Transform PlaneToPlane(Plane plane0, Plane plane1)
    {
      Vector3d[] from = { plane0.XAxis, plane0.YAxis, plane0.ZAxis }, to = { plane1.XAxis, plane1.YAxis, plane1.ZAxis };
      var xform = Identity;
      for (int r = 0; r < 3; r++)
      {
        double shift = new[] { plane1.Origin.X, plane1.Origin.Y, plane1.Origin.Z }[r];
        for (int c = 0; c < 3; c++)
        {
          double m = 0;
          for (int i = 0; i < 3; i++)
            m += new[] { to[i].X, to[i].Y, to[i].Z }[r] * new[] { from[i].X, from[i].Y, from[i].Z }[c];
          xform[r, c] = m;
          shift -= m * new[] { plane0.Origin.X, plane0.Origin.Y, plane0.Origin.Z }[c];
        }
        xform[r, 3] = shift;
      }
      return xform;
    }
  
    /// <summary>Scales by x, y and z factors along the plane's axes, about its origin.</summary>
    public static Transform Scale(Plane plane, double xScaleFactor, double yScaleFactor, double zScaleFactor) =>
      ChangeBasis(plane, Plane.WorldXY) * Scale3(xScaleFactor, yScaleFactor, zScaleFactor) * ChangeBasis(Plane.WorldXY, plane);

    static Transform Scale3(double x, double y, double z)
    {
      var xform = Identity;
      xform.M00 = x; xform.M11 = y; xform.M22 = z;
      return xform;
    }
  }
}
