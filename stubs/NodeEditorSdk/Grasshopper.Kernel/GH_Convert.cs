// Stand-in for the node editor's value conversions: the casts every goo wrapper and parameter rests on.
// Primary conversions keep the kind of value (a number from a number); secondary ones change it (a number
// from text, a vector from a point).
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Grasshopper.Kernel
{
  public static class GH_Convert
  {
    static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

    /// <summary>The value inside a goo wrapper (or the object itself).</summary>
    static object Unwrap(object data) => data is IGH_Goo goo ? goo.ScriptVariable() : data;

    static bool Primary(GH_Conversion c) => (c & GH_Conversion.Primary) != 0;
    static bool Secondary(GH_Conversion c) => (c & GH_Conversion.Secondary) != 0;

    public static bool ToDouble(object data, out double target, GH_Conversion conversion)
    {
      target = double.NaN;
      data = Unwrap(data);
      switch (data)
      {
        case double d when Primary(conversion): target = d; return true;
        case float f when Primary(conversion): target = f; return true;
        case int i when Secondary(conversion): target = i; return true;
        case long l when Secondary(conversion): target = l; return true;
        case bool b when Secondary(conversion): target = b ? 1 : 0; return true;
        case string s when Secondary(conversion): return double.TryParse(s.Trim(), NumberStyles.Float, Invariant, out target);
      }
      return false;
    }

    public static bool ToInt32(object data, out int target, GH_Conversion conversion)
    {
      target = 0;
      data = Unwrap(data);
      switch (data)
      {
        case int i when Primary(conversion): target = i; return true;
        case long l when Primary(conversion) && l >= int.MinValue && l <= int.MaxValue: target = (int)l; return true;
        case bool b when Secondary(conversion): target = b ? 1 : 0; return true;
        case string s when Secondary(conversion):
          if (int.TryParse(s.Trim(), NumberStyles.Integer, Invariant, out target))
            return true;
          return double.TryParse(s.Trim(), NumberStyles.Float, Invariant, out var parsed) && ToInt32(parsed, out target, conversion);
        case double d when Secondary(conversion) && RhinoMath(d) && Math.Abs(d) <= int.MaxValue: target = (int)Math.Round(d, MidpointRounding.AwayFromZero); return true;
      }
      return false;
    }

    static bool RhinoMath(double d) => Rhino.RhinoMath.IsValidDouble(d);

    public static bool ToBoolean(object data, out bool target, GH_Conversion conversion)
    {
      target = false;
      data = Unwrap(data);
      switch (data)
      {
        case bool b when Primary(conversion): target = b; return true;
        case int i when Secondary(conversion): target = i != 0; return true;
        case double d when Secondary(conversion) && RhinoMath(d): target = d != 0; return true;
        case string s when Secondary(conversion):
          switch (s.Trim().ToLowerInvariant())
          {
            case "true": case "yes": case "1": target = true; return true;
            case "false": case "no": case "0": target = false; return true;
          }
          return false;
      }
      return false;
    }

    public static bool ToString(object data, out string target, GH_Conversion conversion)
    {
      data = Unwrap(data);
      target = data is string s ? s : data is IFormattable f ? f.ToString(null, Invariant) : data?.ToString();
      return data is string ? Primary(conversion) : data != null && Secondary(conversion);
    }

    /// <summary>Parses "x,y,z" (or "x,y"), optionally in braces or parentheses.</summary>
    static bool ParseTriple(string text, out Point3d point) => Point3d.TryParse(text.Trim().Trim('{', '}', '(', ')', '[', ']').Replace(" ", ""), out point);

    public static bool ToPoint3d(object data, out Point3d target, GH_Conversion conversion)
    {
      target = Point3d.Unset;
      data = Unwrap(data);
      switch (data)
      {
        case Point3d p when Primary(conversion): target = p; return true;
        case Point3f p when Primary(conversion): target = p; return true;
        case Rhino.Geometry.Point p when Primary(conversion): target = p.Location; return true;
        case Vector3d v when Secondary(conversion): target = new Point3d(v.X, v.Y, v.Z); return true;
        case Plane pl when Secondary(conversion): target = pl.Origin; return true;
        case string s when Secondary(conversion): return ParseTriple(s, out target);
      }
      return false;
    }

    public static bool ToVector3d(object data, out Vector3d target, GH_Conversion conversion)
    {
      target = Vector3d.Zero;
      data = Unwrap(data);
      switch (data)
      {
        case Vector3d v when Primary(conversion): target = v; return true;
        case Vector3f v when Primary(conversion): target = v; return true;
        case Point3d p when Secondary(conversion): target = (Vector3d)p; return true;
        case Line l when Secondary(conversion): target = l.Direction; return true;
        case Plane pl when Secondary(conversion): target = pl.ZAxis; return true;
        case string s when Secondary(conversion):
          if (!ParseTriple(s, out var p3))
            return false;
          target = (Vector3d)p3;
          return true;
      }
      return false;
    }

    public static bool ToPlane(object data, ref Plane target, GH_Conversion conversion)
    {
      data = Unwrap(data);
      switch (data)
      {
        case Plane pl when Primary(conversion): target = pl; return true;
        case Point3d p when Secondary(conversion): target = new Plane(p, Vector3d.XAxis, Vector3d.YAxis); return true;
        case Vector3d v when Secondary(conversion) && !v.IsZero: target = new Plane(Point3d.Origin, v); return true;
      }
      return false;
    }

    public static bool ToLine(object data, ref Line target, GH_Conversion conversion)
    {
      data = Unwrap(data);
      switch (data)
      {
        case Line l when Primary(conversion): target = l; return true;
        case LineCurve lc when Secondary(conversion): target = lc.Line; return true;
        case PolylineCurve pc when Secondary(conversion) && pc.PointCount == 2: target = new Line(pc.Point(0), pc.Point(1)); return true;
      }
      return false;
    }

    public static bool ToCurve(object data, ref Curve target, GH_Conversion conversion)
    {
      data = Unwrap(data);
      switch (data)
      {
        case Curve c when Primary(conversion): target = c; return true;
        case Line l when Secondary(conversion): target = new LineCurve(l); return true;
        case Polyline p when Secondary(conversion): target = new PolylineCurve(p); return true;
        case Circle c when Secondary(conversion) && c.IsValid: target = new ArcCurve(c); return true;
        case Arc a when Secondary(conversion) && a.IsValid: target = new ArcCurve(a); return true;
      }
      return false;
    }

    public static bool ToCircle(object data, out Circle target, GH_Conversion conversion)
    {
      target = Circle.Unset;
      data = Unwrap(data);
      switch (data)
      {
        case Circle c when Primary(conversion): target = c; return true;
        case ArcCurve a when Secondary(conversion) && a.IsClosed: target = new Circle(a.Arc.Plane, a.Arc.Radius); return true;
      }
      return false;
    }

    public static bool ToArc(object data, out Arc target, GH_Conversion conversion)
    {
      target = Arc.Unset;
      data = Unwrap(data);
      switch (data)
      {
        case Arc a when Primary(conversion): target = a; return true;
        case Circle c when Secondary(conversion) && c.IsValid: target = new Arc(c, 2 * Math.PI); return true;
        case ArcCurve a when Secondary(conversion): target = a.Arc; return true;
      }
      return false;
    }

    public static bool ToBox(object data, ref Box target, GH_Conversion conversion)
    {
      data = Unwrap(data);
      switch (data)
      {
        case Box b when Primary(conversion): target = b; return true;
        case BoundingBox bb when Secondary(conversion) && bb.IsValid: target = new Box(bb); return true;
      }
      return false;
    }

    public static bool ToRectangle3d(object data, ref Rectangle3d target, GH_Conversion conversion)
    {
      data = Unwrap(data);
      if (data is Rectangle3d r && Primary(conversion))
      {
        target = r;
        return true;
      }
      return false;
    }

    public static bool ToMesh(object data, ref Mesh target, GH_Conversion conversion)
    {
      data = Unwrap(data);
      if (data is Mesh m && Primary(conversion))
      {
        target = m;
        return true;
      }
      return false;
    }

    public static bool ToInterval(object data, ref Interval target, GH_Conversion conversion)
    {
      data = Unwrap(data);
      switch (data)
      {
        case Interval i when Primary(conversion): target = i; return true;
        case double d when Secondary(conversion) && RhinoMath(d): target = new Interval(Math.Min(0, d), Math.Max(0, d)); return true;
        case int n when Secondary(conversion): target = new Interval(Math.Min(0, n), Math.Max(0, n)); return true;
        case string s when Secondary(conversion):
          var parts = s.Split(new[] { " To ", " to ", "," }, StringSplitOptions.None);
          if (parts.Length == 2 && double.TryParse(parts[0].Trim(), NumberStyles.Float, Invariant, out var a) && double.TryParse(parts[1].Trim(), NumberStyles.Float, Invariant, out var b))
          {
            target = new Interval(a, b);
            return true;
          }
          return false;
      }
      return false;
    }

    public static bool ToColor(object data, out Color target, GH_Conversion conversion)
    {
      target = Color.Empty;
      data = Unwrap(data);
      switch (data)
      {
        case Color c when Primary(conversion): target = c; return true;
        case int argb when Secondary(conversion): target = Color.FromArgb(argb); return true;
        case string s when Secondary(conversion):
          var parts = s.Split(',');
          if (parts.Length == 3 || parts.Length == 4)
          {
            var values = new int[parts.Length];
            if (!parts.Select((p, i) => int.TryParse(p.Trim(), NumberStyles.Integer, Invariant, out values[i]) && values[i] >= 0 && values[i] <= 255).All(ok => ok))
              return false;
            target = parts.Length == 3 ? Color.FromArgb(values[0], values[1], values[2]) : Color.FromArgb(values[3], values[0], values[1], values[2]);
            return true;
          }
          var named = Color.FromName(s.Trim());
          if (!named.IsKnownColor)
            return false;
          target = named;
          return true;
      }
      return false;
    }
  }
}
