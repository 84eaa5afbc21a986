/*
 * Implements Rhino's PDF file writer on top of an Xfinium fixed document. AddPage either renders a
 * view capture onto a new page through PdfPageWriter, or adds a blank page. During rendering it
 * can wrap the drawing in layer groups through OptionalContent. Each page's dots-per-inch is
 * recorded under its 1-based number. DrawText, DrawPolyline and DrawBitmap take that number, read
 * the recorded resolution and convert their dot coordinates to PDF points. Write finishes the
 * layer panel, raises the base class's pre-write event, saves and clears the shared font cache.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Rhino;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.FileIO;
using Rhino.Runtime;

namespace ExportPDF
{
    class PdfDocumentWriter : FilePdf
    {
        public Xfinium.Pdf.PdfFixedDocument Document { get; } = new Xfinium.Pdf.PdfFixedDocument();
        /// <summary>
        /// Resolution per page, keyed by the 1-based page number that AddPage returns; the draw
        /// methods fall back to 300 when a number is missing.
        /// </summary>
        Dictionary<int, double> m_page_dpis = new Dictionary<int, double>();
        FontCache _fonts = new FontCache();
        OptionalContent _optionalContent;
        /// <summary>
        /// Validates the settings. The first time layers-as-groups is on, it creates one
        /// OptionalContent for the whole document, and later pages reuse it so groups are shared
        /// across pages.
        /// </summary>
        public override int AddPage(ViewCaptureSettings settings)
        {
            if (settings == null)
                throw new ArgumentNullException(nameof(settings));
            if (!settings.IsValid)
                throw new ArgumentException(nameof(settings) + " is not valid", nameof(settings));
            if (LayersAsOptionalContentGroups && _optionalContent == null)
                _optionalContent = new OptionalContent(Document, settings.Document);

            var page = Document.Pages.Add();
            // media_size is the same thing as the width/height in dots (pixels)
            int media_width = settings.MediaSize.Width;
            int media_height = settings.MediaSize.Height;
            // Dots become points as dots / dpi * 72. For example, 2550 by 3300 dots at 300 dpi is
            // 8.5 by 11 inches, a 612 by 792 point media box.
            double dpi = settings.Resolution;

            // xfinum uses points - 72 per inch
            float page_width = (float)((((double)media_width / dpi) * 72.0));
            float page_height = (float)((((double)media_height / dpi) * 72.0));
            page.MediaBox = new Xfinium.Pdf.Graphics.PdfStandardRectangle(0, 0, page_width, page_height);

            // settings.CropRectangle specifies the inner rectangle that
            // contains all of the geometry that is to be converted to
            // PDF. The if you output these rectangles to a PDF you
            // should see the CropRectangle
            Rectangle crop_rect = settings.CropRectangle;
            // The crop rectangle's left/top corner and its size go through the same conversion,
            // with page_width and page_height reused as scratch variables.
            page_width = (float)((((double)crop_rect.Left / dpi) * 72.0));
            page_height = (float)((((double)crop_rect.Top / dpi) * 72.0));
            var pdfcrop = new PointF(page_width, page_height);
            page_width = (float)((((double)crop_rect.Width / dpi) * 72.0));
            page_height = (float)((((double)crop_rect.Height / dpi) * 72.0));
            var pdfcropsize = new SizeF(page_width, page_height);

            var graphics = page.Graphics;

            // The writer receives the media size as whole points, truncated by the int casts,
            // unlike the float media box, plus the crop origin and size in points.
            var drawer = new PdfPageWriter(graphics, dpi, new Size((int)((((double)media_width / dpi) * 72.0)), (int)(((double)media_height / dpi) * 72.0)), pdfcrop, pdfcropsize);
            bool optional_content = false;
            // Optional content wraps only this draw call, so groups are begun while the pipeline
            // events fire and all of them are closed before compression.
            if (LayersAsOptionalContentGroups && _optionalContent != null)
            {
                _optionalContent.BeginPage(drawer, graphics);
                optional_content = true;
            }
            // The writer draws from the native settings object rather than the managed wrapper.
            IntPtr ptrSceneServer = Interop.NativeNonConstPointer(settings);
            drawer.Draw(ptrSceneServer, settings.Document);
            if (optional_content && _optionalContent != null)
                _optionalContent.EndPage(settings.Document);
            graphics.Compress();
            // Pages.Count after the add equals this page's 1-based number, which serves both as
            // the dpi key and as the return value.
            m_page_dpis[Document.Pages.Count] = dpi;
            return Document.Pages.Count;
        }

        /// <summary>
        /// Adds an empty page of the given size with no drawing. It only records the resolution, so
        /// later draw calls can convert their coordinates.
        /// </summary>
        public override int AddPage(int widthInDots, int heightInDots, int dotsPerInch)
        {
            var page = Document.Pages.Add();
            int media_width = widthInDots;
            int media_height = heightInDots;
            double dpi = dotsPerInch;

            // xfinum uses points - 72 per inch
            float page_width = (float)((((double)media_width / dpi) * 72.0));
            float page_height = (float)((((double)media_height / dpi) * 72.0));
            page.MediaBox = new Xfinium.Pdf.Graphics.PdfStandardRectangle(0, 0, page_width, page_height);
            m_page_dpis[Document.Pages.Count] = dpi;
            return Document.Pages.Count;
        }

        /// <summary>
        /// Dots to points: 150 dots at 300 dpi is 0.5 inch, or 36 points.
        /// </summary>
        static double ToPoints(double value, double dpi)
        {
            return value / dpi * 72.0;
        }

        /// <summary>
        /// heightPoints is already in points and is used as is; only x and y are converted from
        /// dots using the page's recorded resolution.
        /// </summary>
        public override void DrawText(int pageNumber, string text, double x, double y, float heightPoints, Rhino.DocObjects.Font onfont, Color fillColor, Color strokeColor, float strokeWidth, float angleDegrees, TextHorizontalAlignment horizontalAlignment, TextVerticalAlignment verticalAlignment)
        {
            // Page numbers are 1-based, while the page list is 0-based.
            Xfinium.Pdf.Graphics.PdfPageGraphics g = Document.Pages[pageNumber - 1].Graphics;
            float height = heightPoints;

            FontStyle style = FontStyle.Regular;
            if (onfont.Bold)
                style |= FontStyle.Bold;
            if (onfont.Italic)
                style |= FontStyle.Italic;
            if (onfont.Strikeout)
                style |= FontStyle.Strikeout;
            if (onfont.Underlined)
                style |= FontStyle.Underline;
            // Fonts come from FontCache, whose shared dictionary Write clears after saving.
            Xfinium.Pdf.Graphics.PdfUnicodeTrueTypeFont pdfFont = _fonts.GetFont(onfont, height, style);

            Xfinium.Pdf.Graphics.PdfBrush fillbrush = null;
            Xfinium.Pdf.Graphics.PdfPen strokepen = null;
            // Fill and stroke are each optional. An empty or transparent colour, or a stroke width
            // not above zero, leaves them null.
            if (!fillColor.IsEmpty && fillColor != Color.Transparent)
                fillbrush = new Xfinium.Pdf.Graphics.PdfBrush(PdfPageWriter.ToPdfColor(fillColor));
            if (strokeWidth > 0f && !strokeColor.IsEmpty && strokeColor != Color.Transparent)
                strokepen = PdfPageWriter.CreatePen(PdfPageWriter.ToPdfColor(strokeColor), strokeWidth, false);

            // string appearance options
            var appearance = new Xfinium.Pdf.Graphics.PdfStringAppearanceOptions(pdfFont, strokepen, fillbrush);
            var layout = new Xfinium.Pdf.Graphics.PdfStringLayoutOptions();
            // The Rhino angle is negated before it goes to the layout.
            layout.Rotation = -angleDegrees;
            layout.HorizontalAlign = Xfinium.Pdf.Graphics.PdfStringHorizontalAlign.Left;
            if (horizontalAlignment == TextHorizontalAlignment.Center)
                layout.HorizontalAlign = Xfinium.Pdf.Graphics.PdfStringHorizontalAlign.Center;
            if (horizontalAlignment == TextHorizontalAlignment.Right)
                layout.HorizontalAlign = Xfinium.Pdf.Graphics.PdfStringHorizontalAlign.Right;
            layout.VerticalAlign = Xfinium.Pdf.Graphics.PdfStringVerticalAlign.Bottom;
            // Top is the default; only Bottom or Middle change it, and any other value stays Top.
            layout.VerticalAlign = Xfinium.Pdf.Graphics.PdfStringVerticalAlign.Top; // This looks like the correct value
            if (verticalAlignment == TextVerticalAlignment.Bottom)
                layout.VerticalAlign = Xfinium.Pdf.Graphics.PdfStringVerticalAlign.Bottom;
            if (verticalAlignment == TextVerticalAlignment.Middle)
                layout.VerticalAlign = Xfinium.Pdf.Graphics.PdfStringVerticalAlign.Middle;
            double dpi;
            if (!m_page_dpis.TryGetValue(pageNumber, out dpi))
                dpi = 300.0; // Unlikely!
            layout.X = ToPoints(x, dpi);
            layout.Y = ToPoints(y, dpi);

            bool save_gs = false;
            // Partial fill transparency needs an extended graphics state, which is saved and
            // restored around this string so it does not carry over to later drawing. A = 128
            // gives FillAlpha 128/255 ≈ 0.50. Stroke alpha is not set.
            if (!fillColor.IsEmpty && fillColor.A < 255)
            {
                save_gs = true;
                g.SaveGraphicsState();
                Xfinium.Pdf.Graphics.PdfExtendedGraphicState gs = new Xfinium.Pdf.Graphics.PdfExtendedGraphicState();
                gs.FillAlpha = fillColor.A / 255.0;
                g.SetExtendedGraphicState(gs);
            }
            g.DrawString(text, appearance, layout);
            if (save_gs)
            {
                g.RestoreGraphicsState();
            }
        }

        /// <summary>
        /// Converts the stroke width and each point from dots to points in place, so the caller's
        /// array holds point values afterwards.
        /// </summary>
        public override void DrawPolyline(int pageNumber, PointF[] polyline, Color fillColor, Color strokeColor, float strokeWidth)
        {
            Xfinium.Pdf.Graphics.PdfPageGraphics g = Document.Pages[pageNumber - 1].Graphics;

            double dpi;
            if (!m_page_dpis.TryGetValue(pageNumber, out dpi))
                dpi = 300.0; // Will be wrong but still something?

            strokeWidth = (float)ToPoints(strokeWidth, dpi);

            for (int i = 0; i < polyline.Length; i++)
            {
                polyline[i].X = (float)ToPoints(polyline[i].X, dpi);
                polyline[i].Y = (float)ToPoints(polyline[i].Y, dpi);
            }


            Xfinium.Pdf.Graphics.PdfPen strokepen = null;
            if (strokeWidth > 0f && !strokeColor.IsEmpty && strokeColor != Color.Transparent)
                strokepen = PdfPageWriter.CreatePen(PdfPageWriter.ToPdfColor(strokeColor), strokeWidth, false);

            // pdf doesn't take a polyline method so if it's 2 points then a draw line it is
            if (polyline.Length < 2)
                throw new ArgumentException("polyline.Length is less than 2");
            // Fewer than two points throws only after the conversion loop has run. Exactly two
            // points draw a single line with the pen alone, so any fill colour is ignored and
            // nothing is drawn without a pen.
            if (polyline.Length == 2)
            {
                if (strokepen != null)
                    g.DrawLine(strokepen, polyline[0].X, polyline[0].Y, polyline[1].X, polyline[1].Y);
                return;
            }

            // grebuild points skipping the first
            var points = new List<Xfinium.Pdf.Graphics.PdfPoint>();
            // The path starts at the first point, so the polyline points are taken from index 1.
            for (int i = 1; i < polyline.Length; i++)
            {
                points.Add(new Xfinium.Pdf.Graphics.PdfPoint(polyline[i].X, polyline[i].Y));
            }

            // pdf allows for building polypoints
            var path = new Xfinium.Pdf.Graphics.PdfPath();
            path.StartSubpath(polyline[0].X, polyline[0].Y);
            path.AddPolyLineTo(points.ToArray());

            Xfinium.Pdf.Graphics.PdfBrush fillbrush = null;
            if (!fillColor.IsEmpty && fillColor != Color.Transparent)
                fillbrush = new Xfinium.Pdf.Graphics.PdfBrush(PdfPageWriter.ToPdfColor(fillColor));
            // The subpath is closed only when filling and the first and last points coincide
            // exactly; otherwise the path stays open as given.
            if (fillbrush != null)
            {
                if (
                    polyline[0].X == polyline[polyline.Length - 1].X
                    &&
                    polyline[0].Y == polyline[polyline.Length - 1].Y)
                    path.CloseSubpath();
            }
            g.DrawPath(strokepen, fillbrush, path);
        }

        /// <summary>
        /// Null bitmaps are ignored. Position and size are converted from dots to points, while
        /// rotation passes through in degrees.
        /// </summary>
        public override void DrawBitmap(int pageNumber, Bitmap bitmap, float left, float top, float width, float height, float rotationInDegrees)
        {
            if (bitmap == null)
                return;

            Xfinium.Pdf.Graphics.PdfPageGraphics g = Document.Pages[pageNumber - 1].Graphics;

            double dpi;
            if (!m_page_dpis.TryGetValue(pageNumber, out dpi))
                dpi = 300.0; // Will be wrong but still something?

            left = (float)ToPoints(left, dpi);
            top = (float)ToPoints(top, dpi);
            width = (float)ToPoints(width, dpi);
            height = (float)ToPoints(height, dpi);

            Xfinium.Pdf.Graphics.PdfImage img = null;
            // save the image into a memory stream in jpg format so it can be streamed
            // into PDF

            // It should be relatively quick since is all in memory
            using (var memory = new MemoryStream())
            {
                // The bitmap is encoded as JPEG in memory, so any alpha channel is not carried
                // into the PDF. The stream is rewound so the image reader starts at its first
                // byte.
                bitmap.Save(memory, ImageFormat.Jpeg);
                memory.Position = 0;
                img = new Xfinium.Pdf.Graphics.PdfJpegImage(memory);
            }
            g.DrawImage(img, left, top, width, height, rotationInDegrees);
        }

        /// <summary>
        /// Exposes the underlying Xfinium document through the base class.
        /// </summary>
        public override object PdfDocumentImplementation()
        {
            return Document;
        }

        /// <summary>
        /// Layer groups are added to the display tree before the pre-write event, so handlers see
        /// the finished document; the font cache is cleared only after saving.
        /// </summary>
        public override void Write(string filename)
        {
            if (_optionalContent != null)
                _optionalContent.AddLayersToPdf();
            base.FirePreWriteEvent();
            Document.Save(filename);
            FontCache.ClearCachedDictionary();
        }

        /// <summary>
        /// Same sequence as the file overload, but saving to the caller's stream.
        /// </summary>
        public override void Write(Stream stream)
        {
            if (_optionalContent != null)
                _optionalContent.AddLayersToPdf();
            base.FirePreWriteEvent();
            Document.Save(stream);
            FontCache.ClearCachedDictionary();
        }
    }
}
