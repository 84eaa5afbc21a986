namespace RDK.Controls.BreadCrumb
{
    using Eto.Drawing;
    using Rhino.UI;

    /// <summary>
    /// Auxilliary methods to work with graphics (Eto Form)
    /// </summary>
    public static class GraphicsHelper
    {
        /// <summary>
        /// Measure given string
        /// </summary>
        /// <param name="s">Given string</param>
        /// <param name="font">System font instance</param>
        /// <returns></returns>
        public static SizeF MeasureString(string s, Font font)
        {
            // The 1x1 bitmap only supplies a Graphics to measure with. Both are disposed as soon
            // as the size is returned.
            using (var bitmap = new Bitmap(1, 1, PixelFormat.Format32bppRgba))
            using (var graphics = new Graphics(bitmap))
                return graphics.MeasureString(font, s);
        }
    }
}
