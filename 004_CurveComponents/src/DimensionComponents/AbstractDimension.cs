using System;
using System.Collections.Generic;
using System.Drawing;
using Rhino;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace DimensionComponents
{
  /// <summary>
  /// The pieces a dimension is drawn with: lines, arcs, arrowheads and its texts, each text on its
  /// own plane with its lower left corner at the plane origin.
  /// </summary>
  public abstract class AbstractDimension : IDimension
  {
    protected readonly List<Line> _lines = new List<Line>();
    protected readonly List<Arc> _arcs = new List<Arc>();
    protected readonly List<FlatArrow> _arrows = new List<FlatArrow>();
    protected readonly List<Text3d> _texts = new List<Text3d>();

    public BoundingBox BoundingBox
    {
      get
      {
        var box = BoundingBox.Empty;
        foreach (var line in _lines)
          box.Union(line.BoundingBox);
        foreach (var arc in _arcs)
          box.Union(new ArcCurve(arc).GetBoundingBox(true));
        foreach (var arrow in _arrows)
          box.Union(arrow.BoundingBox);
        foreach (var text in _texts)
          box.Union(text.BoundingBox);
        return box;
      }
    }

    public void Remap(Plane fromPlane, Plane toPlane)
    {
      var xform = Transform.PlaneToPlane(fromPlane, toPlane);
      for (int i = 0; i < _lines.Count; i++)
      {
        var line = _lines[i];
        line.Transform(xform);
        _lines[i] = line;
      }
      for (int i = 0; i < _arcs.Count; i++)
      {
        var plane = _arcs[i].Plane;
        plane.Transform(xform);
        _arcs[i] = new Arc(plane, _arcs[i].Radius, _arcs[i].Angle);
      }
      foreach (var arrow in _arrows)
        arrow.Remap(fromPlane, toPlane);
      foreach (var text in _texts)
      {
        var plane = text.TextPlane;
        plane.Transform(xform);
        text.TextPlane = plane;
      }
    }

    public void Draw(DisplayPipeline display, RhinoViewport viewport, Color color)
    {
      foreach (var line in _lines)
        display.DrawLine(line, color, 1);
      foreach (var arc in _arcs)
        display.DrawArc(arc, color, 1);
      foreach (var arrow in _arrows)
        arrow.Draw(display, viewport, color);
      foreach (var text in _texts)
        display.Draw3dText(text, color);
    }

    /// <summary>
    /// Adds the texts as text objects and the lines and arcs as curves; the arrows refuse to bake.
    /// The id handed back is the first text's.
    /// </summary>
    public bool BakeGeometry(RhinoDoc doc, ObjectAttributes att, out Guid obj_guid)
    {
      obj_guid = Guid.Empty;
      foreach (var text in _texts)
      {
        var id = doc.Objects.Add(new TextEntity { PlainText = text.Text, Plane = text.TextPlane, TextHeight = text.Height }, att);
        if (obj_guid == Guid.Empty)
          obj_guid = id;
      }
      foreach (var line in _lines)
        doc.Objects.AddLine(line, att);
      foreach (var arc in _arcs)
        doc.Objects.AddCurve(new ArcCurve(arc), att);
      return obj_guid != Guid.Empty;
    }

    /// <summary>
    /// Lays out a straight dimension: arrows at both ends and the text along the line (its top
    /// towards up), in a gap in the middle where text and arrows fit, else beyond the end with the
    /// arrows outside.
    /// </summary>
    protected void AddLineDimension(Line line, Vector3d up, string label, double size)
    {
      if (!line.IsValid)
        return;
      var width = DimensionUtility.TextWidth(label, size);
      var height = DimensionUtility.TextHeight(label, size);
      var tangent = line.UnitTangent;
      var normal = Vector3d.CrossProduct(tangent, up);
      Point3d p0, p1, p2, p3;
      if (DimensionUtility.TotalWidth(width, size, 2, size) <= line.Length)
      {
        DimensionUtility.InteriorText(line, width, size, out p0, out p1, out p2, out p3);
        _lines.Add(new Line(line.From, p0));
        _lines.Add(new Line(p3, line.To));
        AddArrow(line.From, tangent, normal, size);
        AddArrow(line.To, -tangent, normal, size);
        AddText(label, new Plane(p1 - up * (0.5 * height), tangent, up), size);
      }
      else
      {
        DimensionUtility.ExteriorText(line, width, size, out p0, out p1, out p2, out p3);
        _lines.Add(new Line(p0, p1));
        AddArrow(line.From, -tangent, normal, size);
        AddArrow(line.To, tangent, normal, size);
        AddText(label, new Plane(p2 - up * (0.5 * height), tangent, up), size);
      }
    }

    /// <summary>
    /// Lays out an angle dimension along the arc as a straight one along a line: the text across a
    /// gap in the middle, else beyond the start, continuing backward along its tangent.
    /// </summary>
    protected void AddArcDimension(Arc arc, string label, double size)
    {
      if (!arc.IsValid)
        return;
      var width = DimensionUtility.TextWidth(label, size);
      var height = DimensionUtility.TextHeight(label, size);
      var circle = new Circle(arc.Plane, arc.Radius);
      var t0 = arc.TangentAt(arc.StartAngle);
      var t1 = arc.TangentAt(arc.EndAngle);
      var normal = arc.Plane.ZAxis;
      Point3d p0, p1, p2, p3;
      if (DimensionUtility.TotalWidth(width, size, 2, size) <= arc.Length)
      {
        DimensionUtility.InteriorText(arc, width, size, out p0, out p1, out p2, out p3);
        _arcs.Add(new Arc(circle, new Interval(arc.StartAngle, arc.ClosestParameter(p0))));
        _arcs.Add(new Arc(circle, new Interval(arc.ClosestParameter(p3), arc.EndAngle)));
        AddArrow(arc.StartPoint, t0, normal, size);
        AddArrow(arc.EndPoint, -t1, normal, size);
        var outward = arc.MidPoint - arc.Center;
        outward.Unitize();
        AddText(label, new Plane(p1 - outward * (0.5 * height), p2 - p1, outward), size);
      }
      else
      {
        DimensionUtility.ExteriorText(arc, width, size, out p0, out p1, out p2, out p3);
        _arcs.Add(arc);
        _lines.Add(new Line(p0, arc.StartPoint));
        _lines.Add(new Line(arc.EndPoint, p1));
        AddArrow(arc.StartPoint, -t0, normal, size);
        AddArrow(arc.EndPoint, t1, normal, size);
        var outward = arc.StartPoint - arc.Center;
        outward.Unitize();
        AddText(label, new Plane(p2 - outward * (0.5 * height), -t0, outward), size);
      }
    }

    /// <summary>An arrowhead with its tip at the point, its base towards direction, flat in the plane with the given normal.</summary>
    protected void AddArrow(Point3d tip, Vector3d direction, Vector3d normal, double size, bool drawTicks = false)
    {
      _arrows.Add(new FlatArrow(new Plane(tip, direction, Vector3d.CrossProduct(normal, direction)), size, drawTicks));
    }

    protected void AddText(string label, Plane plane, double size)
    {
      _texts.Add(new Text3d(label, plane, size));
    }

    /// <summary>The unit direction square to the line in the plane with the given normal.</summary>
    protected static Vector3d Across(Line line, Vector3d normal)
    {
      var up = Vector3d.CrossProduct(normal, line.Direction);
      up.Unitize();
      return up;
    }

    /// <summary>Where a text along the line has its top: square to it in the plane through it and world Z (world Y for upright lines).</summary>
    protected static Vector3d Up(Line line)
    {
      var up = Across(line, Vector3d.ZAxis);
      return up.IsTiny(1e-12) ? Across(line, Vector3d.YAxis) : up;
    }
  }
}
