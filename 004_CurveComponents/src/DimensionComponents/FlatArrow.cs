/*
 * Draws a filled triangular arrowhead with an optional cross tick and moves both together from a
 * construction plane to a target plane. Baking produces no document object.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Display;
using Rhino.Geometry;

namespace DimensionComponents
{
  public class FlatArrow : IDimension, IGH_BakeAwareData
  {
    readonly bool _drawTicks;
    /// <summary>
    /// Not readonly, because Line is a struct and Transform on a readonly field would change only a
    /// copy.
    /// </summary>
    Line _tick;
    readonly Point3d[] _points;

    public FlatArrow(Plane plane, double size, bool drawTicks)
    {
      _drawTicks = drawTicks;
      // The tip is at the plane origin, and the base lies one size away along X and is half a size
      // wide.
      _points = new[] { plane.Origin, plane.PointAt(size, +0.25 * size), plane.PointAt(size, -0.25 * size) };
      _tick = new Line(plane.PointAt(0,-0.25*size, 0), plane.PointAt(0,+0.25*size,0));
    }

    /// <summary>
    /// Moves the triangle and the tick together.
    /// </summary>
    public void Remap(Plane fromPlane, Plane toPlane)
    {
      var xform = Transform.PlaneToPlane(fromPlane, toPlane);
      for (int i=0; i<_points.Length; i++)
      {
        var pt = _points[i];
        pt.Transform(xform);
        _points[i] = pt;
      }
      _tick.Transform(xform);
    }

    public BoundingBox BoundingBox
    {
      get { return new BoundingBox(_points); }
    }

    public void Draw(DisplayPipeline display, RhinoViewport viewport, Color color)
    {
      display.DrawPolygon(_points, color, true);
      if(_drawTicks)
        display.DrawLine(_tick, color, 1);
    }

    /// <summary>
    /// Reports failure with an empty id, so baking adds nothing to the document.
    /// </summary>
    bool IGH_BakeAwareData.BakeGeometry(RhinoDoc doc, Rhino.DocObjects.ObjectAttributes att, out Guid obj_guid)
    {
      obj_guid = Guid.Empty;
      return false;
    }
  }
}
