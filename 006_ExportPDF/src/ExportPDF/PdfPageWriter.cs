/*
 * Renders view-capture drawing calls onto one PDF page's graphics, turning paths, bitmaps, text,
 * polygons, circles and rectangles into Xfinium drawing operations. Colours are converted to RGB.
 * A colour with alpha below 255 is drawn inside a saved graphics state carrying an extended state
 * with stroke or fill opacity, and that state is restored right after the draw. Clipping is
 * tracked by m_graphics_saved: SetClipPath pops the state it pushed last before pushing a new
 * clip, so only one such clip is active at a time.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Rhino;
using Rhino.Geometry;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Runtime;
using Xfinium.Pdf;
using Xfinium.Pdf.Graphics;
using Xfinium.Pdf.Graphics.Text;
using Xfinium.Pdf.PdfFunctions;

#pragma warning disable 0618

namespace ExportPDF
{
  partial class PdfPageWriter : ViewCaptureWriter
  {
    /// <summary>
    /// Target page graphics that every drawing method writes to.
    /// </summary>
    private readonly PdfPageGraphics m_graphics;

    /// <summary>
    /// Alpha is dropped here; callers apply transparency separately through extended graphics
    /// states.
    /// </summary>
    public static PdfColor ToPdfColor(Color c)
    {
      return new PdfRgbColor(c.R, c.G, c.B);
    }

    /// <summary>
    /// Set once SetClipPath has pushed a state and never cleared, so every later SetClipPath first
    /// pops that state to replace the clip.
    /// </summary>
    private bool m_graphics_saved;

    public PdfPageWriter(PdfPageGraphics graphics, double dpi, Size pageSize, PointF topLeft, SizeF cropSize)
     : base(dpi, pageSize)
    {
      m_graphics = graphics;
      // The crop rectangle starting at topLeft is pushed as the first clip.
      PushClipPath(new RectangleF(topLeft, cropSize));
    }

    public void FlushHelper()
    {
      // Exposes the base class's protected Flush to code that holds this writer.
      Flush();
    }

    /// <summary>
    /// Translates a PathPoint sequence into a PdfPath. Fewer than two points yields null, which
    /// DrawPath treats as nothing to draw.
    /// </summary>
    private PdfPath DrawPathHelper(PathPoint[] points)
    {
      if (points == null || points.Length < 2)
        return null;

      PdfPath path = new PdfPath();
      for(int i = 0; i < points.Length; i++)
      {
        var pt_type = points[i].PointType;
        var pt = points[i].Location;
        if (pt_type == PointType.MoveTo)
        {
          path.StartSubpath(pt.X, pt.Y);
        }
        else if(pt_type == PointType.BezierTo)
        {
          // A BezierTo consumes three entries. The two i++ reads take the control points at i and
          // i+1, leaving i on the end point at i+2, and the loop's own i++ then moves past it.
          // With MoveTo at 0 and BezierTo at 1, points 1, 2 and 3 are read and the next pass
          // starts at 4.
          var p1 = points[i - 1].Location;  // starting point
          var p2 = points[i++].Location;    // control point 1
          var p3 = points[i++].Location;    // control point 2
          var p4 = points[i].Location;      // ending point

          path.AddBezierTo(p2.X, p2.Y, p3.X, p3.Y, p4.X, p4.Y);
          // A curve's end point may carry CloseLoop; it must be handled here because the loop
          // skips past that entry.
          if(points[i].PointType == PointType.CloseLoop)
          {
            path.CloseSubpath();
          }
        }
        else if(pt_type == PointType.LineTo)
        {
          var p1 = points[i - 1].Location;  // starting point
          var p2 = points[i].Location;      // ending point

          path.AddLineTo(p2.X, p2.Y);
        }
        else if(pt_type == PointType.CloseLoop)
        {
          path.CloseSubpath();
        }
      }

      return path;
    }

    // create a pen
    public static PdfPen CreatePen(Color color, double width, bool dashed)
    {
      PdfColor pdf_color = ToPdfColor(color);
      return CreatePen(pdf_color, width, dashed);
    }
    /// <summary>
    /// Caps and joins are round, and the dash pattern {1, 1} gives one unit on and one unit off.
    /// </summary>
    public static PdfPen CreatePen(PdfColor color, double width, bool dashed)
    {
      PdfPen created_pen = new PdfPen(color, width);
      created_pen.LineCap = PdfLineCap.Round;
      created_pen.LineJoin = PdfLineJoin.Round;
      if (dashed)
        created_pen.DashPattern = new double[] { 1, 1 };  // arbitrary
      return created_pen;
    }

    protected override void DrawPath(PathPoint[] points, Pen pen, Color brushColor)
    {
      PdfPath path = DrawPathHelper(points);
      if (path == null)
        return;

      // With no pen, or a zero-width pen, the stroke pen has no colour and zero width.
      PdfPen wirePen = new PdfPen(null, 0);
      if (pen != null && pen.Width > 0)
        wirePen = CreatePen(pen.Color, pen.Width, pen.Dashed);
      
      bool restore_graphics_state = false;
      // Only a translucent pen or brush opens a saved state; its StrokeAlpha or FillAlpha stays in
      // force until the restore at the end. Brush alpha 64 gives FillAlpha of about 0.251.
      if (    (pen != null                                                        && pen.Color.A < 255) ||
              (brushColor != Color.Empty                                          && brushColor.A < 255)  )
      {
        restore_graphics_state = true;
        m_graphics.SaveGraphicsState();
        var state = new PdfExtendedGraphicState();
        // rhino alpha ranges from 0-255, opacity is 0-1 (0 = fully transparent, 1 = fully opaque)
        if (pen != null && pen.Color.A < 255)
          state.StrokeAlpha = pen.Color.A / 255.0;
        if (brushColor != Color.Empty && brushColor.A < 255)
          state.FillAlpha = brushColor.A / 255.0;
        m_graphics.SetExtendedGraphicState(state);
      }


      // Color.Empty means stroke only; with a brush the path is filled, and it is also stroked
      // when the pen has width.
      if (brushColor == Color.Empty)
        m_graphics.DrawPath(wirePen, path);
      else
      {
        PdfBrush pdf_brush = new PdfBrush(ToPdfColor(brushColor));

        if (pen == null || pen.Width == 0)
          m_graphics.DrawPath(pdf_brush, path);
        else
          m_graphics.DrawPath(wirePen, pdf_brush, path);
      }

      if (restore_graphics_state) m_graphics.RestoreGraphicsState();
    }

    protected override void DrawBitmap(Bitmap bitmap, double m11, double m12, double m21, double m22, double dx, double dy)
    {
      if (null == m_graphics || null == bitmap)
        return;

      bool no_alpha = true;
      // 24bpp RGB has no alpha channel. Other formats are sampled every 20 pixels in each
      // direction, stopping at the first alpha below 255. A 50 by 30 bitmap checks x at 0, 20 and
      // 40 against y at 0 and 20, six pixels in all.
      if (bitmap.PixelFormat != PixelFormat.Format24bppRgb)
      {
        for (int x = 0; x < bitmap.Width && no_alpha; x += 20)
        {
          for (int y = 0; y < bitmap.Height && no_alpha; y += 20)
          {
            if (bitmap.GetPixel(x, y).A < 255)
            {
              no_alpha = false;
              break;
            }
          }
        }
      }

      using (MemoryStream stream = new MemoryStream())
      {
        m_graphics.SaveGraphicsState();
        PdfImage img_to_draw;
        // Bitmaps with no sampled alpha are encoded as JPEG; otherwise PNG is used, which keeps
        // transparency.
        if (no_alpha)
        {
          // The affine matrix is multiplied into the page transform, so the image is drawn at the
          // origin at one unit per pixel.
          m_graphics.MultiplyTransform(m11, m12, m21, m22, dx, dy);
          bitmap.Save(stream, ImageFormat.Jpeg);
          stream.Position = 0;
          img_to_draw = new PdfJpegImage(stream);
        }
        else
        {
          m_graphics.MultiplyTransform(m11, m12, m21, m22, dx, dy);
          bitmap.Save(stream, ImageFormat.Png);
          stream.Position = 0;
          img_to_draw = new PdfPngImage(stream);
        }

        m_graphics.DrawImage(img_to_draw, 0, 0, bitmap.Width, bitmap.Height);

        m_graphics.RestoreGraphicsState();
      }
    }

    /// <summary>
    /// One cache per writer, queried on every text draw with the font, size and style.
    /// </summary>
    FontCache _fonts = new FontCache();

    protected override void DrawScreenText(string text, Color textColor, double x, double y, float angleDegrees, int horizontalAlignment, float heightPoints, Rhino.DocObjects.Font onfont)
    {
      if (m_graphics == null || string.IsNullOrWhiteSpace(text))
        return;

      // Trailing spaces and line breaks are trimmed so that a final newline doesn't produce an
      // empty last line.
      text = text.TrimEnd(' ', '\n', '\r');

      float fTextSize = heightPoints;
      System.Drawing.FontStyle fontStyle = System.Drawing.FontStyle.Regular;
      if (onfont.Bold)
        fontStyle |= System.Drawing.FontStyle.Bold;
      if (onfont.Italic)
        fontStyle |= System.Drawing.FontStyle.Italic;
      if (onfont.Strikeout)
        fontStyle |= System.Drawing.FontStyle.Strikeout;
      if (onfont.Underlined)
        fontStyle |= System.Drawing.FontStyle.Underline;
      var pdfFont = _fonts.GetFont(onfont, fTextSize, fontStyle);

      PdfColor pdf_colorText = ToPdfColor(textColor);
      PdfBrush brush = new PdfBrush(pdf_colorText);
      var appearance = new PdfStringAppearanceOptions(pdfFont, null, brush);
      var layout = new PdfStringLayoutOptions();
      layout.Rotation = -angleDegrees;
      layout.HorizontalAlign = PdfStringHorizontalAlign.Left;
      // horizontalAlignment 1 means centre, 2 means right, and any other value means left; text is
      // anchored by its bottom edge at (x, y).
      if (1 == horizontalAlignment)
        layout.HorizontalAlign = PdfStringHorizontalAlign.Center;
      if (2 == horizontalAlignment)
        layout.HorizontalAlign = PdfStringHorizontalAlign.Right;
      layout.VerticalAlign = PdfStringVerticalAlign.Bottom;
      layout.X = x;
      layout.Y = y;

      bool restore_graphics_state = false;
      if (textColor.A < 255)
      {
        restore_graphics_state = true;
        m_graphics.SaveGraphicsState();
        var state = new PdfExtendedGraphicState();
        // rhino alpha ranges from 0-255, opacity is 0-1 (0 = fully transparent, 1 = fully opaque)
        state.StrokeAlpha = textColor.A / 255.0;
        state.FillAlpha = textColor.A / 255.0;
        m_graphics.SetExtendedGraphicState(state);
      }
      if (text.Contains("\n") || text.Contains("\r"))
      {
        // Splitting on both characters makes a \r\n pair yield an empty entry. Empty entries are
        // skipped but still advance i, so line offsets follow entry positions.
        string[] lines = text.Split('\n', '\r');
        for (int i = 0; i < lines.Length; i++)
        {
          string line = lines[i].TrimEnd(' ', '\n', '\r');
          if (string.IsNullOrWhiteSpace(line))
            continue;

          var size = PdfTextEngine.MeasureString(line, pdfFont);
          // The offset is the entry index times that line's own measured height times 1.1; in
          // "A\nB", B sits 1.1 of its height from y.
          layout.Y = y + (size.Height * i * 1.1);

          m_graphics.DrawString(line, appearance, layout);
        } 
      }
      else
      {
        m_graphics.DrawString(text, appearance, layout);
      }

      if (restore_graphics_state) m_graphics.RestoreGraphicsState();
    }

    protected override void SetClipPath(PathPoint[] points)
    {
      if (m_graphics == null)
        return;

      // Handle state saving
      if (m_graphics_saved)
      {
        m_graphics.RestoreGraphicsState();
      }

      PdfPath path = DrawPathHelper(points);

      m_graphics.SaveGraphicsState();
      m_graphics_saved = true;

      m_graphics.SetClip(path);
    }

    protected override void FillPolygon(PointF[] points, Color fillColor)
    {
      if (m_graphics == null || points == null || points.Length < 2)
        return;

      PdfPath path = new PdfPath();

      PdfPoint[] polygon_points = new PdfPoint[points.Length];
      for (int i = 0; i < points.Length; i++)
        polygon_points[i] = new PdfPoint(points[i].X, points[i].Y);

      path.AddPolygon(polygon_points);
      path.CloseSubpath();

      PdfColor brushColor = ToPdfColor(fillColor);
      PdfBrush pdf_brush = new PdfBrush(brushColor);

      bool restore_graphics_state = false;
      // A translucent fill sets both stroke and fill opacity from the fill alpha, though only a
      // fill is drawn.
      if (fillColor.A < 255)
      {
        restore_graphics_state = true;
        m_graphics.SaveGraphicsState();
        var state = new PdfExtendedGraphicState();
        // rhino alpha ranges from 0-255, opacity is 0-1 (0 = fully transparent, 1 = fully opaque)
        state.StrokeAlpha = fillColor.A / 255.0;
        state.FillAlpha = fillColor.A / 255.0;
        m_graphics.SetExtendedGraphicState(state);
      }

      m_graphics.DrawPath(pdf_brush, path, PdfFillMode.WindingNumber);

      if (restore_graphics_state) m_graphics.RestoreGraphicsState();
    }

    protected override void DrawCircle(PointF center, float diameter, Color fillColor, float strokeWidth, Color strokeColor)
    {
      if (m_graphics == null)
        return;
      // DrawEllipse takes the bounding box's top-left corner and size, so centre (10, 10) with
      // diameter 4 becomes a 4 by 4 box at (8, 8).
      double x = center.X - diameter * 0.5;
      double y = center.Y - diameter * 0.5;
      double diam = diameter;

      PdfColor pdfFillColor = ToPdfColor(fillColor);
      PdfBrush brush = new PdfBrush(pdfFillColor);

      // Without stroke width the pen gets a null colour and zero width.
      PdfColor pdfStrokeColor = strokeWidth > 0.0f ? ToPdfColor(strokeColor) : null;
      PdfPen pen = CreatePen(pdfStrokeColor, strokeWidth, false);

      bool restore_graphics_state = false;
      if (    (fillColor != Color.Empty && fillColor.A < 255) ||
              (strokeWidth > 0.0f       && strokeColor.A < 255)   )
      {
        restore_graphics_state = true;
        m_graphics.SaveGraphicsState();
        var state = new PdfExtendedGraphicState();
        // rhino alpha ranges from 0-255, opacity is 0-1 (0 = fully transparent, 1 = fully opaque)
        if (strokeWidth > 0.0f && strokeColor.A < 255)
          state.StrokeAlpha = strokeColor.A / 255.0;
        if (fillColor != Color.Empty && fillColor.A < 255)
          state.FillAlpha = fillColor.A / 255.0;
        m_graphics.SetExtendedGraphicState(state);
      }

      m_graphics.DrawEllipse(pen, brush, x, y, diam, diam);

      if (restore_graphics_state) m_graphics.RestoreGraphicsState();
    }

    protected override void DrawRectangle(RectangleF rect, Color fillColor, float strokeWidth, Color strokeColor, float cornerRadius)
    {
      if (m_graphics == null)
        return;

      PdfColor pdfFillColor = ToPdfColor(fillColor);
      PdfBrush brush = new PdfBrush(pdfFillColor);

      PdfColor pdfStrokeColor = ToPdfColor(strokeColor);
      // Here, no stroke means no pen at all, which selects the fill-only overloads below.
      PdfPen pen = strokeWidth > 0.0f ? CreatePen(pdfStrokeColor, strokeWidth, false) : null;

      bool restore_graphics_state = false;
      if (    (fillColor != Color.Empty && fillColor.A < 255) ||
              (strokeWidth > 0.0f       && strokeColor.A < 255)   )
      {
        restore_graphics_state = true;
        m_graphics.SaveGraphicsState();
        var state = new PdfExtendedGraphicState();
        // rhino alpha ranges from 0-255, opacity is 0-1 (0 = fully transparent, 1 = fully opaque)
        if (strokeWidth > 0.0f && strokeColor.A < 255)
          state.StrokeAlpha = strokeColor.A / 255.0;
        if (fillColor != Color.Empty && fillColor.A < 255)
          state.FillAlpha = fillColor.A / 255.0;
        m_graphics.SetExtendedGraphicState(state);
      }

      if (cornerRadius > 0.0f)
      {
        // The round-rectangle calls take corner ellipse sizes, so a radius of 3 becomes a 6 by 6
        // corner.
        double cornerDiam = cornerRadius * 2.0;
        if (pen != null)
          m_graphics.DrawRoundRectangle(pen, brush, rect.Left, rect.Top, rect.Width, rect.Height, cornerDiam, cornerDiam);
        else
          m_graphics.DrawRoundRectangle(brush, rect.Left, rect.Top, rect.Width, rect.Height, cornerDiam, cornerDiam);
      }
      else
      {
        if (pen != null)
          m_graphics.DrawRectangle(pen, brush, rect.Left, rect.Top, rect.Width, rect.Height);
        else
          m_graphics.DrawRectangle(brush, rect.Left, rect.Top, rect.Width, rect.Height);
      }

      if (restore_graphics_state) m_graphics.RestoreGraphicsState();
    }
  }
}
