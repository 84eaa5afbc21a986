// Stand-in for the host SDK's grip: a control point shown on an object while its grips are on. This host shows no
// grips (turning them on keeps nothing), so the document holds none; a grip keeps where it was and where it is moved.
using System;
using Rhino.Geometry;

namespace Rhino.DocObjects
{
  public class GripObject : RhinoObject
  {
    internal GripObject(Geometry.GeometryBase geometry, ObjectAttributes attributes) : base(geometry, attributes)
    {
      OriginalLocation = CurrentLocation = (geometry as Geometry.Point)?.Location ?? Point3d.Unset;
    }

    public Guid OwnerId { get; internal set; }

    /// <summary>The object the grip belongs to, in its document.</summary>
    public RhinoObject Owner => Document?.Objects.FindId(OwnerId);

    public int Index { get; internal set; }

    public GripType GetGripType() => GripType.None;

    /// <summary>Where the grip was when the grips were turned on.</summary>
    public Point3d OriginalLocation { get; }

    public Point3d CurrentLocation { get; private set; }

    public void Move(Point3d newLocation) => CurrentLocation = newLocation;

    /// <summary>Moves the grip by the vector from where it is.</summary>
    public void Move(Vector3d delta) => CurrentLocation += delta;

    /// <summary>The grip's u, v and normal directions are its owner's surface frame, which only the kernel evaluates: false.</summary>
    public bool GetGripDirections(out Vector3d u, out Vector3d v, out Vector3d normal)
    {
      u = v = normal = Vector3d.Unset;
      return false;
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

    /// <summary>The grip that many steps away in the owner's grip grid: none here (no grid of grips is kept).</summary>
    public GripObject NeighborGrip(int directionR, int directionS, int directionT, bool wrap) => null;
  }
}
