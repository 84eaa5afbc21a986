// Stand-in for the node editor's 3-D Voronoi cell: a site and the convex polyhedron around it, cut from a box by bisecting planes.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Geometry.Voronoi
{
  public class Cell3
  {
    private readonly Point3d m_site;
    private readonly List<bool> m_from_box = new List<bool>();

    public Cell3(Point3d site, Box box)
    {
      m_site = site;
      Facets = new List<Polyline>();
      int[][] sides =
      {
        new[] { 0, 2, 6, 4 }, new[] { 1, 5, 7, 3 }, // x = 0, x = 1
        new[] { 0, 4, 5, 1 }, new[] { 2, 3, 7, 6 }, // y = 0, y = 1
        new[] { 0, 1, 3, 2 }, new[] { 4, 6, 7, 5 }, // z = 0, z = 1
      };
      var corners = new Point3d[8];
      for (int k = 0; k < 8; k++)
        corners[k] = box.PointAt(k & 1, (k >> 1) & 1, (k >> 2) & 1);
      foreach (int[] side in sides)
      {
        Facets.Add(new Polyline(side.Select(k => corners[k])));
        m_from_box.Add(true);
      }
    }

    /// <summary>The faces of the cell, each an outline of its corners.</summary>
    public List<Polyline> Facets { get; }

    /// <summary>How many of the faces are (parts of) the box's sides.</summary>
    public int BoundaryCount => m_from_box.Count(b => b);

    /// <summary>Cuts the cell by the bisecting plane of the site and each of the points, keeping the site's side.</summary>
    public void Slice(IEnumerable<Point3d> points)
    {
      foreach (Point3d p in points)
      {
        Vector3d normal = p - m_site;
        if (normal.IsZero)
          continue;
        Point3d mid = m_site + normal * 0.5;
        normal.Unitize();
        Cut(mid, normal);
        if (Facets.Count == 0)
          return;
      }
    }

    /// <summary>Keeps the part of the cell where (x - origin) . normal is at most 0.</summary>
    private void Cut(Point3d origin, Vector3d normal)
    {
      const double tolerance = 1e-10;
      var cut = new List<Point3d>();
      for (int f = Facets.Count - 1; f >= 0; f--)
      {
        Polyline facet = Facets[f];
        var kept = new Polyline();
        for (int i = 0; i < facet.Count; i++)
        {
          Point3d a = facet[i], b = facet[(i + 1) % facet.Count];
          double da = (a - origin) * normal, db = (b - origin) * normal;
          if (da <= tolerance)
            kept.Add(a);
          if (Math.Abs(da) <= tolerance)
            cut.Add(a);
          if ((da < -tolerance && db > tolerance) || (da > tolerance && db < -tolerance))
          {
            Point3d x = a + (b - a) * (da / (da - db));
            kept.Add(x);
            cut.Add(x);
          }
        }
        if (kept.Count < 3)
        {
          Facets.RemoveAt(f);
          m_from_box.RemoveAt(f);
        }
        else
        {
          Facets[f] = kept;
        }
      }

      // The new face: the cut points, without repeats, in order around their centre.
      var unique = new List<Point3d>();
      foreach (Point3d p in cut)
        if (!unique.Any(q => q.DistanceTo(p) <= 1e-9))
          unique.Add(p);
      if (unique.Count < 3)
        return;
      Point3d centre = Point3d.Origin;
      foreach (Point3d p in unique)
        centre += p;
      centre /= unique.Count;
      var frame = new Plane(centre, normal);
      unique.Sort((p, q) => Angle(frame, p).CompareTo(Angle(frame, q)));
      Facets.Add(new Polyline(unique));
      m_from_box.Add(false);
    }

    private static double Angle(Plane frame, Point3d p)
    {
      Vector3d v = p - frame.Origin;
      return Math.Atan2(v * frame.YAxis, v * frame.XAxis);
    }

    /// <summary>Making a brep is the modelling kernel's work: the stand-in answers as a failed call.</summary>
    public Brep ToBrep() => null;
  }
}
