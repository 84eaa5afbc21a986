// Stand-in for the host SDK's viewport projection: a camera (location, direction, up), parallel or perspective, and
// its frustum (left, right, bottom, top on the near plane; near and far distances along the camera direction).
using System.Linq;
using Rhino.Geometry;

namespace Rhino.DocObjects
{
  public class ViewportInfo
  {
    Point3d m_location = Point3d.Origin;
    Vector3d m_direction = -Vector3d.ZAxis, m_up = Vector3d.YAxis;
    double m_left, m_right, m_bottom, m_top, m_near, m_far;

    /// <summary>A parallel camera at the origin looking down, with no frustum yet (not valid until one is set).</summary>
    public ViewportInfo() { IsParallelProjection = true; }

    public ViewportInfo(ViewportInfo other)
    {
      IsParallelProjection = other.IsParallelProjection;
      m_location = other.m_location;
      m_direction = other.m_direction;
      m_up = other.m_up;
      m_left = other.m_left; m_right = other.m_right; m_bottom = other.m_bottom; m_top = other.m_top; m_near = other.m_near; m_far = other.m_far;
    }

    /// <summary>The viewport's projection: its camera and the part of the model its window shows, reaching as far behind the target as the camera stands in front of it.</summary>
    public ViewportInfo(Display.RhinoViewport rhinoViewport) : this()
    {
      if (rhinoViewport == null)
        return;
      m_location = rhinoViewport.CameraLocation;
      m_direction = rhinoViewport.CameraDirection;
      m_up = rhinoViewport.CameraUp;
      m_right = rhinoViewport.FrustumWidth / 2;
      m_left = -m_right;
      m_top = rhinoViewport.FrustumHeight / 2;
      m_bottom = -m_top;
      // The viewport's camera stands as far in front of its target as the window is wide.
      m_far = 2 * rhinoViewport.FrustumWidth;
    }

    public bool IsValid => GetCameraFrame(out _, out _, out _, out _) && m_left < m_right && m_bottom < m_top && m_near < m_far && (IsParallelProjection || m_near > 0);

    public bool IsParallelProjection { get; private set; }

    public bool IsPerspectiveProjection
    {
      get => !IsParallelProjection;
      set => IsParallelProjection = !value;
    }

    public bool ChangeToParallelProjection(bool symmetricFrustum)
    {
      IsParallelProjection = true;
      return true;
    }

    public Point3d CameraLocation => m_location;

    public Vector3d CameraUp => m_up;

    /// <summary>The point the camera looks at (the target distance along its direction); setting it keeps the camera where it is.</summary>
    public Point3d TargetPoint
    {
      get
      {
        var direction = m_direction;
        direction.Unitize();
        return m_location + direction * m_target_distance;
      }
      set
      {
        var distance = value.DistanceTo(m_location);
        if (distance > 0)
          m_target_distance = distance;
      }
    }

    double m_target_distance = 100;

    /// <summary>The distance from the camera to its target (along the direction: the same for both ways of asking here).</summary>
    public double TargetDistance(bool useFrustumCenterFallback) => m_target_distance;

    /// <summary>The lens length of a 35 mm camera with the same field of view (from the frustum's half-width at the near distance).</summary>
    public double Camera35mmLensLength
    {
      get => m_near > 0 && m_right > m_left ? 18.0 * m_near / ((m_right - m_left) / 2) : 50.0;
      set
      {
        if (value <= 0 || m_near <= 0)
          return;
        var aspect = m_right > m_left ? (m_top - m_bottom) / (m_right - m_left) : 1.0;
        m_right = 18.0 * m_near / value;
        m_left = -m_right;
        m_top = m_right * aspect;
        m_bottom = -m_top;
      }
    }

    public bool IsTwoPointPerspectiveProjection { get; private set; }

    /// <summary>Becomes a perspective projection with the target at that distance and the lens length.</summary>
    public bool ChangeToPerspectiveProjection(double targetDistance, bool symmetricFrustum, double lensLength)
    {
      IsParallelProjection = false;
      IsTwoPointPerspectiveProjection = false;
      if (targetDistance > 0)
        m_target_distance = targetDistance;
      if (m_near <= 0)
        m_near = m_target_distance / 100;
      if (m_far <= m_near)
        m_far = 2 * m_target_distance;
      Camera35mmLensLength = lensLength;
      return true;
    }

    /// <summary>A perspective whose vertical lines stay vertical: the camera's up is the given up.</summary>
    public bool ChangeToTwoPointPerspectiveProjection(double targetDistance, Vector3d up, double lensLength)
    {
      ChangeToPerspectiveProjection(targetDistance, true, lensLength);
      IsTwoPointPerspectiveProjection = true;
      return SetCameraUp(up);
    }

    /// <summary>The frustum (left, right, bottom, top on the near plane; near and far distances); false when it is not valid.</summary>
    public bool GetFrustum(out double left, out double right, out double bottom, out double top, out double nearDistance, out double farDistance)
    {
      left = m_left; right = m_right; bottom = m_bottom; top = m_top; nearDistance = m_near; farDistance = m_far;
      return IsValid;
    }

    /// <summary>A viewport info read from a native one is already its own copy here.</summary>
    public void ApplyConstCast() { }

