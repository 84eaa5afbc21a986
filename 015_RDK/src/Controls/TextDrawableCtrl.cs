/*
 * Paints multi-line text left-aligned 3 pixels from the edge, with the block of lines centred
 * vertically, in a font 90% the size of the system default; on Windows the color follows the
 * configured enabled text paint color. Setting Text or changing Enabled repaints.
 */
using System;
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;

namespace RDK.Controls
{
  using Colors = Eto.Drawing.Colors;
  using Font = Eto.Drawing.Font;
  using SystemFonts = Eto.Drawing.SystemFonts;

  class TextDrawableCtrl : Drawable
  {
    string m_text;

    public string Text
    {
      set { m_text = value; Invalidate (); }
    }

    public override bool Enabled
    {
      set
      {
        if (Enabled == value)
          return;

        base.Enabled = value;

        Invalidate ();
      }
    }

    protected override void OnPaint (PaintEventArgs e)
    {
      base.OnPaint (e);

      DrawLine (e.Graphics);
    }

    internal void DrawLine (Graphics g)
    {
      if (m_text == null)
        return;

      var font = SystemFonts.Default ();
      var color = SystemColors.ControlText;

      if (Rhino.Runtime.HostUtils.RunningOnWindows)
        color = Rhino.ApplicationSettings.AppearanceSettings.GetPaintColor (Rhino.ApplicationSettings.PaintColor.TextEnabled).ToEto ();

      font = new Font (font.Family, font.Size * 0.9f, font.FontStyle, font.FontDecoration);
      // One fixed line height, measured from a sample string, is used for every line.
      var size = g.MeasureString (font, "Test");
      var line_height = size.Height;

      // Blank lines are dropped, so consecutive newlines leave no gaps.
      var p = m_text.Split (new[] { "\n", "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
      if (p != null)
      {
        var height = ClientSize.Height;
        var start = height - (int)(p.Length * line_height);

        var index = 0;
        const int margin = 3;

        foreach (var t in p)
        {
          // Line i sits at half the leftover height plus i line heights plus i pixels; e.g. a
          // 60-high control with 15-pixel lines and two lines draws them at y 15 and 31.
          g.DrawText (font, color, margin, ((start / 2) + (index * line_height)) + index, t);

          index++;
        }
      }
    }
  }
}
