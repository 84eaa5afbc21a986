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

    /// <summary>The document whose objects ZoomExtents fits.</summary>
    internal RhinoDoc Document { get; set; }

    Size m_size = new Size(1000, 1000);
    Point3d m_target = Point3d.Origin;
    Vector3d m_x = Vector3d.XAxis, m_y = Vector3d.YAxis, m_z = Vector3d.ZAxis;
    /// <summary>The model width the window shows; its height follows from the window's shape.</summary>
    double m_width = 100;

    /// <summary>A top view of the world origin.</summary>
    public RhinoViewport() { }

    internal RhinoViewport(RhinoViewport other)
    {
      Document = other.Document;
      m_plane = other.m_plane;
      m_size = other.m_size;
      m_target = other.m_target;
      m_x = other.m_x;
      m_y = other.m_y;
      m_z = other.m_z;
      m_width = other.m_width;
    }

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
  }
}
