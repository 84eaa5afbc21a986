// Stand-in for the host SDK's grip: a control point shown on an object while its grips are on (a point's location, a
// line's ends, a polyline's corners, a NURBS curve's control points, in order); it keeps where it was and where it is
// moved, and the object takes the moves when the document updates it from its grips.
using System;
using System.Linq;
using Rhino.Geometry;

namespace Rhino.DocObjects
{
  public class GripObject : RhinoObject
  {
    internal GripObject(RhinoObject owner, int index, Point3d location) : base(new Geometry.Point(location), null)
    {
      OwnerId = owner.Id;
      Document = owner.Document;
      Index = index;
      OriginalLocation = CurrentLocation = location;
    }

    /// <summary>The control points of the geometry, where this host holds them (a point, line, polyline or NURBS curve); else null.</summary>
    static Point3d[] AllControlPoints(GeometryBase geometry) =>
      geometry is Geometry.Point point ? new[] { point.Location } : geometry is LineCurve line ? new[] { line.Line.From, line.Line.To }
      : geometry is PolylineCurve polyline ? polyline.ToPolyline().ToArray() : (geometry as NurbsCurve)?.Points.Select(p => p.Location).ToArray();

    /// <summary>The control points that have grips: a closed curve's start and end are one.</summary>
    internal static Point3d[] ControlPoints(GeometryBase geometry)
    {
      var points = AllControlPoints(geometry);
      return points?.Length > 2 && points[0].DistanceTo(points[points.Length - 1]) <= RhinoMath.ZeroTolerance ? points.Take(points.Length - 1).ToArray() : points;
    }

    /// <summary>The geometry with its control points at the points (a closed curve's end where its start is).</summary>
    internal static GeometryBase WithControlPoints(GeometryBase geometry, Point3d[] points)
    {
      if (AllControlPoints(geometry).Length > points.Length)
        points = points.Concat(new[] { points[0] }).ToArray();
      if (geometry is NurbsCurve nurbs)
      {
        var copy = (NurbsCurve)nurbs.Duplicate();
        for (int i = 0; i < points.Length; i++)
          copy.Points.SetPoint(i, points[i]);
        return copy;
      }
      return geometry is Geometry.Point ? new Geometry.Point(points[0]) : geometry is LineCurve ? new LineCurve(points[0], points[1])
        : (GeometryBase)new PolylineCurve(points);
    }

    public Guid OwnerId { get; internal set; }

    /// <summary>The object the grip belongs to, in its document.</summary>
    public RhinoObject Owner => Document?.Objects.FindId(OwnerId);

    public int Index { get; internal set; }

    public GripType GetGripType() => GripType.None;

    /// <summary>Where the grip was when the grips were turned on (or its owner last took its move).</summary>
    public Point3d OriginalLocation { get; private set; }

    public Point3d CurrentLocation { get; private set; }

    public void Move(Point3d newLocation) => CurrentLocation = newLocation;

    /// <summary>Moves the grip by the vector from where it is.</summary>
    public void Move(Vector3d delta) => CurrentLocation += delta;

    /// <summary>The owner took the move: the grip is where it now is.</summary>
    internal void Settle(Point3d location) => OriginalLocation = CurrentLocation = location;

    /// <summary>
    /// The grip's frame: on a curve u along the control polygon through it (from its neighbour before to the one after),
    /// the normal that of the plane the polygon spans (where it is straight the world's Z, or Y along Z) and v the normal
    /// across u; a point's grip has the world's axes.
    /// </summary>
    public bool GetGripDirections(out Vector3d u, out Vector3d v, out Vector3d normal)
    {
      u = Vector3d.XAxis;
      v = Vector3d.YAxis;
      normal = Vector3d.ZAxis;
      var points = Owner?.GetGrips().Select(g => g.OriginalLocation).ToArray() ?? new Point3d[0];
      if (points.Length < 2)
        return points.Length == 1;
      u = points[Math.Min(Index + 1, points.Length - 1)] - points[Math.Max(Index - 1, 0)];
      u.Unitize();
      var n = Vector3d.Zero;
      for (int i = 1; i + 1 < points.Length; i++)
        n += Vector3d.CrossProduct(points[i] - points[0], points[i + 1] - points[0]);
      if (n.Unitize())
        normal = n;
      else if (u.IsParallelTo(normal) != 0)
        normal = Vector3d.YAxis;
      v = Vector3d.CrossProduct(normal, u);
      return true;
    }

    /// <summary>Where the grip sits on its owner's surface: the kernel's (false).</summary>
    public bool GetSurfaceParameters(out double u, out double v)
    {
      u = v = RhinoMath.UnsetValue;
      return false;
    }

    /// <summary>Where the grip sits on its owner's curve: the kernel's (false).</summary>
    public bool GetCurveParameters(out double t)
    {
      t = RhinoMath.UnsetValue;
      return false;
    }

    /// <summary>Where the grip sits in its owner's cage: the kernel's (false).</summary>
    public bool GetCageParameters(out double u, out double v, out double w)
    {
      u = v = w = RhinoMath.UnsetValue;
      return false;
    }

    /// <summary>The grip that many steps away along its owner's control points (a curve's grips are a row: only the first step counts); null past the ends.</summary>
    public GripObject NeighborGrip(int directionR, int directionS, int directionT, bool wrap)
    {
      var grips = Owner?.GetGrips() ?? new GripObject[0];
      var index = Index + directionR;
      return directionS == 0 && directionT == 0 && index >= 0 && index < grips.Length ? grips[index] : null;
    }
  }
}
