// The host's syntax for values typed on its command line (see README): branches split by '|', items by ';'
// (outside parentheses); an item is a number, an integer, true/false, a point x,y,z, line(a;b),
// polyline(a;b;…), interval(a,b), rgb(r,g,b), or else text.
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
          case "interval":
            var bounds = inner.Split(',', ';');
            if (bounds.Length == 2 && double.TryParse(bounds[0], NumberStyles.Float, Invariant, out var a) && double.TryParse(bounds[1], NumberStyles.Float, Invariant, out var b))
              return new Interval(a, b);
            break;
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

    /// <summary>A value as the output lists it.</summary>
    internal static string Format(object value) => value == null ? "<null>" : value.ToString();
  }
}
