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
    public bool SetScreenPort(int left, int right, int bottom, int top, int near, int far) => left != right && bottom != top;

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
