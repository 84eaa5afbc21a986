/*
 * Captures geometry to SVG in two ways. The static handler reads a document serial number and an
 * optional viewport from named parameters, renders every object in that document to a temporary
 * SVG file, and returns the file's path through the same parameter object. The hidden command
 * renders only the selected objects in the active viewport and puts the SVG on the Windows
 * clipboard as UTF-8 bytes under an Inkscape SVG format name. Both paths use a 2550 by 3300 layout
 * at resolution 72, with model scale-to-fit turned off.
 */
using System.Drawing;
using System.Text;
using System.IO;
using System.Windows.Forms;

using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Display;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.DocObjects;
using Rhino.Runtime;

namespace Commands.Commands
{
    [Rhino.Commands.CommandStyle(Style.Hidden)]
    public class CopyToClipboardSvgCommand : Command
    {
        public static void SvgToClipboard(object sender, NamedParametersEventArgs args)
        {
            // This can't be part of the Rhino SDK because the clipboard needs app thread
            // affinity and we can't run the sdk on the app thread because the command line
            // print/script isn't thread safe.
            uint docId;
            // When "docId" is absent nothing is captured and "path" is never set, so callers must
            // check for that output.
            if (args.TryGetUnsignedInt("docId", out docId))
            {
                var doc = RhinoDoc.FromRuntimeSerialNumber(docId);
                var viewCapture = new ViewCaptureSettings();
                viewCapture.Document = doc;
                viewCapture.Resolution = 72;
                var paperSize = new Size(2550, 3300);
                // The layout rectangle starts at 0,0 and has the paper's size, so the capture
                // fills the whole page.
                viewCapture.SetLayout(paperSize, new Rectangle(0, 0, paperSize.Width, paperSize.Height));
                viewCapture.SetModelScaleToFit(false);

                var viewport = new RhinoViewport();
                Rhino.DocObjects.ViewportInfo info;
                // Without a "viewport" argument, the new RhinoViewport keeps its default
                // projection.
                if (args.TryGetViewport("viewport", out info))
                {
                    viewport.SetViewProjection(info, true);
                }
                viewport.Size = paperSize;
                // The size is set before zooming, so that the extents of all document objects are
                // fitted to the page's proportions.
                viewport.ZoomBoundingBox(doc.Objects.BoundingBox);
                viewCapture.SetViewport(viewport);

                var xmlDoc = Rhino.Display.ViewCapture.CaptureToSvg(viewCapture);
                // GetTempFileName creates the file, and Save then writes over it. Nothing here
                // deletes it, so the returned path is the only handle to it.
                var tempFile = Path.GetTempFileName();
                xmlDoc.Save(tempFile);

                args.Set("path", tempFile);
            }
        }

        /// <summary>
        /// Only changes the Encoding that the writer reports. The text still goes into the
        /// StringBuilder it wraps, and XmlDocument.Save takes the encoding for the XML declaration
        /// from this property.
        /// </summary>
        private class ExtendedStringWriter : StringWriter
        {
            public ExtendedStringWriter(StringBuilder sb) : base(sb)
            {
            }

            public override Encoding Encoding => Encoding.UTF8;
        }

        public override string EnglishName => "CopySvgToClipboard";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var viewCapture = new ViewCaptureSettings();
            viewCapture.DrawSelectedObjectsOnly = true;
            viewCapture.Resolution = 72;
            var paperSize = new Size(2550, 3300);
            viewCapture.SetLayout(paperSize, new Rectangle(0, 0, paperSize.Width, paperSize.Height));
            viewCapture.SetModelScaleToFit(false);
            // Uses the active view of the document passed to the command, with no projection
            // change or zoom.
            viewCapture.SetViewport(doc.Views.ActiveView.ActiveViewport);

            var xmlDoc = Rhino.Display.ViewCapture.CaptureToSvg(viewCapture);

            // Use an extended StringWriter class so we can get a UTF-8 outpput text and not System.Text.UnicodeEncoding
            var sb = new StringBuilder();
            StringWriter sw = new ExtendedStringWriter(sb);
            xmlDoc.Save(sw);

            string svg = sb.ToString();
            // The declaration now says UTF-8, so these bytes match what the header claims.
            byte[] svgBytes = Encoding.UTF8.GetBytes(svg);

            var ms = new MemoryStream(svgBytes);

            // Clipboard calls must run on the UI thread, which is why this lives in a command
            // rather than in the static handler.
            Clipboard.SetData("image/x-inkscape-svg", ms);

            return Result.Success;
        }
    }
}
