// Stand-in for Xfinium.Pdf's page graphics: draws through a PDFsharp XGraphics on the page (top-left origin, y down,
// points). Opacity set through an extended graphics state goes into the colours PDFsharp writes; shadings and
// optional content groups, which XGraphics has no call for, are written as PDF operators into its content.
using System;
using System.Collections.Generic;
using System.Globalization;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using Xfinium.Pdf.Graphics.OptionalContent;

namespace Xfinium.Pdf.Graphics
{
  public class PdfPageGraphics
  {
    readonly PdfFixedDocument m_document;
    readonly PdfPage m_page;
    XGraphics m_gfx;
    double m_fillAlpha = 1, m_strokeAlpha = 1;
    readonly Stack<(XGraphicsState State, double Fill, double Stroke)> m_states = new Stack<(XGraphicsState, double, double)>();
    int m_resourceCount;

    internal PdfPageGraphics(PdfFixedDocument document, PdfPage page)
    {
      m_document = document;
      m_page = page;
      m_gfx = XGraphics.FromPdfPage(page.Page, XGraphicsPdfPageOptions.Append);
    }

    PdfDocument Document => m_document.Document;

    /// <summary>Ends the drawing so that PDFsharp writes the page's content; saving the document calls it.</summary>
    internal void Close()
    {
      if (m_gfx == null)
        return;
      while (m_states.Count > 0)
        RestoreGraphicsState();
      m_gfx.Dispose();
      m_gfx = null;
    }

    XGraphics Gfx => m_gfx ?? throw new InvalidOperationException("The page's graphics are closed: the document was saved.");

    /// <summary>Page content streams are compressed when the document is written.</summary>
    public void Compress() => Document.Options.CompressContentStreams = true;

    public void SaveGraphicsState() => m_states.Push((Gfx.Save(), m_fillAlpha, m_strokeAlpha));

    public void RestoreGraphicsState()
    {
      var top = m_states.Pop();
      Gfx.Restore(top.State);
      m_fillAlpha = top.Fill;
      m_strokeAlpha = top.Stroke;
    }

    public void SetExtendedGraphicState(PdfExtendedGraphicState state)
    {
      m_fillAlpha = state.FillAlpha;
      m_strokeAlpha = state.StrokeAlpha;
    }

    public void MultiplyTransform(double m11, double m12, double m21, double m22, double dx, double dy) =>
      Gfx.MultiplyTransform(new XMatrix(m11, m12, m21, m22, dx, dy), XMatrixOrder.Prepend);

    public void SetClip(PdfPath path) => SetClip(path, PdfFillMode.Alternate);

    public void SetClip(PdfPath path, PdfFillMode fillMode)
    {
      if (path == null)
        return;
      Gfx.IntersectClip(path.ToXPath(ToFillMode(fillMode)));
    }

    static XFillMode ToFillMode(PdfFillMode mode) => mode == PdfFillMode.WindingNumber ? XFillMode.Winding : XFillMode.Alternate;

    XPen ToXPen(PdfPen pen)
    {
      if (pen?.Color == null)
        return null;
      var xpen = new XPen(pen.Color.ToXColor(m_strokeAlpha), pen.Width);
      xpen.LineCap = pen.LineCap == PdfLineCap.Round ? XLineCap.Round : pen.LineCap == PdfLineCap.Square ? XLineCap.Square : XLineCap.Flat;
      xpen.LineJoin = pen.LineJoin == PdfLineJoin.Round ? XLineJoin.Round : pen.LineJoin == PdfLineJoin.Bevel ? XLineJoin.Bevel : XLineJoin.Miter;
      if (pen.DashPattern != null && pen.DashPattern.Length > 0)
        xpen.DashPattern = pen.DashPattern;
      return xpen;
    }

    XBrush ToXBrush(PdfBrush brush) => brush?.Color == null ? null : new XSolidBrush(brush.Color.ToXColor(m_fillAlpha));

    void Draw(XPen pen, XBrush brush, XGraphicsPath path)
    {
      if (pen != null && brush != null)
        Gfx.DrawPath(pen, brush, path);
      else if (pen != null)
        Gfx.DrawPath(pen, path);
      else if (brush != null)
        Gfx.DrawPath(brush, path);
    }

    public void DrawLine(PdfPen pen, double x1, double y1, double x2, double y2)
    {
      var xpen = ToXPen(pen);
      if (xpen != null)
        Gfx.DrawLine(xpen, x1, y1, x2, y2);
    }

    /// <summary>Fills the subpaths joined, then strokes each one.</summary>
    void Draw(XPen pen, XBrush brush, PdfPath path, XFillMode fillMode)
    {
      if (path.Subpaths.Count == 1)
      {
        Draw(pen, brush, path.ToXPath(fillMode));
        return;
      }
      if (brush != null)
        Draw(null, brush, path.ToXPath(fillMode));
      if (pen != null)
        foreach (var subpath in path.Subpaths)
          Draw(pen, null, subpath);
    }

    public void DrawPath(PdfPen pen, PdfPath path) => Draw(ToXPen(pen), null, path, XFillMode.Alternate);

    public void DrawPath(PdfBrush brush, PdfPath path) => Draw(null, ToXBrush(brush), path, XFillMode.Alternate);

    public void DrawPath(PdfPen pen, PdfBrush brush, PdfPath path) => Draw(ToXPen(pen), ToXBrush(brush), path, XFillMode.Alternate);

