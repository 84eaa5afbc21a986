// Stand-in for the node editor's value conversions: the casts every goo wrapper and parameter rests on.
// Primary conversions keep the kind of value (a number from a number); secondary ones change it (a number
// from text, a vector from a point).
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using Grasshopper.Kernel.Expressions;
using Grasshopper.Kernel.Data;
using System.Text;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Grasshopper.Kernel
{
  /// <summary>
  /// Converts loose values, bare or wrapped in goo, into numbers, text, colours, times and
  /// RhinoCommon geometry. Each public To… method checks a fixed list of source types and accepts
  /// one only when the caller's Primary or Secondary flag allows it. Every method first unwraps goo
  /// through ScriptVariable. When no case matches, out targets keep the value set at the start
  /// (NaN, zero, Unset or Empty), and ref targets keep whatever the caller passed in. The internal
  /// Try… family takes no flags and is more lenient: it also opens GH_Variant values, falls back
  /// from plain parsing to ParseExpression, and clamps colour channels that ToColor would reject.
  /// CastValue picks one Try method by its target type, and CreatePureTime and GetTimeKind tell
  /// pure times and durations from dates by the last decimal digit of the tick count.
  /// </summary>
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

    public static bool ToPoint3d(object data, ref Point3d target, GH_Conversion conversion)
    {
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

    public static bool ToVector3d(object data, ref Vector3d target, GH_Conversion conversion)
    {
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

    /// <summary>The geometry a goo holds (points as point objects, lines, circles and arcs as curves); null for other data.</summary>
    public static GeometryBase ToGeometryBase(object data)
    {
      var raw = Unwrap(data);
      switch (raw)
      {
        case GeometryBase geometry: return geometry;
        case Point3d point: return new Rhino.Geometry.Point(point);
      }
      Curve curve = null;
      return ToCurve(raw, ref curve, GH_Conversion.Both) ? curve : null;
    }

    /// <summary>The value in the geometry goo of its own kind (a point object as a point); null when it is no geometry.</summary>
    public static IGH_GeometricGoo ToGeometricGoo(object data) =>
      Unwrap(data) is Rhino.Geometry.Point point ? new GH_Point(point.Location) : Parameters.Param_Geometry.Geometry(data);

    /// <summary>The referenced object's geometry in the goo of its kind.</summary>
    public static IGH_GeometricGoo ObjRefToGeometry(Rhino.DocObjects.ObjRef objref) => ToGeometricGoo(objref?.Geometry());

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

    /// <summary>A box goo of whatever ToBox takes.</summary>
    public static bool ToGHBox(object data, GH_Conversion conversion, ref GH_Box target)
    {
      var box = Box.Unset;
      if (!ToBox(data, ref box, conversion))
        return false;
      target = new GH_Box(box);
      return true;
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

    /// <summary>Breps are the kernel's (the stand-in makes none): only a brep already given converts.</summary>
    public static bool ToBrep(object data, ref Brep target, GH_Conversion conversion)
    {
      // Grasshopper's own conversion also turns surfaces and boxes into breps under Secondary;
      // here anything that is not already a brep fails, whatever the flags.
      data = Unwrap(data);
      if (data is Brep b && Primary(conversion))
      {
        target = b;
        return true;
      }
      return false;
    }

    /// <summary>Surfaces are the kernel's (the stand-in makes none): only a surface already given converts.</summary>
    public static bool ToSurface(object data, ref Surface target, GH_Conversion conversion)
    {
      // Grasshopper's own conversion also gives the surface of a single-face brep; here a brep
      // fails, whatever the flags.
      data = Unwrap(data);
      if (data is Surface s && Primary(conversion))
      {
        target = s;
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

    #region times
    // A pure time is a time of day on 0001-01-01 whose tick count ends in the marker 2; a
    // duration ends in 1. Anything else is a date.
    const long TimeMarker = 2;
    const long DurationMarker = 1;

    public static DateTime CreatePureTime(DateTime time)
    {
      long ticks = time.TimeOfDay.Ticks;
      return new DateTime(ticks - ticks % 10 + TimeMarker);
    }

    public static DateTime CreatePureTime(int hour, int minute, int second)
    {
      return CreatePureTime(new DateTime(1, 1, 1, hour, minute, second));
    }

    public static DateTime CreatePureDate(DateTime date) => date.Date;

    /// <summary>The pair's common kind: two pure times, two durations or two dates; Date where a date meets a time or duration.</summary>
    public static GH_TimeKind GetTimeKind(DateTime a, DateTime b)
    {
      GH_TimeKind Kind(DateTime t) => t.Ticks >= TimeSpan.TicksPerDay ? GH_TimeKind.Dates
        : t.Ticks % 10 == TimeMarker ? GH_TimeKind.Time : t.Ticks % 10 == DurationMarker ? GH_TimeKind.Duration : GH_TimeKind.Dates;
      return Kind(a) == Kind(b) ? Kind(a) : GH_TimeKind.Date;
    }

    public static bool StringToDate(string text, ref DateTime date)
    {
      if (string.IsNullOrWhiteSpace(text))
        return false;
      DateTime d;
      if (!DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out d)
        && !DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.AllowWhiteSpaces, out d))
        return false;
      date = d;
      return true;
    }

    public static bool StringToTime(string text, ref DateTime time)
    {
      if (string.IsNullOrWhiteSpace(text))
        return false;
      TimeSpan span;
      if (TimeSpan.TryParse(text.Trim(), CultureInfo.InvariantCulture, out span) && span.Ticks >= 0 && span.Ticks < TimeSpan.TicksPerDay)
      {
        time = CreatePureTime(new DateTime(span.Ticks));
        return true;
      }
      DateTime d = default(DateTime);
      if (!StringToDate(text, ref d))
        return false;
      time = CreatePureTime(d);
      return true;
    }
    #endregion

    #region text
    /// <summary>The SHA-1 hash of the stream's bytes, as a Guid (its first 16 bytes).</summary>
    public static Guid ToSHA_Hash(System.IO.Stream stream)
    {
      stream.Position = 0;
      using (var sha = System.Security.Cryptography.SHA1.Create())
      {
        var bytes = new byte[16];
        Array.Copy(sha.ComputeHash(stream), bytes, 16);
        return new Guid(bytes);
      }
    }

    /// <summary>Makes a nickname usable as an expression variable: letters, digits and underscores only.</summary>
    public static string ToVariableName(string name)
    {
      if (string.IsNullOrEmpty(name))
        return string.Empty;
      var sb = new StringBuilder();
      foreach (char c in name.Trim())
        sb.Append(char.IsLetterOrDigit(c) || c == '_' ? c : '_');
      return sb.ToString();
    }

    public static string ToPlural(string name)
    {
      if (string.IsNullOrEmpty(name)) return name;
      if (name.EndsWith("s") || name.EndsWith("x")) return name + "es";
      if (name.EndsWith("y") && name.Length > 1 && "aeiou".IndexOf(name[name.Length - 2]) < 0) return name.Substring(0, name.Length - 1) + "ies";
      return name + "s";
    }

    /// <summary>Evaluates text as an expression; null when it does not parse.</summary>
    public static GH_Variant ParseExpression(string text, bool rewrite)
    {
      if (text == null)
        return null;
      try
      {
        if (rewrite)
          text = GH_ExpressionSyntaxWriter.RewriteAll(text);
        var parser = new GH_ExpressionParser(false);
        var v = parser.Evaluate(text);
        return v == null || v.Type == GH_VariantType.invalid ? null : v;
      }
      catch (Exception)
      {
        return null;
      }
    }

    public static GH_Variant ToVariant(object source)
    {
      if (source is IGH_Goo goo && !(source is IGH_QuickCast) && !(goo is GH_ObjectWrapper))
      {
        if (goo.GetType().Name == "VariantType" || goo.ScriptVariable() is GH_Variant)
          return ((GH_Variant)goo.ScriptVariable())?.Duplicate();
      }
      if (source is GH_ObjectWrapper w)
        source = w.Value;
      switch (source)
      {
        case null: return null;
        case GH_Variant v: return v.Duplicate();
        case GH_Boolean b: return new GH_Variant(b.Value);
        case GH_Integer i: return new GH_Variant(i.Value);
        case GH_Number n: return new GH_Variant(n.Value);
        case GH_ComplexNumber c: return new GH_Variant(c.Value);
        case GH_String s: return new GH_Variant(s.Value);
        case GH_Point p: return new GH_Variant(p.Value);
        case GH_Vector v: return new GH_Variant(v.Value);
        case IGH_QuickCast q: return new GH_Variant(q.QC_Text());
        case bool b: return new GH_Variant(b);
        case int i: return new GH_Variant(i);
        case double d: return new GH_Variant(d);
        case Complex c: return new GH_Variant(c);
        case string s: return new GH_Variant(s);
        case Point3d p: return new GH_Variant(p);
        case Vector3d v: return new GH_Variant(v);
        case Plane pl: return new GH_Variant(pl);
      }
      return null;
    }
    #endregion

    #region drawing
    public static Rectangle ToRectangle(RectangleF rec) => new Rectangle((int)Math.Round(rec.X), (int)Math.Round(rec.Y), (int)Math.Round(rec.Width), (int)Math.Round(rec.Height));
    public static System.Drawing.Point ToPoint(PointF pt) => new System.Drawing.Point((int)Math.Round(pt.X), (int)Math.Round(pt.Y));
    public static PointF ToPointF(Point3d pt) => new PointF((float)pt.X, (float)pt.Y);
    public static PointF ToPointF(System.Drawing.Point pt) => new PointF(pt.X, pt.Y);
    #endregion

    #region casts used by the goo types and the data access
    internal static bool TryDouble(object source, out double value)
    {
      value = 0;
      source = UnwrapValue(source);
      switch (source)
      {
        case double d: value = d; return true;
        case int i: value = i; return true;
        case float f: value = f; return true;
        case long l: value = l; return true;
        case bool b: value = b ? 1 : 0; return true;
        case IGH_QuickCast q when q.QC_Type != GH_QuickCastType.text && q.QC_Type != GH_QuickCastType.matrix && q.QC_Type != GH_QuickCastType.col:
          value = q.QC_Num(); return true;
        case Rhino.Geometry.Matrix m when m.RowCount == 1 && m.ColumnCount == 1: value = m[0, 0]; return true;
        case string s:
          if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out value)) return true;
          var v = ParseExpression(s, true);
          if (v != null && v.IsNumeric) { value = v._Double; return true; }
          return false;
      }
      return false;
    }

    internal static bool TryInt32(object source, out int value)
    {
      value = 0;
      double d;
      if (UnwrapValue(source) is int i) { value = i; return true; }
      if (!TryDouble(source, out d) || double.IsNaN(d) || d > int.MaxValue || d < int.MinValue)
        return false;
      value = (int)Math.Round(d);
      return true;
    }

    internal static bool TryBoolean(object source, out bool value)
    {
      value = false;
      source = UnwrapValue(source);
      if (source is bool b) { value = b; return true; }
      if (source is string s)
      {
        switch (s.Trim().ToLowerInvariant())
        {
          case "true": case "yes": case "y": case "t": value = true; return true;
          case "false": case "no": case "n": case "f": value = false; return true;
        }
        var v = ParseExpression(s, true);
        if (v != null && v.Type == GH_VariantType.@bool) { value = v._Bool; return true; }
      }
      double d;
      if (TryDouble(source, out d)) { value = d != 0; return true; }
      return false;
    }

    internal static bool TryString(object source, out string value)
    {
      value = null;
      if (source is GH_Variant gv) { value = gv.ToString(); return true; }
      source = UnwrapValue(source);
      if (source == null) return false;
      if (source is IGH_QuickCast q) { value = q.QC_Text(); return true; }
      if (source is IGH_Goo goo) { value = goo.ToString(); return true; }
      value = source is IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) : source.ToString();
      return true;
    }

    internal static bool TryColour(object source, out Color value)
    {
      value = Color.Empty;
      source = UnwrapValue(source);
      switch (source)
      {
        case Color c: value = c; return true;
        case GH_Colour gc: value = gc.Value; return true;
        case int i: value = Color.FromArgb(255, ClampByte(i), ClampByte(i), ClampByte(i)); return true;
        case double d: int g = ClampByte((int)Math.Round(d)); value = Color.FromArgb(255, g, g, g); return true;
        case Point3d p: value = Color.FromArgb(255, ClampByte((int)p.X), ClampByte((int)p.Y), ClampByte((int)p.Z)); return true;
        case string s:
          s = s.Trim();
          var parts = s.Split(',');
          if (parts.Length == 3 || parts.Length == 4)
          {
            var n = new int[parts.Length];
            for (int k = 0; k < parts.Length; k++)
              if (!int.TryParse(parts[k].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out n[k])) return false;
            value = parts.Length == 3 ? Color.FromArgb(255, ClampByte(n[0]), ClampByte(n[1]), ClampByte(n[2])) : Color.FromArgb(ClampByte(n[3]), ClampByte(n[0]), ClampByte(n[1]), ClampByte(n[2]));
            return true;
          }
          var named = Color.FromName(s);
          if (named.IsKnownColor) { value = named; return true; }
          if (s.StartsWith("#"))
          {
            try { value = ColorTranslator.FromHtml(s); return true; } catch (Exception) { return false; }
          }
          return false;
      }
      return false;
    }

    internal static bool TryInterval(object source, out Interval value)
    {
      value = Interval.Unset;
      source = UnwrapValue(source);
      switch (source)
      {
        case Interval i: value = i; return true;
        case string s:
          var t = s.Split(new[] { " To ", " to ", "," }, StringSplitOptions.None);
          double a, b;
          if (t.Length == 2 && TryDouble(t[0].Trim(), out a) && TryDouble(t[1].Trim(), out b)) { value = new Interval(a, b); return true; }
          if (t.Length == 1 && TryDouble(s, out a)) { value = new Interval(0, a); return true; }
          return false;
        case IGH_QuickCast q when q.QC_Type == GH_QuickCastType.interval: value = q.QC_Interval(); return true;
      }
      double d;
      if (TryDouble(source, out d)) { value = new Interval(0, d); return true; }
      return false;
    }

    internal static bool TryComplex(object source, out Complex value)
    {
      value = Complex.Zero;
      source = UnwrapValue(source);
      switch (source)
      {
        case Complex c: value = c; return true;
        case string s:
          var v = ParseExpression(s, true);
          if (v == null) return false;
          if (v.Type == GH_VariantType.complex) { value = v._Complex; return true; }
          if (v.IsNumeric) { value = new Complex(v._Double, 0); return true; }
          return false;
      }
      double d;
      if (TryDouble(source, out d)) { value = new Complex(d, 0); return true; }
      return false;
    }

    internal static bool TryMatrix(object source, out Rhino.Geometry.Matrix value)
    {
      value = null;
      source = UnwrapValue(source);
      switch (source)
      {
        case Rhino.Geometry.Matrix m: value = m; return true;
        case string s when s.IndexOf(',') >= 0 || s.IndexOf(';') >= 0:
          // Rows split by ';', columns by ',' (brackets around it optional): "(1,2;3,4)".
          var rows = s.Trim().Trim('(', ')', '[', ']', '{', '}').Split(';');
          var cells = rows.Select(r => r.Split(',')).ToList();
          if (cells.Any(r => r.Length != cells[0].Length))
            return false;
          var mat = new Rhino.Geometry.Matrix(cells.Count, cells[0].Length);
          for (int r = 0; r < cells.Count; r++)
            for (int c = 0; c < cells[0].Length; c++)
            {
              double v;
              if (!double.TryParse(cells[r][c].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out v))
                return false;
              mat[r, c] = v;
            }
          value = mat;
          return true;
      }
      double d;
      if (TryDouble(source, out d)) { value = new Rhino.Geometry.Matrix(1, 1); value[0, 0] = d; return true; }
      return false;
    }

    internal static bool TryPoint(object source, out Point3d value)
    {
      value = Point3d.Unset;
      source = UnwrapValue(source);
      switch (source)
      {
        case Point3d p: value = p; return true;
        case Vector3d v: value = new Point3d(v.X, v.Y, v.Z); return true;
        case Plane pl: value = pl.Origin; return true;
        case string s:
          var t = s.Trim().Trim('{', '}', '(', ')').Split(',');
          double x, y, z = 0;
          if ((t.Length == 2 || t.Length == 3) && double.TryParse(t[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x) && double.TryParse(t[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y)
            && (t.Length == 2 || double.TryParse(t[2], NumberStyles.Float, CultureInfo.InvariantCulture, out z)))
          { value = new Point3d(x, y, z); return true; }
          return false;
      }
      return false;
    }

    internal static bool TryVector(object source, out Vector3d value)
    {
      value = Vector3d.Zero;
      source = UnwrapValue(source);
      if (source is Vector3d v) { value = v; return true; }
      Point3d p;
      if (TryPoint(source, out p)) { value = new Vector3d(p.X, p.Y, p.Z); return true; }
      return false;
    }

    internal static bool TryTime(object source, out DateTime value)
    {
      value = default(DateTime);
      source = UnwrapValue(source);
      switch (source)
      {
        case DateTime t: value = t; return true;
        case string s:
          // "08:30" is a pure time of day; anything else that reads as a date is a date.
          TimeSpan span;
          if (TimeSpan.TryParse(s.Trim(), CultureInfo.InvariantCulture, out span) && span.Ticks >= 0 && span.Ticks < TimeSpan.TicksPerDay)
          {
            value = CreatePureTime(new DateTime(span.Ticks));
            return true;
          }
          return StringToDate(s, ref value);
      }
      return false;
    }

    /// <summary>Writes a value into a target of type Q when Q can hold it, or a primitive Q that the value reads as.</summary>
    internal static bool CastValue<T, Q>(T value, out Q target)
    {
      target = default(Q);
      if (value is Q direct) { target = direct; return true; }
      object result = null;
      var q = typeof(Q);
      if (q == typeof(double)) { double d; if (TryDouble(value, out d)) result = d; }
      else if (q == typeof(int)) { int i; if (TryInt32(value, out i)) result = i; }
      else if (q == typeof(bool)) { bool b; if (TryBoolean(value, out b)) result = b; }
      else if (q == typeof(string)) { string s; if (TryString(value, out s)) result = s; }
      else if (q == typeof(Color)) { Color c; if (TryColour(value, out c)) result = c; }
      else if (q == typeof(Interval)) { Interval i; if (TryInterval(value, out i)) result = i; }
      else if (q == typeof(Complex)) { Complex c; if (TryComplex(value, out c)) result = c; }
      else if (q == typeof(Point3d)) { Point3d p; if (TryPoint(value, out p)) result = p; }
      else if (q == typeof(Vector3d)) { Vector3d v; if (TryVector(value, out v)) result = v; }
      else if (q == typeof(DateTime)) { DateTime t; if (TryTime(value, out t)) result = t; }
      else if (q == typeof(Rhino.Geometry.Matrix)) { Rhino.Geometry.Matrix m; if (TryMatrix(value, out m)) result = m; }
      if (result == null)
        return false;
      target = (Q)result;
      return true;
    }

    static object UnwrapValue(object source)
    {
      if (source is IGH_Goo goo)
        source = goo.ScriptVariable();
      if (source is GH_Variant variant)
        return variant.Raw;
      return source;
    }

    static int ClampByte(int v) => Math.Max(0, Math.Min(255, v));
    #endregion
  }
}
