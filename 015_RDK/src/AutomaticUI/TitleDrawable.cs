/*
 * Paints one line of title text followed by a thin horizontal rule. Setting Text or TextColor
 * invalidates the control. Enabling or disabling it swaps the drawing colour between TextColor and
 * the system disabled text colour. When left-aligned text is wider than the control, a binary
 * search shortens it with an ellipsis and the full text is offered as a tooltip.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino.Runtime;
using Rhino.UI;
using System;

namespace RDK.AutomaticUI
{
    internal class TitleDrawable : Drawable
    {
        private string m_text;
        private Color m_text_color;
        /// <summary>
        /// Colour actually used for painting: TextColor while enabled, and the system disabled text
        /// colour while disabled.
        /// </summary>
        private Color m_draw_text_color;
        private Font m_font;
        private bool m_bCenteredText;
        private Color m_line_color;

        public bool CenteredText
        {
            get { return m_bCenteredText;}
            set { m_bCenteredText = value;}
        }

        public Font Font
        {
            get { return m_font;}
            set { m_font = value;}
        }

        public Color TextColor
        {
            get { return m_text_color; }
            set {
                m_text_color = value;
                m_draw_text_color = m_text_color;
                Invalidate();
            }
        }

        public string Text
        {
            get { return m_text; }
            set {
                m_text = value;
                Invalidate();
            }
        }

        public TitleDrawable()
        {
            Width = 20;
            Height = 20;
            CenteredText = false;

            // On Windows the appearance settings' text colour replaces the system colour as the
            // starting text colour.
            TextColor = SystemColors.ControlText;
            if (HostUtils.RunningOnWindows)
            {
                TextColor = Rhino.ApplicationSettings.AppearanceSettings.GetPaintColor(Rhino.ApplicationSettings.PaintColor.TextEnabled).ToEto();
            }
            m_draw_text_color = TextColor;


            var sys_font = SystemFonts.Default();
            Font = new Font(sys_font.Family, sys_font.Size, sys_font.FontStyle, sys_font.FontDecoration);
            if (HostUtils.RunningOnOSX)
            {
                // The rule colour depends on the platform: ControlText at 0.125 alpha on macOS,
                // and on Windows the native expander-header line colour with its alpha forced to
                // 255.
                m_line_color = new Color(SystemColors.ControlText, 0.125f);
            }
            if(HostUtils.RunningOnWindows)
            {
                var argb = UnsafeNativeMethods.CRhinoUiPaintManager_DrawExpanderHeaderDefaultColor(UnsafeNativeMethods.PaintManagerExpanderHeaderDefaultColorPart.Line_Color);
                System.Drawing.Color system_color = System.Drawing.Color.FromArgb(argb);
                m_line_color = Color.FromArgb((int)system_color.R, (int)system_color.G, (int)system_color.B, 255);
            }
        }


        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            if (Enabled)
            {
                m_draw_text_color = TextColor;
            }
            else
            {
                m_draw_text_color = SystemColors.DisabledText;
            }
            Invalidate();
        }


        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            DrawLine(e.Graphics);
        }

        public int TextWidth()
        {
            // Null or empty text measures 0. Otherwise the measured width is rounded up and one
            // pixel is added, so 41.2 becomes 43.
            if(string.IsNullOrEmpty(m_text))
            {
                return 0;
            }
            return (int)Math.Ceiling(m_font.MeasureString(m_text).Width) + 1;
        }

        private static string TruncatedText(Graphics g, Font font, string text, float width)
        {
            // Start by assuming that we can fit half the string
            int min = 0;
            int max = text.Length;
            // Finds the longest prefix that still fits with an ellipsis appended. For 8 characters
            // where 5 fit, c goes to 4 (fits), then 6 (too wide, so max becomes 5), then 5 (fits),
            // giving a 5-character prefix plus the ellipsis. Rounding c up keeps the loop moving
            // when min and max are one apart. If nothing fits, only the ellipsis is returned.
            while (min < max)
            {
                // Find the number of characters between min and max
                int c = ((min + max + 1) / 2);
                // Try adding half those characters to what we already know fits
                float w = g.MeasureString(font, text.Substring(0, c) + "…").Width;
                if (w <= width)
                {
                    // If it fits, update the minimum accordingly
                    min = c;
                }
                else
                {
                    // Otherwise update the maximum
                    max = c - 1;
                }
            }
            return text.Substring(0, min).TrimEnd() + "…";
        }

        private void ShowFullTextToolTip(bool cutShort)
        {
            string ttip = cutShort ? m_text : null;
            // Null and empty count as the same tooltip, and it is assigned only when it changes,
            // since this runs on every paint.
            if ((ToolTip ?? "") != (ttip ?? ""))
            {
                ToolTip = ttip;
            }
        }

        internal void DrawLine(Graphics g)
        {
            // add a thin line to match with the section header
            var font = m_font;
            var text = m_text;
            var str_size = g.MeasureString(font, text);
            float ascent = str_size.Height;
            float advance = str_size.Width;
            
            // The spare width and height around the measured text are halved to centre it when
            // CenteredText is set; that mode draws no rule.
            int mid_x = ClientSize.Width - (int)advance;
            int mid_y = ClientSize.Height;
            int rem_y = mid_y - (int)ascent;

            if (m_bCenteredText)
            {
                g.DrawText(font, m_draw_text_color, mid_x/2, rem_y/2, text);
            }
            else
            {
                bool cutShort = !string.IsNullOrEmpty(text) && advance > ClientSize.Width;
                if (cutShort)
                {
                    // The text is shortened only when it is non-empty and wider than the client
                    // area. Its width is then measured again so the rule starts after the
                    // shortened text.
                    text = TruncatedText(g, font, text, ClientSize.Width);
                    advance = g.MeasureString(font, text).Width;
                }
                ShowFullTextToolTip(cutShort);
                g.DrawText(font, m_draw_text_color, 0.0f, rem_y/2, text);

                // The rule starts 10 pixels after the text and runs to the control's width, one
                // pixel below the vertical middle.
                g.DrawLine(m_line_color, (advance + 10), mid_y / 2 + 1f, (float)Width, mid_y / 2 + 1f);
            }
        }

    }
}
