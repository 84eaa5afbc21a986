// Stand-in for the host SDK's sphere value.
namespace Rhino.Geometry
{
  public struct Sphere
  {
    public Point3d Center;
    public double Radius;

    Plane m_axes;

    public Sphere(Point3d center, double radius) { Center = center; Radius = radius; m_axes = Plane.WorldXY; }

    /// <summary>The sphere about the plane's origin, its equator in the plane.</summary>
    public Sphere(Plane equatorialPlane, double radius) { Center = equatorialPlane.Origin; Radius = radius; m_axes = equatorialPlane; }

    /// <summary>The plane through the centre that holds the equator (world XY axes unless set).</summary>
    public Plane EquitorialPlane
    {
      get
      {
        var plane = m_axes.IsValid ? m_axes : Plane.WorldXY;
        plane.Origin = Center;
        return plane;
      }
      set
      {
        m_axes = value;
        Center = value.Origin;
      }
    }

    public bool IsValid => Center.IsValid && RhinoMath.IsValidDouble(Radius) && Radius > 0;

    /// <summary>The point of the sphere's surface nearest testPoint; unset at the centre, where every point is as near.</summary>
    public Point3d ClosestPoint(Point3d testPoint)
    {
      var d = testPoint - Center;
      return d.Unitize() ? Center + d * Radius : Point3d.Unset;
    }

    /// <summary>The sphere's exact rational form: a surface that knows the sphere it represents.</summary>
    public NurbsSurface ToNurbsSurface() => IsValid ? new NurbsSurface(this) : null;

    /// <summary>
    /// The least-squares sphere x² + y² + z² + Dx + Ey + Fz + G = 0 through the points; not valid when fewer
    /// than four points or points on one line leave it open. Points on one plane leave one direction open: of
    /// the spheres through their least-squares circle it is the smallest.
    /// </summary>
    public static Sphere FitSphereToPoints(System.Collections.Generic.IEnumerable<Point3d> points)
    {
      var list = new System.Collections.Generic.List<Point3d>(points);
      var unset = new Sphere(Point3d.Unset, RhinoMath.UnsetValue);
      if (list.Count < 4)
        return unset;
      // Centred on the mean, so the normal equations stay well conditioned far from the origin.
      var c = Point3d.Origin;
      foreach (var p in list)
        c += p;
      c /= list.Count;
      var a = new double[4, 5];
      double scale = 0;
      foreach (var p in list)
      {
        double x = p.X - c.X, y = p.Y - c.Y, z = p.Z - c.Z;
        double[] row = { x, y, z, 1, -(x * x + y * y + z * z) };
        for (int i = 0; i < 4; i++)
          for (int j = 0; j < 5; j++)
            a[i, j] += row[i] * row[j];
        scale = System.Math.Max(scale, x * x + y * y + z * z);
      }
      var solution = new double[4];
      var rowOf = new[] { -1, -1, -1, -1 };
      int rank = 0;
      for (int col = 0; col < 4; col++)
      {
        int pivot = rank;
        for (int r = rank + 1; r < 4; r++)
          if (System.Math.Abs(a[r, col]) > System.Math.Abs(a[pivot, col]))
            pivot = r;
        if (System.Math.Abs(a[pivot, col]) <= 1e-12 * System.Math.Max(1.0, scale * scale) * list.Count)
          continue;
        for (int j = 0; j < 5; j++)
        {
          var t = a[rank, j]; a[rank, j] = a[pivot, j]; a[pivot, j] = t;
        }
        for (int r = 0; r < 4; r++)
        {
          if (r == rank)
            continue;
          var f = a[r, col] / a[rank, col];
          for (int j = col; j < 5; j++)
            a[r, j] -= f * a[rank, j];
        }
        rowOf[col] = rank++;
      }
      if (rank < 3)
        return unset;
      for (int col = 0; col < 4; col++)
        solution[col] = rowOf[col] < 0 ? 0 : a[rowOf[col], 4] / a[rowOf[col], col];
      double d = solution[0], e = solution[1], g = solution[2], h = solution[3];
      var center = new Point3d(-d / 2, -e / 2, -g / 2);
      var r2 = (d * d + e * e + g * g) / 4 - h;
      if (rank == 3 && Plane.FitPlaneToPoints(list, out var plane) != PlaneFitResult.Failure)
      {
        // Of the spheres through the points' circle, the smallest: centred in their plane.
        var foot = plane.ClosestPoint(center + (Vector3d)c) - (Vector3d)c;
        r2 -= center.DistanceTo(foot) * center.DistanceTo(foot);
        center = foot;
      }
      if (!(r2 > 0))
        return unset;
      return new Sphere(center + (Vector3d)c, System.Math.Sqrt(r2));
    }
  }
}
