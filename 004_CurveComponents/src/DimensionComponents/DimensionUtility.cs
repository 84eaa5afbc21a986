/*
 * Measures text extents and computes layout points for placing dimension text and arrows along
 * lines and arcs. TextWidth and TextHeight share one cache of unit-size bounding boxes keyed by
 * the exact string. They fill it from a single reusable Text3d whose Text is replaced on every
 * miss, then scale the cached box by the requested size. The InteriorText and ExteriorText
 * overloads return four points that either frame a gap for the text or place it beyond an end.
 */
using System;
using System.Collections.Generic;
using Rhino.Display;
using Rhino.Geometry;

namespace DimensionComponents
{
  public static class DimensionUtility
  {
    #region Lookup table of text extents

    /// <summary>
    /// Ordinal comparison keeps strings that differ only in case, such as "A" and "a", as separate
    /// entries.
    /// </summary>
    private class CaseSensitiveComparer : IComparer<string>
    {
      public int Compare(string x, string y)
      {
        return String.Compare(x, y, StringComparison.Ordinal);
      }
    }
    /// <summary>
    /// Counts insertions since the last clear, for both TextWidth and TextHeight.
    /// </summary>
    static int _lutSize = 0;
    private static readonly SortedDictionary<string, BoundingBox> _widthLUT = new SortedDictionary<string, BoundingBox>(new CaseSensitiveComparer());
    /// <summary>
    /// A size of 1.0 gives unit-size boxes, so callers multiply the diagonal by their own size.
    /// </summary>
    private static readonly Text3d _text = new Text3d("abcd", Plane.WorldXY, 1.0);

    #endregion


    public static double TextWidth(string text, double size)
    {
      if (String.IsNullOrEmpty(text))
        return 0;

      BoundingBox bb;
      // A cached width of 2.4 for a string becomes 4.8 when asked for at size 2.
      if (_widthLUT.TryGetValue(text, out bb))
        return bb.Diagonal.X*size;

      _text.Text = text;
      bb = _text.BoundingBox;
      _widthLUT.Add(text, bb);
      _lutSize++;
      // On the 10001st insertion the whole cache is dropped, including the entry just added. The
      // result still comes from the local box.
      if (_lutSize > 10000) // Arbitrary number, but at least some sanity <g>
      {
        _lutSize = 0;
        _widthLUT.Clear();
      }
      return bb.Diagonal.X * size;
    }

    public static double TextHeight(string text, double size)
    {
      if (String.IsNullOrEmpty(text))
        return 0;

      BoundingBox bb;
      if (_widthLUT.TryGetValue(text, out bb))
        return bb.Diagonal.Y * size;

      _text.Text = text;
      bb = _text.BoundingBox;
      _widthLUT.Add(text, bb);
      _lutSize++;
      if (_lutSize > 10000) // Arbitrary number, but at least some sanity <g>
      {
        _lutSize = 0;
        _widthLUT.Clear();
      }
      return bb.Diagonal.Y * size;
    }

    /// <summary>
    /// Adds half a text size of padding and the length of every arrow to the text width. For
    /// example, width 3, size 1 and two arrows of 0.5 give 3 + 0.5 + 1 = 4.5.
    /// </summary>
    public static double TotalWidth(double textWidth, double textSize, int arrowCount, double arrowSize)
    {
      var total = textWidth + 0.5 * textSize;
      total += arrowCount * arrowSize;
      return total;
    }

    /// <summary>
    /// A parallel view looks along one direction everywhere. A perspective view returns the
    /// unnormalised vector from the camera to the focus point.
    /// </summary>
    public static Vector3d ViewVector(RhinoViewport viewport, Point3d focus)
    {
      if(viewport.IsParallelProjection)
      {
        return viewport.CameraDirection;
      }
      return focus - viewport.CameraLocation;
    }

    public static void Flip<T>(ref T A, ref T B)
    {
      var C = A;
      A = B;
      B = C;
    }
    /// <summary>
    /// Moves each end outward along the unit tangent; negative amounts shorten the line instead.
    /// </summary>
    public static Line Extend(Line line, double atStart, double atEnd)
    {
      var T = line.UnitTangent;
      return new Line(line.From - T * atStart, line.To + T * atEnd);
    }

    public static double GapSize(double textSize)
    { return 0.25 * textSize; }

    public static void InteriorText(Line line, double textWidth, double textSize, out Point3d p0, out Point3d p1, out Point3d p2, out Point3d p3)
    {
      var length = line.Length;
      var point = line.From;
      var tangent = line.UnitTangent;
      // Centres the text on the line. For length 10, width 2 and size 1, the points lie 3.5, 4, 6
      // and 6.5 from the start.
      p0 = point + tangent * (0.5 * length - 0.5 * textWidth - 0.5 * textSize);
      p1 = point + tangent * (0.5 * length - 0.5 * textWidth);
      p2 = point + tangent * (0.5 * length + 0.5 * textWidth);
      p3 = point + tangent * (0.5 * length + 0.5 * textWidth + 0.5 * textSize);
    }

    public static void InteriorText(Arc arc, double textWidth, double textSize, out Point3d p0, out Point3d p1, out Point3d p2, out Point3d p3)
    {
      p0 = p1 = p2 = p3 = Point3d.Unset;
      var mid = arc.AngleDomain.Mid;
      // A chord of length w on radius r spans 2·asin(w/2r), so p1 and p2 end up exactly textWidth
      // apart. Clamping keeps Asin defined when the text is wider than the diameter.
      var t0 = 0.5 * textWidth / arc.Radius;
      t0 = Math.Min(t0, 1.0); t0 = Math.Max(t0, -1.0);
      var width_angle = Math.Asin(t0);
      p1 = arc.PointAt(mid - width_angle);
      p2 = arc.PointAt(mid + width_angle);

      var t1 = ( 0.5 * textWidth + 0.5 * textSize) / arc.Radius;
      t1 = Math.Min(t1, 1.0); t1 = Math.Max(t1, -1.0);
      var size_angle = Math.Asin(t1);
      p0 = arc.PointAt(mid - size_angle);
      p3 = arc.PointAt(mid + size_angle);
    }

    public static void ExteriorText(Line line, double textWidth, double textSize, out Point3d p0, out Point3d p1, out Point3d p2, out Point3d p3)
    {
      var length = line.Length;
      var point = line.From;
      var tangent = line.UnitTangent;
      // p0 and p1 sit 1.5 text sizes beyond each end of the line, and the text runs on from a gap
      // past p1.
      p0 = point - tangent * (1.5 * textSize);
      p1 = point + tangent * (length + 1.5 * textSize);
      p2 = p1 + tangent * GapSize(textSize);
      p3 = p2 + tangent * textWidth;
    }

    public static void ExteriorText(Arc arc, double textWidth, double textSize, out Point3d p0, out Point3d p1, out Point3d p2, out Point3d p3)
    {
      p0 = p1 = p2 = p3 = Point3d.Unset;
      var t0 = arc.TangentAt(arc.StartAngle);
      var t1 = arc.TangentAt(arc.EndAngle);
      // Unlike the line overload, the text goes before the arc start, running back along the start
      // tangent from p0.
      p0 = arc.StartPoint - t0 * (1.5 * textSize);
      p1 = arc.EndPoint + t1 * (1.5 * textSize);
      p2 = p0 - t0 * (0.25 * textSize);
      p3 = p2 - t0 * textWidth;
    }
  }
}
