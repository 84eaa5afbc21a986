// Stand-in for the host SDK's viewport: a parallel projection along the camera's axes (a plan view), the window's
// size in pixels, and zoom to the extents of the document's objects; its construction plane is the world's XY plane.
using System;
using System.Collections.Generic;
using System.Drawing;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Rhino.Display
{
  public class RhinoViewport
  {
    Geometry.Plane m_plane = Geometry.Plane.WorldXY;

    public Geometry.Plane ConstructionPlane() => m_plane;

    string m_plane_name = "";

    /// <summary>The construction plane with its name.</summary>
    public ConstructionPlane GetConstructionPlane() => new ConstructionPlane { Plane = m_plane, Name = m_plane_name };

    public void SetConstructionPlane(ConstructionPlane cplane)
    {
      m_plane = cplane.Plane;
      m_plane_name = cplane.Name ?? "";
    }

    public Guid Id { get; } = Guid.NewGuid();

    /// <summary>The viewport's name: its view's title.</summary>
    public string Name { get; internal set; } = "";

    public bool IsPerspectiveProjection => !IsParallelProjection;

    /// <summary>Whether the camera's frame is valid (its axes are set).</summary>
    public bool IsValidCamera => CameraDirection.IsValid && CameraDirection.Length > 0;

    /// <summary>Whether the view's frustum is valid: a window of some size.</summary>
    public bool IsValidFrustum => Size.Width > 0 && Size.Height > 0;

    /// <summary>Looks as the viewport information's camera does (its frame; the view keeps its width).</summary>
    public bool SetViewProjection(ViewportInfo projection, bool updateTargetLocation)
    {
      if (projection == null || !projection.GetCameraFrame(out var location, out var x, out var y, out var z))
        return false;
      m_x = x;
      m_y = y;
      m_z = z;
      m_target = location - z * m_width;
      return true;
    }

    /// <summary>The corners of the window's rectangle at the near plane: left-bottom, right-bottom, left-top, right-top.</summary>
    public Point3d[] GetNearRect()
    {
      var center = CameraLocation;
      var x = m_x * (m_width / 2);
      var y = m_y * (Height / 2);
      return new[] { center - x - y, center + x - y, center - x + y, center + x + y };
    }

    /// <summary>The document whose objects ZoomExtents fits.</summary>
    internal RhinoDoc Document { get; set; }

    Size m_size = new Size(1000, 1000);
    Point3d m_target = Point3d.Origin;
    Vector3d m_x = Vector3d.XAxis, m_y = Vector3d.YAxis, m_z = Vector3d.ZAxis;
    /// <summary>The model width the window shows; its height follows from the window's shape.</summary>
    double m_width = 100;

    /// <summary>A top view of the world origin.</summary>
    public RhinoViewport() { }

    /// <summary>A copy of the viewport (of the same view).</summary>
    public RhinoViewport(RhinoViewport other)
    {
      Document = other.Document;
      ParentView = other.ParentView;
      m_plane = other.m_plane;
      m_plane_name = other.m_plane_name;
      m_size = other.m_size;
      m_target = other.m_target;
      m_x = other.m_x;
      m_y = other.m_y;
      m_z = other.m_z;
      m_width = other.m_width;
    }

    /// <summary>The window's rectangle in pixels, from its top left corner.</summary>
    public Rectangle Bounds => new Rectangle(System.Drawing.Point.Empty, m_size);

    public Size Size
    {
      get => m_size;
      set => m_size = value;
    }

    /// <summary>The stand-in's views are parallel projections.</summary>
    public bool IsParallelProjection => true;

    /// <summary>The camera looks down the view's Z axis.</summary>
    public Vector3d CameraDirection => -m_z;

    /// <summary>The camera's Z axis (from the target towards the camera).</summary>
    public Vector3d CameraZ => m_z;

    /// <summary>The camera stands on the view's Z axis, as far above the target as the window is wide.</summary>
    public Point3d CameraLocation => m_target + m_z * m_width;

    /// <summary>The view's up direction.</summary>
    internal Vector3d CameraUp => m_y;

    /// <summary>The model width and height the window shows.</summary>
    internal double FrustumWidth => m_width;

    /// <summary>Pixels per model unit at the point: the same everywhere in this parallel projection (the window's width over the view's).</summary>
    public bool GetWorldToScreenScale(Point3d pointInFrustum, out double pixelsPerUnit)
    {
      pixelsPerUnit = m_size.Width > 0 && m_width > 0 ? m_size.Width / m_width : 0;
      return pixelsPerUnit > 0;
    }

    internal double FrustumHeight => Height;

    /// <summary>The model height the window shows.</summary>
    double Height => m_size.Width > 0 ? m_width * m_size.Height / m_size.Width : m_width;

    /// <summary>Looks square onto the plane of xaxis and yaxis, at origin.</summary>
    public bool SetToPlanView(Point3d planeOrigin, Vector3d planeXaxis, Vector3d planeYaxis, bool setConstructionPlane)
    {
      var plane = new Plane(planeOrigin, planeXaxis, planeYaxis);
      if (plane.ZAxis.IsZero)
        return false;
      m_target = planeOrigin;
      m_x = plane.XAxis;
      m_y = plane.YAxis;
      m_z = plane.ZAxis;
      return true;
    }

    /// <summary>Shows all of the document's visible objects, with a twentieth of the window to spare at each side; false when there are none.</summary>
    public bool ZoomExtents()
    {
      double u0 = double.MaxValue, v0 = double.MaxValue, u1 = double.MinValue, v1 = double.MinValue;
      foreach (var obj in (IEnumerable<RhinoObject>)Document?.Objects ?? new RhinoObject[0])
        if (obj.Visible && Document.Layers.FindIndex(obj.Attributes.LayerIndex)?.IsVisible != false)
          foreach (var p in ModelPoints(obj.Geometry))
          {
            var d = p - Point3d.Origin;
            u0 = Math.Min(u0, d * m_x); u1 = Math.Max(u1, d * m_x);
            v0 = Math.Min(v0, d * m_y); v1 = Math.Max(v1, d * m_y);
          }
      if (u0 > u1)
        return false;
      var center = (u0 + u1) / 2 * m_x + (v0 + v1) / 2 * m_y;
      var depth = (m_target - Point3d.Origin) * m_z;
      m_target = Point3d.Origin + center + depth * m_z;
      var aspect = m_size.Width > 0 && m_size.Height > 0 ? (double)m_size.Width / m_size.Height : 1;
      var width = Math.Max(u1 - u0, (v1 - v0) * aspect);
      if (width > 0)
        m_width = width * 1.1;
      return true;
    }

    /// <summary>A model view (this host has no layouts).</summary>
    public ViewportType ViewportType => ViewportType.StandardModelingViewport;

    /// <summary>The viewport's focal blur (ViewInfo reads and sets it).</summary>
    internal Rhino.UI.ViewInfoFocalBlurModes FocalBlurMode { get; set; } = Rhino.UI.ViewInfoFocalBlurModes.None;

    internal double FocalBlurDistance { get; set; } = 100;

    internal double FocalBlurAperture { get; set; } = 64;

    internal double FocalBlurJitter { get; set; } = 0.1;

    internal uint FocalBlurSampleCount { get; set; } = 10;

    /// <summary>Looks at the point from where the camera is, keeping the view's direction and width.</summary>
    public bool SetCameraTarget(Point3d targetLocation, bool updateCameraLocation)
    {
      if (!targetLocation.IsValid)
        return false;
      m_target = targetLocation;
      return true;
    }

    /// <summary>Shows the box, with a twentieth of the window to spare at each side; false for an empty box.</summary>
    public bool ZoomBoundingBox(BoundingBox box)
    {
      if (!box.IsValid)
        return false;
      double u0 = double.MaxValue, v0 = double.MaxValue, u1 = double.MinValue, v1 = double.MinValue;
      foreach (var p in box.GetCorners())
      {
        var d = p - Point3d.Origin;
        u0 = Math.Min(u0, d * m_x); u1 = Math.Max(u1, d * m_x);
        v0 = Math.Min(v0, d * m_y); v1 = Math.Max(v1, d * m_y);
      }
      var depth = (m_target - Point3d.Origin) * m_z;
      m_target = Point3d.Origin + (u0 + u1) / 2 * m_x + (v0 + v1) / 2 * m_y + depth * m_z;
      var aspect = m_size.Width > 0 && m_size.Height > 0 ? (double)m_size.Width / m_size.Height : 1;
      var width = Math.Max(u1 - u0, (v1 - v0) * aspect);
      if (width > 0)
        m_width = width * 1.1;
      return true;
    }

    /// <summary>World to screen (pixels, y down, depth in z); other pairs are not computed here and give a zero matrix.</summary>
    public Transform GetTransform(CoordinateSystem sourceSystem, CoordinateSystem destinationSystem)
    {
      if (sourceSystem != CoordinateSystem.World || destinationSystem != CoordinateSystem.Screen)
        return new Transform();
      var sx = m_size.Width / m_width;
      var sy = m_size.Height / Height;
      var t = m_target - Point3d.Origin;
      var xform = Transform.Identity;
      xform.M00 = m_x.X * sx; xform.M01 = m_x.Y * sx; xform.M02 = m_x.Z * sx; xform.M03 = m_size.Width / 2.0 - (t * m_x) * sx;
      xform.M10 = -m_y.X * sy; xform.M11 = -m_y.Y * sy; xform.M12 = -m_y.Z * sy; xform.M13 = m_size.Height / 2.0 + (t * m_y) * sy;
      xform.M20 = m_z.X; xform.M21 = m_z.Y; xform.M22 = m_z.Z; xform.M23 = -(t * m_z);
      return xform;
    }

    /// <summary>The model width shown per screen pixel.</summary>
    internal double UnitsPerPixel => m_size.Width > 0 ? m_width / m_size.Width : 0;

    /// <summary>The points that bound an object's geometry, for zooming.</summary>
    internal static IEnumerable<Point3d> ModelPoints(GeometryBase geometry)
    {
      switch (geometry)
      {
        case LineCurve line:
          yield return line.Line.From;
          yield return line.Line.To;
          break;
        case PolylineCurve polyline:
          for (int i = 0; i < polyline.PointCount; i++)
            yield return polyline.Point(i);
          break;
        case Mesh mesh:
          foreach (var v in mesh.Vertices)
            yield return v;
          break;
        case Geometry.Point point:
          yield return point.Location;
          break;
        case TextEntity text:
          yield return text.Plane.Origin;
          yield return text.Plane.Origin + text.Plane.YAxis * text.TextHeight;
          break;
      }
    }

    /// <summary>The view the viewport belongs to.</summary>
    public RhinoView ParentView { get; internal set; }

    /// <summary>Whether the camera looks square onto the construction plane (parallel projection along its Z axis).</summary>
    public bool IsPlanView => IsParallelProjection && m_z.IsParallelTo(m_plane.ZAxis) != 0;
  
    /// <summary>The mode the viewport draws in (wireframe at first); setting no mode, or the same, keeps it. A mode that
    /// runs a realtime display starts one (nothing renders).</summary>
    public DisplayModeDescription DisplayMode
    {
      get => m_display_mode;
      set
      {
        if (value == null || value == m_display_mode)
          return;
        m_display_mode = value;
        RealtimeDisplayMode = value.DisplayAttributes.RealtimeDisplayId == Guid.Empty ? null : new Render.RealtimeDisplayMode.NoRendering();
      }
    }
    DisplayModeDescription m_display_mode = DisplayModeDescription.Wireframe;

    /// <summary>The realtime display the mode runs; null for none.</summary>
    internal Render.RealtimeDisplayMode RealtimeDisplayMode { get; private set; }

    /// <summary>Moves the camera there, looking at the target (the camera stays as far from the target as the window is wide).</summary>
    public void SetCameraLocation(Point3d cameraLocation, bool updateTargetLocation)
    {
      var toCamera = cameraLocation - m_target;
      if (!cameraLocation.IsValid || toCamera.IsZero)
        return;
      if (updateTargetLocation)
        m_target = cameraLocation - m_z * m_width;
      else
        LookAlong(-toCamera);
    }

    /// <summary>Turns the camera to look along the direction (from the target when it is kept, else from where the camera is).</summary>
    public void SetCameraDirection(Vector3d cameraDirection, bool updateTargetLocation)
    {
      if (!cameraDirection.IsValid || cameraDirection.IsZero)
        return;
      var location = CameraLocation;
      LookAlong(cameraDirection);
      if (!updateTargetLocation)
        m_target = location - m_z * m_width;
    }

    /// <summary>Takes the projection's camera and width (a named view restored into the viewport); false for one with no frame.</summary>
    internal bool SetProjection(ViewportInfo projection)
    {
      if (projection == null || !projection.GetCameraFrame(out var location, out var x, out var y, out var z) || projection.FrustumWidth <= 0)
        return false;
      (m_x, m_y, m_z) = (x, y, z);
      m_width = projection.FrustumWidth;
      m_target = location - m_z * m_width;
      return true;
    }

    /// <summary>Points the view's Z axis against the direction, with the world's Z axis up where it can be.</summary>
    void LookAlong(Vector3d direction)
    {
      var z = -direction;
      z.Unitize();
      var up = Math.Abs(z * Vector3d.ZAxis) > 0.999 ? Vector3d.YAxis : Vector3d.ZAxis;
      var x = Vector3d.CrossProduct(up, z);
      x.Unitize();
      var y = Vector3d.CrossProduct(z, x);
      y.Unitize();
      (m_x, m_y, m_z) = (x, y, z);
    }
  }
}
