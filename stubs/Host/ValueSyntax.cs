// The host's syntax for values typed on its command line (see README): branches split by '|', items by ';'
// (outside parentheses); an item is a number, an integer, true/false, a point x,y,z, line(a;b),
// polyline(a;b;…), circle(centre;radius), arc(start;interior;end), interval(a,b), rgb(r,g,b), complex(re,im),
// matrix(a,b;c,d), transform(4 rows of 4, split by ';'), plane(origin[;x axis;y axis]), box(corner;corner), rectangle(corner;corner) (parallel to world XY),
// mesh(vertex;…;f a,b,c[,d];…), field(x,y,z,charge;…) (a field of point charges), or else text.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using Rhino.Geometry;

namespace Host
{
  static class ValueSyntax
  {
    static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

    /// <summary>The branches of values in text; each branch a list of typed values.</summary>
    internal static List<List<object>> Parse(string text)
    {
      return Split(text, '|').Select(branch => Split(branch, ';').Where(item => item.Length > 0).Select(Item).ToList()).ToList();
    }

    /// <summary>Splits on separator outside parentheses; parts trimmed.</summary>
    static List<string> Split(string text, char separator)
    {
      var parts = new List<string>();
      int depth = 0, start = 0;
      for (int i = 0; i < text.Length; i++)
      {
        if (text[i] == '(')
          depth++;
        else if (text[i] == ')')
          depth--;
        else if (text[i] == separator && depth == 0)
        {
          parts.Add(text.Substring(start, i - start).Trim());
          start = i + 1;
        }
      }
      parts.Add(text.Substring(start).Trim());
      return parts;
    }

    static object Item(string text)
    {
      var open = text.IndexOf('(');
      if (open > 0 && text.EndsWith(")"))
      {
        var kind = text.Substring(0, open).Trim().ToLowerInvariant();
        var inner = text.Substring(open + 1, text.Length - open - 2);
        var points = Split(inner, ';').Select(p => Point3d.TryParse(p, out var pt) ? pt : Point3d.Unset).ToList();
        switch (kind)
        {
          case "line" when points.Count == 2 && points.All(p => p.IsValid):
            return new LineCurve(points[0], points[1]);
          case "polyline" when points.Count >= 2 && points.All(p => p.IsValid):
            return new PolylineCurve(points);
          case "plane" when points.Count == 1 && points[0].IsValid:
            return new Plane(points[0], Vector3d.XAxis, Vector3d.YAxis);
          case "plane" when points.Count == 3 && points.All(p => p.IsValid):
            return new Plane(points[0], (Vector3d)points[1], (Vector3d)points[2]);
          case "box" when points.Count == 2 && points.All(p => p.IsValid):
            var box = BoundingBox.Empty;
            box.Union(points[0]);
            box.Union(points[1]);
            return new Box(box);
          case "rectangle" when points.Count == 2 && points.All(p => p.IsValid):
            return new Rectangle3d(new Plane(points[0], Vector3d.XAxis, Vector3d.YAxis), new Interval(0, points[1].X - points[0].X), new Interval(0, points[1].Y - points[0].Y));
          case "mesh":
            return Mesh(Split(inner, ';')) ?? (object)text;
          case "circle" when points.Count == 2 && points[0].IsValid && double.TryParse(Split(inner, ';')[1], NumberStyles.Float, Invariant, out var radius):
            return new ArcCurve(new Circle(points[0], radius));
          case "arc" when points.Count == 3 && points.All(p => p.IsValid):
            return new ArcCurve(new Arc(points[0], points[1], points[2]));
          case "interval":
            var bounds = inner.Split(',', ';');
            if (bounds.Length == 2 && double.TryParse(bounds[0], NumberStyles.Float, Invariant, out var a) && double.TryParse(bounds[1], NumberStyles.Float, Invariant, out var b))
              return new Interval(a, b);
            break;
          case "complex":
            var parts = inner.Split(',');
            if (parts.Length == 2 && double.TryParse(parts[0], NumberStyles.Float, Invariant, out var re) && double.TryParse(parts[1], NumberStyles.Float, Invariant, out var im))
              return new Grasshopper.Kernel.Types.Complex(re, im);
            break;
          case "matrix":
          case "transform":
            var rows = Split(inner, ';').Select(r => r.Split(',')).ToList();
            if (rows.Any(r => r.Length != rows[0].Length || r.Any(c => !double.TryParse(c, NumberStyles.Float, Invariant, out _))))
              break;
            var matrix = new Matrix(rows.Count, rows[0].Length);
            for (int r = 0; r < rows.Count; r++)
              for (int c = 0; c < rows[r].Length; c++)
                matrix[r, c] = double.Parse(rows[r][c], NumberStyles.Float, Invariant);
            if (kind == "matrix")
              return matrix;
            if (rows.Count != 4 || rows[0].Length != 4)
              break;
            var xform = new Transform();
            for (int r = 0; r < 4; r++)
              for (int c = 0; c < 4; c++)
                xform[r, c] = matrix[r, c];
            return xform;
          case "field":
            var charges = new List<Grasshopper.Kernel.Types.IGH_FieldElement>();
            foreach (var charge in Split(inner, ';'))
            {
              var c = charge.Split(',');
              if (c.Length != 4 || c.Any(v => !double.TryParse(v, NumberStyles.Float, Invariant, out _)))
                return text;
              var v4 = c.Select(v => double.Parse(v, NumberStyles.Float, Invariant)).ToArray();
              charges.Add(new Grasshopper.Kernel.Types.GH_PointCharge(new Point3d(v4[0], v4[1], v4[2]), v4[3]));
            }
            return new Grasshopper.Kernel.Types.GH_Field(charges);
          case "view" when Rhino.RhinoDoc.ActiveDoc?.Views.Find(inner.Trim(), false) is Rhino.Display.RhinoView view:
            return new Rhino.DocObjects.ViewportInfo(view.MainViewport);
          case "rgb":
            var rgb = inner.Split(',');
            if (rgb.Length == 3 && rgb.All(c => int.TryParse(c, out var v) && v >= 0 && v <= 255))
              return Color.FromArgb(int.Parse(rgb[0]), int.Parse(rgb[1]), int.Parse(rgb[2]));
            break;
        }
        return text;
      }
      if (int.TryParse(text, NumberStyles.Integer, Invariant, out var integer))
        return integer;
      if (double.TryParse(text, NumberStyles.Float, Invariant, out var number))
        return number;
      if (bool.TryParse(text, out var boolean))
        return boolean;
      if (Point3d.TryParse(text, out var point))
        return point;
      return text;
    }

    /// <summary>A mesh from its vertices (x,y,z) and faces (f a,b,c or f a,b,c,d, vertex indices); null when one is wrong.</summary>
    static Mesh Mesh(List<string> items)
    {
      var mesh = new Mesh();
      foreach (var item in items)
      {
        if (item.StartsWith("f"))
        {
          var corners = item.Substring(1).Split(',').Select(c => int.TryParse(c.Trim(), out var i) ? i : -1).ToArray();
          if ((corners.Length != 3 && corners.Length != 4) || corners.Any(i => i < 0 || i >= mesh.Vertices.Count))
            return null;
          mesh.Faces.AddFace(corners[0], corners[1], corners[2], corners[corners.Length - 1]);
        }
        else if (Point3d.TryParse(item, out var vertex))
          mesh.Vertices.Add(vertex);
        else
          return null;
      }
      mesh.Normals.ComputeNormals();
      return mesh;
    }

    /// <summary>A value as the output lists it.</summary>
    internal static string Format(object value) => value == null ? "<null>" : value.ToString();
  }
}
