/*
 * Provides a time-of-day slider on top of DateTimeSlider: a slider position from 0 to 1 maps to
 * hours 0 to 24 of the current date. It draws hour labels 1 to 23 under the track, in 12-hour form
 * when the culture's short time pattern has no "H". ValueFromDateTime and ModifyDateTimeForValue
 * convert in opposite directions.
 */
using System;
using Rhino.Resources;
using RDK.Utilities;
using Eto.Drawing;
using System.Globalization;

namespace RDK.Controls
{
    /// <summary>
    /// Event data carrying which kind of date/time change happened.
    /// </summary>
    class DateTimeChangedEvent : EventArgs
    {
        public DateTimeChangedType Type;
    }

    class TimeSlider : DateTimeSlider
    {
        /// <summary>
        /// Uses 12-hour labels when the current culture's short time pattern contains no 24-hour
        /// "H" specifier.
        /// </summary>
        private bool WantAMPM() { return !DateTimeFormatInfo.CurrentInfo.ShortTimePattern.Contains("H"); }

        protected override void DrawDecorations(Graphics g, RectangleF rect)
        {
            var font = EtoFonts.SmallFont;

            // The outline colour is the background colour scaled to 93% in each channel, with full
            // alpha.
            var outline = new Color(BackgroundColor.R * 0.93f, BackgroundColor.G * 0.93f, BackgroundColor.B * 0.93f, 1f);

            RectangleF r = rect;

            // Draws a one-pixel strip along the bottom edge.
            r.Top = r.Bottom - 1; g.FillRectangle(outline, r);

            r = rect;
            r.Left = r.Left + 1; g.FillRectangle(outline, r);
            r = rect;
            r.Left = r.Right - 1; g.FillRectangle(outline, r);

            RectangleF frect = rect;    // The rectangle to draw into inside the outline

            DeflateRect(ref frect, 1f, 0f, 1f, 1f);

            RectangleF hintBox = new RectangleF(0f, 0f, 0f, 0f);

            float rw = frect.Width;
            for (int i = 1; i < 24; i++)
            {
                // In 12-hour mode, ((i + 11) % 12) + 1 maps 12 to 12 and 13 to 1, so the labels
                // run 1 to 11, 12, then 1 to 11.
                int hh = WantAMPM() ? ((i + 11) % 12) + 1 : i;

                string txt = hh.ToString();
                var sz = g.MeasureString(font, txt);

                // Label i sits at i/24 of the width; for example, hour 6 sits a quarter of the way
                // along.
                frect.Left = rect.Left + i * rw / 24f;
                frect.Right = frect.Left + sz.Width;

                frect.Offset(-frect.Width / 2f, 0); // Center the hint on the hour mark

                // A label that would overlap the last drawn label is skipped, so narrow sliders
                // show fewer hours.
                if (frect.Intersects(hintBox))
                    continue;

                var y = (frect.Height - sz.Height) / 2f;
                g.DrawText(font, Colors.Black, (frect.Center.X - (sz.Width / 2)), frect.Top + y, txt);
                hintBox = frect;
            }
        }

        protected override void ModifyDateTimeForValue(float t, ref DateTime dt)
        {
            // Clamps to one second before the end of the day, so t * 24 stays just under 24 hours.
            if (t > (1f - (1f / (24f * 60f * 60f))))
            {
                t = 1f - (1f / (24f * 60f * 60f));
            }

            // The date parts are copied into locals because DateTime properties cannot be passed
            // by ref.
            int h = 0, m = 0, s = 0, year = dt.Year, month = dt.Month, day = dt.Day; //we must not pass a DateTime property as reference to our utility function
            RdkUtilities.DecimalHoursToHms(t * 24d, ref h, ref m, ref s, ref year, ref month, ref day);
            try
            {
                // An invalid combination of parts leaves dt unchanged instead of throwing.
                dt = new DateTime(year, month, day, h, m, s, dt.Kind);
            }
            catch { } // Must ignore out of range exceptions here as there's nothing else we can do.
        }

        /// <summary>
        /// The inverse mapping: decimal hours divided by 24, so 06:00 gives 0.25.
        /// </summary>
        protected override float ValueFromDateTime(DateTime dt) { return (float)RdkUtilities.DecimalHoursFromTime(dt) / 24f; }
    }
}
