// Stand-in for the node editor's 2-D Voronoi cell: a site node and the convex outline around it, counter-clockwise.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Geometry.Voronoi
{
  public class Cell2
  {
    /// <summary>The site.</summary>
    internal Node2 M;

    /// <summary>The corners of the cell.</summary>
    public List<Node2> C;

    public Cell2(Node2 site, IEnumerable<Node2> outline)
    {
      M = site;
      C = outline == null ? new List<Node2>() : outline.Where(n => n != null).Select(n => new Node2(n.x, n.y)).ToList();
    }

    /// <summary>Cuts the cell by the line, keeping the part on the site's side.</summary>
    public void Slice(Line2 line)
    {
      double keep = line.Side(M.x, M.y);
      if (keep == 0.0 || C.Count == 0)
        return;
      var rc = new List<Node2>();
      for (int i = 0; i < C.Count; i++)
      {
        Node2 a = C[i], b = C[(i + 1) % C.Count];
        double sa = line.Side(a.x, a.y) * keep, sb = line.Side(b.x, b.y) * keep;
        if (sa >= 0)
          rc.Add(a);
        if ((sa > 0 && sb < 0) || (sa < 0 && sb > 0))
        {
          double t = sa / (sa - sb);
          rc.Add(new Node2(a.x + t * (b.x - a.x), a.y + t * (b.y - a.y)));
        }
      }
      C = rc;
    }

    /// <summary>The outline, closed, in the plane z = 0; null when the cell has no corners.</summary>
    public Polyline ToPolyline()
    {
      if (C.Count == 0)
        return null;
      var rc = new Polyline(C.Select(n => new Point3d(n.x, n.y, 0)));
      rc.Add(rc[0]);
      return rc;
    }

    /// <summary>
    /// The outline with every corner rounded by an arc of the radius (smaller where the sides are too
    /// short to hold it), closed, in the plane z = 0; null when the cell has fewer than three corners.
    /// </summary>
    public PolyCurve ToPolyCurve(double radius)
    {
      if (C.Count < 3)
        return null;
      int n = C.Count;
      var starts = new Point3d[n];
      var ends = new Point3d[n];
      var arcs = new Arc?[n];
      for (int i = 0; i < n; i++)
      {
        var p = new Point3d(C[i].x, C[i].y, 0);
        var a = new Point3d(C[(i + n - 1) % n].x, C[(i + n - 1) % n].y, 0);
        var b = new Point3d(C[(i + 1) % n].x, C[(i + 1) % n].y, 0);
        Vector3d u = a - p, w = b - p;
        double lu = u.Length, lw = w.Length;
        starts[i] = ends[i] = p;
        if (radius <= 0 || lu == 0 || lw == 0)
          continue;
        u /= lu;
        w /= lw;
        double half = 0.5 * Math.Acos(Math.Max(-1.0, Math.Min(1.0, u * w)));
        if (half <= 0 || half >= 0.5 * Math.PI - 1e-12)
          continue;
        // The arc touches both sides at distance d from the corner; no more than half of either side.
        double d = Math.Min(radius / Math.Tan(half), 0.5 * Math.Min(lu, lw));
        double r = d * Math.Tan(half);
        var bisector = u + w;
        bisector.Unitize();
        starts[i] = p + u * d;
        ends[i] = p + w * d;
        arcs[i] = new Arc(starts[i], p + bisector * (r / Math.Sin(half) - r), ends[i]);
      }
      var rc = new PolyCurve();
      for (int i = 0; i < n; i++)
      {
        if (arcs[i].HasValue && arcs[i].Value.IsValid)
          rc.Append(new ArcCurve(arcs[i].Value));
        int j = (i + 1) % n;
        if (ends[i].DistanceTo(starts[j]) > 0)
          rc.Append(new LineCurve(ends[i], starts[j]));
      }
      return rc;
    }
  }
}
