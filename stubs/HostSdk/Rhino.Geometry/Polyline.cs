// Stand-in for the host SDK's polyline value: a list of points joined by straight segments.
using System.Collections.Generic;
using Rhino.Collections;

namespace Rhino.Geometry
{
  public class Polyline : Point3dList
  {
    public Polyline() { }

    public Polyline(IEnumerable<Point3d> points) : base(points) { }

    public int SegmentCount => System.Math.Max(Count - 1, 0);

    public bool IsClosed => Count > 2 && this[0].DistanceTo(this[Count - 1]) <= RhinoMath.ZeroTolerance;

    public double Length
    {
      get
      {
        double length = 0;
        for (int i = 1; i < Count; i++)
          length += this[i - 1].DistanceTo(this[i]);
        return length;
      }
    }

    /// <summary>The point at a parameter: segment i runs from i to i + 1.</summary>
    public Point3d PointAt(double t)
    {
      if (Count == 0)
        return Point3d.Unset;
      var i = System.Math.Max(0, System.Math.Min(SegmentCount - 1, (int)System.Math.Floor(t)));
      return Count == 1 ? this[0] : new Line(this[i], this[i + 1]).PointAt(t - i);
    }

    public Polyline(int initialCapacity) : base(initialCapacity) { }

    public Line[] GetSegments()
    {
      var segments = new Line[SegmentCount];
      for (int i = 0; i < segments.Length; i++)
        segments[i] = SegmentAt(i);
      return segments;
    }

    public Point3d First => this[0];

    public Point3d Last => this[Count - 1];

    /// <summary>Moves each inner vertex (every vertex of a closed polyline) by amount towards the middle of its neighbours.</summary>
    public bool Smooth(double amount)
    {
      if (Count < 3)
        return false;
      var closed = IsClosed;
      var old = ToArray();
      int n = closed ? Count - 1 : Count;
      for (int i = 0; i < n; i++)
      {
        if (!closed && (i == 0 || i == n - 1))
          continue;
        Point3d prev = old[(i - 1 + n) % n], next = old[(i + 1) % n];
        this[i] = old[i] + ((new Vector3d(prev) + new Vector3d(next)) * 0.5 - new Vector3d(old[i])) * amount;
      }
      if (closed)
        this[Count - 1] = this[0];
      return true;
    }

    public void Transform(Transform xform)
    {
      for (int i = 0; i < Count; i++)
        this[i] = xform * this[i];
    }

    /// <summary>Removes points that make segments shorter than the distance (keeping the ends); how many went.</summary>
    public int DeleteShortSegments(double tolerance)
    {
      int removed = 0;
      for (int i = 1; i < Count && Count > 2; )
      {
        if (this[i - 1].DistanceTo(this[i]) < tolerance)
        {
          RemoveAt(i == Count - 1 ? i - 1 : i);
          removed++;
        }
        else
          i++;
      }
      return removed;
    }

    /// <summary>Merges the ends of segments shorter than the tolerance; how many went.</summary>
    public int CollapseShortSegments(double tolerance) => DeleteShortSegments(tolerance);

    public Line SegmentAt(int index) => index < 0 || index >= SegmentCount ? Line.Unset : new Line(this[index], this[index + 1]);
  
    /// <summary>Removes, one at a time, the inner vertex (any vertex of a closed polyline) that lies nearest the line through its neighbours while that distance is within tolerance; returns how many went.</summary>
    public int ReduceSegments(double tolerance)
    {
      bool closed = IsClosed;
      int removed = 0;
      while (Count > (closed ? 4 : 2))
      {
        int n = closed ? Count - 1 : Count, best = -1;
        double bestDistance = tolerance;
        for (int i = closed ? 0 : 1; i < (closed ? n : n - 1); i++)
        {
          var a = this[(i - 1 + n) % n];
          var d = new Line(a, this[(i + 1) % n]).DistanceTo(this[i], false);
          if (d <= bestDistance)
          {
            bestDistance = d;
            best = i;
          }
        }
        if (best < 0)
          break;
        RemoveAt(best);
        if (closed && best == 0)
          this[Count - 1] = this[0];
        removed++;
      }
      return removed;
    }
  }
}