    /// <summary>The angle (radians) the up direction is turned about the camera direction from the one that keeps world Z up.</summary>
    public static double CalculateCameraRotationAngle(Vector3d direction, Vector3d up)
    {
      var level = CalculateCameraUpDirection(Point3d.Origin, direction, 0);
      if (level.IsZero)
        return 0;
      var dir = direction;
      dir.Unitize();
      var side = Vector3d.CrossProduct(level, dir);
      return System.Math.Atan2(up * side, up * level);
    }

    /// <summary>The up direction of a camera looking in that direction, turned by the angle (radians) from the one that keeps world Z up.</summary>
    public static Vector3d CalculateCameraUpDirection(Point3d location, Vector3d direction, double angle)
    {
      var dir = direction;
      if (!dir.Unitize())
        return Vector3d.Zero;
      var level = Vector3d.ZAxis - dir * (Vector3d.ZAxis * dir);
      if (!level.Unitize())
      {
        level = Vector3d.YAxis - dir * (Vector3d.YAxis * dir);
        level.Unitize();
      }
      var side = Vector3d.CrossProduct(level, dir);
      return level * System.Math.Cos(angle) + side * System.Math.Sin(angle);
    }

    public Vector3d CameraDirection => m_direction;

    public bool SetCameraLocation(Point3d location)
    {
      if (!location.IsValid)
        return false;
      m_location = location;
      return true;
    }

    public bool SetCameraDirection(Vector3d direction)
    {
      if (direction.IsZero)
        return false;
      m_direction = direction;
      return true;
    }

    public bool SetCameraUp(Vector3d up)
    {
      if (up.IsZero)
        return false;
      m_up = up;
      return true;
    }

    /// <summary>False (and nothing set) unless left &lt; right, bottom &lt; top and near &lt; far.</summary>
    public bool SetFrustum(double left, double right, double bottom, double top, double nearDistance, double farDistance)
    {
      if (!(left < right && bottom < top && nearDistance < farDistance))
        return false;
      m_left = left; m_right = right; m_bottom = bottom; m_top = top; m_near = nearDistance; m_far = farDistance;
      return true;
    }

    /// <summary>The window's pixels the projection maps to: only whether they span an area matters here.</summary>
    public bool SetScreenPort(int left, int right, int bottom, int top, int near, int far)
    {
      if (left == right || bottom == top)
        return false;
      ScreenPort = System.Drawing.Rectangle.FromLTRB(System.Math.Min(left, right), System.Math.Min(bottom, top), System.Math.Max(left, right), System.Math.Max(bottom, top));
      return true;
    }

    /// <summary>The window's pixels the projection maps to.</summary>
    public System.Drawing.Rectangle ScreenPort { get; private set; }

    /// <summary>The camera's frame: Z points back against the direction, Y is the up direction made square to it; false when they are in line.</summary>
    public bool GetCameraFrame(out Point3d location, out Vector3d cameraX, out Vector3d cameraY, out Vector3d cameraZ)
    {
      location = m_location;
      cameraZ = -m_direction;
      var zOk = cameraZ.Unitize();
      cameraY = m_up - cameraZ * (m_up * cameraZ);
      var yOk = cameraY.Unitize();
      cameraX = Vector3d.CrossProduct(cameraY, cameraZ);
      return zOk && yOk;
    }

    public System.Guid Id { get; } = System.Guid.NewGuid();

    /// <summary>The width of the model the projection shows.</summary>
    internal double FrustumWidth => m_right - m_left;

    public Vector3d CameraZ
    {
      get
      {
        GetCameraFrame(out _, out _, out _, out var z);
        return z;
      }
    }

    /// <summary>Camera to world and world to camera; other pairs are not computed here and give a zero matrix.</summary>
    public Transform GetXform(CoordinateSystem sourceSystem, CoordinateSystem destinationSystem)
    {
      GetCameraFrame(out var location, out var x, out var y, out var z);
      var toWorld = Transform.Identity;
      toWorld.M00 = x.X; toWorld.M01 = y.X; toWorld.M02 = z.X; toWorld.M03 = location.X;
      toWorld.M10 = x.Y; toWorld.M11 = y.Y; toWorld.M12 = z.Y; toWorld.M13 = location.Y;
      toWorld.M20 = x.Z; toWorld.M21 = y.Z; toWorld.M22 = z.Z; toWorld.M23 = location.Z;
      if (sourceSystem == CoordinateSystem.Camera && destinationSystem == CoordinateSystem.World)
        return toWorld;
      if (sourceSystem == CoordinateSystem.World && destinationSystem == CoordinateSystem.Camera && toWorld.TryGetInverse(out var toCamera))
        return toCamera;
      return new Transform();
    }

    /// <summary>The near rectangle's corners: left-bottom, right-bottom, left-top, right-top.</summary>
    public Point3d[] GetNearPlaneCorners() => PlaneCorners(m_near);

    /// <summary>The far rectangle's corners (in perspective, the near rectangle widened with the distance).</summary>
    public Point3d[] GetFarPlaneCorners() => PlaneCorners(m_far);

    Point3d[] PlaneCorners(double distance)
    {
      GetCameraFrame(out var location, out var x, out var y, out var z);
      var scale = IsParallelProjection || m_near == 0 ? 1 : distance / m_near;
      return new[] { (m_left, m_bottom), (m_right, m_bottom), (m_left, m_top), (m_right, m_top) }
        .Select(c => location + x * (c.Item1 * scale) + y * (c.Item2 * scale) - z * distance).ToArray();
    }
  }
}
