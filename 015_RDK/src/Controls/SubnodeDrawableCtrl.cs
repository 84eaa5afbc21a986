/*
 * Paints one line of text centred horizontally and vertically in a font 90% the size of the system
 * default, grayed when disabled. The Text and TextColor setters, enabling changes and load
 * completion all trigger a repaint, and TextWidth measures with the same font so callers can size
 * the control to the text.
 */
using System;
using Eto.Drawing;
using Eto.Forms;

namespace RDK.Controls
{
  using Colors = Eto.Drawing.Colors;
  using Font = Eto.Drawing.Font;
  using SizeF = Eto.Drawing.SizeF;
  using SystemFonts = Eto.Drawing.SystemFonts;

  class SubnodeDrawableCtrl : Drawable
  {
    string m_text;
    Color m_text_color = SystemColors.ControlText;
    
    public Color TextColor
    {
      set
      {
        m_text_color = value;
        Invalidate ();
      }
    }

    public string Text
    {
      set
      {
        m_text = value;
        Invalidate ();
      }
    }

    protected override void OnEnabledChanged (EventArgs e)
    {
      base.OnEnabledChanged (e);

      Invalidate ();
    }

    protected override void OnPaint (PaintEventArgs e)
    {
      base.OnPaint (e);

      DrawLine (e.Graphics);
    }

    protected override void OnLoadComplete (EventArgs e)
    {
      base.OnLoadComplete (e);

      Invalidate ();
    }

    public int TextWidth ()
    {
      if (string.IsNullOrEmpty (m_text))
        return 0;

      var font = SystemFonts.Default ();
      using (var new_font = new Font (font.Family, font.Size * 0.9f, font.FontStyle, font.FontDecoration))
      {
        var size = new_font.MeasureString (m_text);
        // Rounded up plus one pixel, e.g. 41.2 becomes 43; null or empty text gives 0.
        return (int)Math.Ceiling (size.Width) + 1;
      }
    }

    internal void DrawLine (Graphics g)
    {
      if (m_text == null)
        return;

      if (ClientSize.Width <= 0 || ClientSize.Height <= 0) // These conditions happen sometimes
        return;

      var font = SystemFonts.Default ();
      var color = Enabled ? m_text_color : SystemColors.DisabledText;

      font = new Font (font.Family, font.Size * 0.9f, font.FontStyle, font.FontDecoration);
      var size = g.MeasureString (font, m_text);
      var line_height = size.Height;

      // Vertical middle alignment
      var text_offset = (ClientSize.Height - line_height) / 2;

      var brush = new SolidBrush (color);

      var rect = new RectangleF (ClientSize);
      // Half the leftover height puts the line in the middle, e.g. a 24-high control with a
      // 16-pixel line starts at 4.
      rect.Top = text_offset;
      // At least one full line tall so a short control still shows the text, trimmed with an
      // ellipsis when too wide.
      rect.Height = Math.Max (rect.Height, (float)Math.Ceiling (line_height));

      g.DrawText (font, brush, rect, m_text, FormattedTextWrapMode.Character, FormattedTextAlignment.Center, FormattedTextTrimming.WordEllipsis);
    }
  }
}
