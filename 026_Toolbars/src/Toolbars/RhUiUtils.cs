/*
 * Static drawing and colour helpers for the toolbar code: centring an image in a rectangle, a
 * cheap point distance, scaling or blending RGB colours with clamping, and choosing an ImageFormat
 * from a file extension. The methods are independent of each other and keep no state.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using Rhino;
using Rhino.UI;

namespace Toolbars
{
    static class RhUiUtils
    {
        public static void DrawImageCentered(Graphics g, Image image, Rectangle r)
        {
            // Null graphics or a null image are skipped silently instead of throwing.
            if (g == null || image == null)
                return;

            var size = image.Size;
            // Integer division truncates the offset, so a 15-pixel image in a 20-pixel rectangle
            // sits 2 pixels in; an image larger than r gets a negative offset and spills past its
            // edges.
            var pt = new Point(r.Left + (r.Width - size.Width) / 2, r.Top + (r.Height - size.Height) / 2);
            // Source and destination are the same size, so the image is drawn at its own pixel
            // size and never scaled.
            g.DrawImage(image, Rectangle.FromLTRB(pt.X, pt.Y, pt.X + size.Width, pt.Y + size.Height), 0, 0, size.Width, size.Height, GraphicsUnit.Pixel);
        }

        public static int Distance(Point p1, Point p2)
        {
            // Manhattan distance, so (0,0) to (3,4) gives 7, not 5.
            return Math.Abs(p1.X - p2.X) + Math.Abs(p1.Y - p2.Y);
        }

        public static Color MutateColor(Color col, double factor)
        {
            // Convert.ToInt32 rounds to the nearest integer, with halves going to the even value.
            var r = Convert.ToInt32(col.R * factor);
            var g = Convert.ToInt32(col.G * factor);
            var b = Convert.ToInt32(col.B * factor);
            // Clamping bounds brightened channels: R 200 with factor 1.5 gives 300, stored as 255.
            r = RhinoMath.Clamp(r, 0, 255);
            g = RhinoMath.Clamp(g, 0, 255);
            b = RhinoMath.Clamp(b, 0, 255);
            // The three-argument FromArgb makes the result fully opaque, so the input colour's
            // alpha is dropped.
            return Color.FromArgb(r, g, b);
        }

        public static Color AlphaBlendColors(Color color1, Color color2, int iAlpha)
        {
            // iAlpha is the weight of color1: 255 returns color1, 0 returns color2, and 128
            // blending R 255 with R 0 gives 255*128/255 = 128.
            iAlpha = RhinoMath.Clamp(iAlpha, 0, 255);
            return Color.FromArgb(255,
                (color1.R * iAlpha + color2.R * (255 - iAlpha)) / 255,
                (color1.G * iAlpha + color2.G * (255 - iAlpha)) / 255,
                (color1.B * iAlpha + color2.B * (255 - iAlpha)) / 255);
        }

        public static ImageFormat ImageFormatFromFileName(string filename)
        {
            // Null, empty, extensionless and unrecognised names, including ".png" itself, all fall
            // through to PNG.
            var format = ImageFormat.Png;
            if (!String.IsNullOrEmpty(filename))
            {
                string extension = Path.GetExtension(filename);
                if (!String.IsNullOrWhiteSpace(extension))
                {
                    // Comparisons ignore case, so ".JPG" and ".Jpeg" both map to JPEG, and ".gif"
                    // and ".giff" both map to GIF.
                    if (extension.Equals(".bmp", StringComparison.InvariantCultureIgnoreCase))
                        format = ImageFormat.Bmp;
                    else if (extension.Equals(".emf", StringComparison.InvariantCultureIgnoreCase))
                        format = ImageFormat.Emf;
                    else if (extension.Equals(".Exif", StringComparison.InvariantCultureIgnoreCase))
                        format = ImageFormat.Exif;
                    else if (extension.Equals(".Gif", StringComparison.InvariantCultureIgnoreCase))
                        format = ImageFormat.Gif;
                    else if (extension.Equals(".Giff", StringComparison.InvariantCultureIgnoreCase))
                        format = ImageFormat.Gif;
                    else if (extension.Equals(".ico", StringComparison.InvariantCultureIgnoreCase))
                        format = ImageFormat.Icon;
                    else if (extension.Equals(".jpg", StringComparison.InvariantCultureIgnoreCase))
                        format = ImageFormat.Jpeg;
                    else if (extension.Equals(".jpeg", StringComparison.InvariantCultureIgnoreCase))
                        format = ImageFormat.Jpeg;
                    else if (extension.Equals(".tif", StringComparison.InvariantCultureIgnoreCase))
                        format = ImageFormat.Tiff;
                    else if (extension.Equals(".tiff", StringComparison.InvariantCultureIgnoreCase))
                        format = ImageFormat.Tiff;
                    else if (extension.Equals(".wmf", StringComparison.InvariantCultureIgnoreCase))
                        format = ImageFormat.Wmf;
                }
            }
            return format;
        }
    }
}
