// Stand-in for Xfinium.Pdf's path: subpaths of lines and cubic Beziers, each kept as a PDFsharp path of its own.
// PDFsharp's path can't start a new figure without joining it to the last one, so a stroke draws the subpaths one
// by one, while a fill or clip takes them joined as one figure.
using System.Collections.Generic;
using PdfSharp.Drawing;

namespace Xfinium.Pdf.Graphics
{
  public class PdfPath
  {
    readonly List<XGraphicsPath> m_subpaths = new List<XGraphicsPath>();
    XPoint m_current;

    XGraphicsPath Current
    {
      get
      {
        if (m_subpaths.Count == 0)
          m_subpaths.Add(new XGraphicsPath());
        return m_subpaths[m_subpaths.Count - 1];
      }
    }

    internal IReadOnlyList<XGraphicsPath> Subpaths => m_subpaths;

    /// <summary>All subpaths as one PDFsharp path: one subpath as it is, more joined into one figure.</summary>
    internal XGraphicsPath ToXPath(XFillMode fillMode)
    {
      if (m_subpaths.Count == 1)
      {
        m_subpaths[0].FillMode = fillMode;
        return m_subpaths[0];
      }
      var path = new XGraphicsPath { FillMode = fillMode };
      foreach (var subpath in m_subpaths)
        path.AddPath(subpath, true);
      return path;
    }

    public void StartSubpath(double x, double y)
    {
      m_subpaths.Add(new XGraphicsPath());
      m_current = new XPoint(x, y);
    }

    public void AddLineTo(double x, double y)
    {
      var to = new XPoint(x, y);
      Current.AddLine(m_current, to);
      m_current = to;
    }

    public void AddBezierTo(double x1, double y1, double x2, double y2, double x3, double y3)
    {
      var to = new XPoint(x3, y3);
      Current.AddBezier(m_current, new XPoint(x1, y1), new XPoint(x2, y2), to);
      m_current = to;
    }

    public void AddPolyLineTo(PdfPoint[] points)
    {
      foreach (var point in points)
        AddLineTo(point.X, point.Y);
    }

    /// <summary>A closed subpath of its own through the points.</summary>
    public void AddPolygon(PdfPoint[] points)
    {
      if (points.Length == 0)
        return;
      var polygon = new XPoint[points.Length];
      for (int i = 0; i < points.Length; i++)
        polygon[i] = new XPoint(points[i].X, points[i].Y);
      var subpath = new XGraphicsPath();
      subpath.AddPolygon(polygon);
      m_subpaths.Add(subpath);
      m_current = polygon[0];
    }

    public void CloseSubpath() => Current.CloseFigure();
  }
}