    public void DrawPath(PdfBrush brush, PdfPath path, PdfFillMode fillMode) => Draw(null, ToXBrush(brush), path, ToFillMode(fillMode));

    public void DrawEllipse(PdfPen pen, PdfBrush brush, double x, double y, double width, double height)
    {
      var path = new XGraphicsPath();
      path.AddEllipse(x, y, width, height);
      Draw(ToXPen(pen), ToXBrush(brush), path);
    }

    public void DrawRectangle(PdfPen pen, PdfBrush brush, double x, double y, double width, double height)
    {
      var path = new XGraphicsPath();
      path.AddRectangle(x, y, width, height);
      Draw(ToXPen(pen), ToXBrush(brush), path);
    }

    public void DrawRectangle(PdfBrush brush, double x, double y, double width, double height) => DrawRectangle(null, brush, x, y, width, height);

    public void DrawRoundRectangle(PdfPen pen, PdfBrush brush, double x, double y, double width, double height, double ellipseWidth, double ellipseHeight)
    {
      var path = new XGraphicsPath();
      path.AddRoundedRectangle(x, y, width, height, ellipseWidth, ellipseHeight);
      Draw(ToXPen(pen), ToXBrush(brush), path);
    }

    public void DrawRoundRectangle(PdfBrush brush, double x, double y, double width, double height, double ellipseWidth, double ellipseHeight) =>
      DrawRoundRectangle(null, brush, x, y, width, height, ellipseWidth, ellipseHeight);

    public void DrawImage(PdfImage image, double x, double y, double width, double height) => Gfx.DrawImage(image.Image, x, y, width, height);

    /// <summary>The image turned by rotation degrees about its top-left corner.</summary>
    public void DrawImage(PdfImage image, double x, double y, double width, double height, double rotation)
    {
      var state = Gfx.Save();
      Gfx.RotateAtTransform(rotation, new XPoint(x, y));
      Gfx.DrawImage(image.Image, x, y, width, height);
      Gfx.Restore(state);
    }

    /// <summary>
    /// Text at the layout's point, aligned to it as asked and turned about it by the layout's rotation. It is filled
    /// with the brush, or with the pen's colour where there is no brush.
    /// </summary>
    public void DrawString(string text, PdfStringAppearanceOptions appearance, PdfStringLayoutOptions layout)
    {
      if (string.IsNullOrEmpty(text) || appearance?.Font == null)
        return;
      var brush = ToXBrush(appearance.Brush) ?? (appearance.Pen?.Color != null ? new XSolidBrush(appearance.Pen.Color.ToXColor(m_fillAlpha)) : null);
      if (brush == null)
        return;
      var format = new XStringFormat
      {
        Alignment = layout.HorizontalAlign == PdfStringHorizontalAlign.Center ? XStringAlignment.Center
          : layout.HorizontalAlign == PdfStringHorizontalAlign.Right ? XStringAlignment.Far : XStringAlignment.Near,
        LineAlignment = layout.VerticalAlign == PdfStringVerticalAlign.Middle ? XLineAlignment.Center
          : layout.VerticalAlign == PdfStringVerticalAlign.Bottom ? XLineAlignment.Far : XLineAlignment.Near,
      };
      var at = new XPoint(layout.X, layout.Y);
      var state = Gfx.Save();
      if (layout.Rotation != 0)
        Gfx.RotateAtTransform(layout.Rotation, at);
      Gfx.DrawString(text, appearance.Font.ToXFont(), brush, at, format);
      Gfx.Restore(state);
    }

    /// <summary>Paints the shading over the current clip (PDFsharp writes page space with y up, so the shading is flipped to match).</summary>
    public void DrawShading(PdfShading shading)
    {
      var name = AddResource("/Shading", "Sh", shading.ToDictionary(Document, m_page.Page.Height.Point));
      Operators(name + " sh\n");
    }

    public void BeginOptionalContentGroup(PdfOptionalContentGroup group)
    {
      if (m_document.OptionalContentProperties == null)
        m_document.OptionalContentProperties = new PdfOptionalContentProperties();
      if (!m_document.OptionalContentProperties.Used.Contains(group))
        m_document.OptionalContentProperties.Used.Add(group);
      var name = AddResource("/Properties", "OC", group.ToDictionary(Document));
      Operators("/OC " + name + " BDC\n");
    }

    public void EndOptionalContentGroup() => Operators("EMC\n");

    /// <summary>Adds an object to the page's resources under a new name, and returns the name.</summary>
    string AddResource(string kind, string prefix, PdfDictionary item)
    {
      var resources = m_page.Page.Resources;
      var list = resources.Elements.GetDictionary(kind);
      if (list == null)
      {
        list = new PdfDictionary(Document);
        resources.Elements[kind] = list;
      }
      if (!item.IsIndirect)
        Document.Internals.AddObject(item);
      string name;
      do
        name = "/" + prefix + (++m_resourceCount).ToString(CultureInfo.InvariantCulture);
      while (list.Elements.ContainsKey(name));
      list.Elements.SetReference(name, item);
      return name;
    }

    /// <summary>
    /// Writes operators into the page's content. A save and restore first makes PDFsharp end any text object and
    /// write its pending transform, so the operators run in the same space as the XGraphics calls.
    /// </summary>
    void Operators(string operators)
    {
      var state = Gfx.Save();
      Gfx.Restore(state);
      Gfx.Internals.ContentStringBuilder.Append(operators);
    }
  }
}
