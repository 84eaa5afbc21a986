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
    /// The cell limited to its radius: the parts of the outline within radius of the site, joined by arcs of the
    /// circle of that radius round the site where the outline lies further out (the whole circle where all of it
    /// does); closed, in the plane z = 0; null when the cell has fewer than three corners.
    /// </summary>
    public PolyCurve ToPolyCurve(double radius)
    {
      if (C.Count < 3 || !(radius > 0))
        return null;
      var centre = new Point3d(M.x, M.y, 0);
      var pieces = new List<Line>();
      for (int i = 0; i < C.Count; i++)
      {
        // |a + s d - centre|^2 = radius^2: the side's part inside the circle is s in [s0, s1] within [0, 1].
        var a = new Point3d(C[i].x, C[i].y, 0);
        var d = new Point3d(C[(i + 1) % C.Count].x, C[(i + 1) % C.Count].y, 0) - a;
        var f = a - centre;
        double qa = d * d, qb = 2 * (f * d), qc = f * f - radius * radius;
        var disc = qb * qb - 4 * qa * qc;
        if (qa == 0 || disc <= 0)
          continue;
        double s0 = Math.Max(0, (-qb - Math.Sqrt(disc)) / (2 * qa)), s1 = Math.Min(1, (-qb + Math.Sqrt(disc)) / (2 * qa));
        if (s1 > s0)
          pieces.Add(new Line(a + d * s0, a + d * s1));
      }
      var turn = Enumerable.Range(0, C.Count).Sum(i => C[i].x * C[(i + 1) % C.Count].y - C[(i + 1) % C.Count].x * C[i].y) < 0 ? -1 : 1;
      var rc = new PolyCurve();
      if (pieces.Count == 0)
        rc.Append(new ArcCurve(new Circle(centre, radius)));
      for (int i = 0; i < pieces.Count; i++)
      {
        rc.Append(pieces[i]);
        Point3d from = pieces[i].To, to = pieces[(i + 1) % pieces.Count].From;
        if (from.DistanceTo(to) <= Rhino.RhinoMath.ZeroTolerance * radius)
          continue;
        // Round the site the way the outline runs.
        double a0 = Math.Atan2(from.Y - centre.Y, from.X - centre.X), sweep = Math.Atan2(to.Y - centre.Y, to.X - centre.X) - a0;
        if (sweep * turn <= 0)
          sweep += turn * 2 * Math.PI;
        var mid = a0 + 0.5 * sweep;
        rc.Append(new Arc(from, centre + new Vector3d(radius * Math.Cos(mid), radius * Math.Sin(mid), 0), to));
      }
      return rc;
    }
  }
}
