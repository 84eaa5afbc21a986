using System;
using System.Collections.Generic;
using Grasshopper.Kernel.Geometry;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace TriangulationComponents
{
  /// <summary>
  /// Maps points into the local coordinates of a plane for the node solvers. A valid plane is used
  /// as given; an unset one is replaced by the best-fit plane of the points. The transforms map world
  /// to plane coordinates and back. Null points keep their slot as null nodes, so node i is point i
  /// and every node's tag is its point index.
  /// </summary>
  public static class TwoDUtil
  {
    /// <summary>
    /// Why the last mapping failed.
    /// </summary>
    public static string LastError { get; private set; }

    public static bool MapPointsToPlane(List<GH_Point> points, ref Plane plane, ref Transform toPlane, ref Transform toWorld, ref Node2List nodes)
    {
      List<Point3d> local;
      if (!MapPoints(ToPoints(points), ref plane, ref toPlane, ref toWorld, out local))
      {
        return false;
      }
      nodes = new Node2List();
      for (int i = 0; i < local.Count; i++)
      {
        nodes.Append(local[i].IsValid ? new Node2(local[i].X, local[i].Y) { tag = i } : null);
      }
      return true;
    }

    public static bool MapPointsToPlane(List<GH_Point> points, ref Plane plane, ref Transform toPlane, ref Transform toWorld, ref Node3List nodes)
    {
      List<Point3d> local;
      if (!MapPoints(ToPoints(points), ref plane, ref toPlane, ref toWorld, out local))
      {
        return false;
      }
      nodes = new Node3List();
      for (int i = 0; i < local.Count; i++)
      {
        nodes.Append(local[i].IsValid ? new Node3(local[i].X, local[i].Y, local[i].Z) { tag = i } : null);
      }
      return true;
    }

    public static bool MapPointsToPlane(List<Point3d> points, ref Plane plane, ref Transform toPlane, ref Transform toWorld, ref Node2List nodes)
    {
      return MapPointsToPlane(ToGoo(points), ref plane, ref toPlane, ref toWorld, ref nodes);
    }

    public static bool MapPointsToPlane(List<Point3d> points, ref Plane plane, ref Transform toPlane, ref Transform toWorld, ref Node3List nodes)
    {
      return MapPointsToPlane(ToGoo(points), ref plane, ref toPlane, ref toWorld, ref nodes);
    }

    private static List<Point3d> ToPoints(List<GH_Point> points)
    {
      if (points == null)
      {
        return null;
      }
      List<Point3d> rc = new List<Point3d>(points.Count);
      foreach (GH_Point p in points)
      {
        rc.Add(p == null ? Point3d.Unset : p.Value);
      }
      return rc;
    }

    private static List<GH_Point> ToGoo(List<Point3d> points)
    {
      if (points == null)
      {
        return null;
      }
      List<GH_Point> rc = new List<GH_Point>(points.Count);
      foreach (Point3d p in points)
      {
        rc.Add(p.IsValid ? new GH_Point(p) : null);
      }
      return rc;
    }

    /// <summary>
    /// Finds the plane (when unset), the two transforms and the plane coordinates of every point;
    /// unset points map to unset points.
    /// </summary>
    private static bool MapPoints(List<Point3d> points, ref Plane plane, ref Transform toPlane, ref Transform toWorld, out List<Point3d> local)
    {
      local = null;
      LastError = null;
      List<Point3d> valid = new List<Point3d>();
      if (points != null)
      {
        foreach (Point3d p in points)
        {
          if (p.IsValid)
          {
            valid.Add(p);
          }
        }
      }
      if (valid.Count == 0)
      {
        LastError = "No valid points to map onto a plane";
        return false;
      }
      if (!plane.IsValid && !FitPlane(valid, out plane))
      {
        return false;
      }

      toPlane = Transform.ChangeBasis(Plane.WorldXY, plane);
      toWorld = Transform.ChangeBasis(plane, Plane.WorldXY);
      local = new List<Point3d>(points.Count);
      foreach (Point3d p in points)
      {
        local.Add(p.IsValid ? toPlane * p : Point3d.Unset);
      }
      return true;
    }

    /// <summary>
    /// Least-squares plane through the centroid: its normal is the direction of least spread. Points
    /// on a line take the plane through that line closest to horizontal; coincident points have no
    /// plane. Normals point up (or along +Y, +X when horizontal) so the result does not flip.
    /// </summary>
    private static bool FitPlane(List<Point3d> points, out Plane plane)
    {
      plane = Plane.Unset;
      Point3d c = Point3d.Origin;
      foreach (Point3d p in points)
      {
        c += p;
      }
      c /= points.Count;

      double[,] m = new double[3, 3];
      foreach (Point3d p in points)
      {
        double[] d = { p.X - c.X, p.Y - c.Y, p.Z - c.Z };
        for (int r = 0; r < 3; r++)
        {
          for (int k = 0; k < 3; k++)
          {
            m[r, k] += d[r] * d[k];
          }
        }
      }

      double[] values;
      Vector3d[] vectors;
      Eigen(m, out values, out vectors);
      // values are in ascending order
      double spread = Math.Sqrt(Math.Max(values[2], 0.0));
      if (spread < 1e-9)
      {
        LastError = "The points are coincident; no best-fit plane can be found. Supply a plane";
        return false;
      }

      Vector3d normal;
      if (Math.Sqrt(Math.Max(values[1], 0.0)) < 1e-9 * Math.Max(1.0, spread))
      {
        Vector3d dir = vectors[2];
        normal = Vector3d.ZAxis - (Vector3d.ZAxis * dir) * dir;
        if (normal.Length < 1e-6)
        {
          normal = Vector3d.XAxis - (Vector3d.XAxis * dir) * dir;
        }
      }
      else
      {
        normal = vectors[0];
      }
      normal.Unitize();
      if (normal.Z < -1e-12 || (Math.Abs(normal.Z) <= 1e-12 && (normal.Y < -1e-12 || (Math.Abs(normal.Y) <= 1e-12 && normal.X < 0))))
      {
        normal = -normal;
      }
      plane = new Plane(c, normal);
      return true;
    }

    /// <summary>
    /// Eigenvalues (ascending) and unit eigenvectors of a symmetric 3x3 matrix, by Jacobi rotations.
    /// </summary>
    private static void Eigen(double[,] a, out double[] values, out Vector3d[] vectors)
    {
      double[,] v = { { 1, 0, 0 }, { 0, 1, 0 }, { 0, 0, 1 } };
      for (int sweep = 0; sweep < 50; sweep++)
      {
        double off = Math.Abs(a[0, 1]) + Math.Abs(a[0, 2]) + Math.Abs(a[1, 2]);
        if (off < 1e-30)
        {
          break;
        }
        for (int p = 0; p < 2; p++)
        {
          for (int q = p + 1; q < 3; q++)
          {
            if (a[p, q] == 0.0)
            {
              continue;
            }
            double theta = (a[q, q] - a[p, p]) / (2.0 * a[p, q]);
            double t = Math.Sign(theta) / (Math.Abs(theta) + Math.Sqrt(theta * theta + 1.0));
            if (theta == 0.0)
            {
              t = 1.0;
            }
            double cs = 1.0 / Math.Sqrt(t * t + 1.0);
            double sn = t * cs;
            for (int k = 0; k < 3; k++)
            {
              double akp = a[k, p], akq = a[k, q];
              a[k, p] = cs * akp - sn * akq;
              a[k, q] = sn * akp + cs * akq;
            }
            for (int k = 0; k < 3; k++)
            {
              double apk = a[p, k], aqk = a[q, k];
              a[p, k] = cs * apk - sn * aqk;
              a[q, k] = sn * apk + cs * aqk;
            }
            for (int k = 0; k < 3; k++)
            {
              double vkp = v[k, p], vkq = v[k, q];
              v[k, p] = cs * vkp - sn * vkq;
              v[k, q] = sn * vkp + cs * vkq;
            }
          }
        }
      }
      int[] order = { 0, 1, 2 };
      Array.Sort(new double[] { a[0, 0], a[1, 1], a[2, 2] }, order);
      values = new double[3];
      vectors = new Vector3d[3];
      for (int i = 0; i < 3; i++)
      {
        values[i] = a[order[i], order[i]];
        vectors[i] = new Vector3d(v[0, order[i]], v[1, order[i]], v[2, order[i]]);
      }
    }
  }
}
