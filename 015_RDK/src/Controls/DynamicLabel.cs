/*
 * Draws one line of label text that falls back to shorter variants when space runs out:
 * DrawControl tries the normal, then the small, then the tiny text and paints the first that fits
 * the client width, centred vertically and trimmed with an ellipsis. Setting NormalText also
 * resizes the control to fit it, with the height from PreferredHeight. On Windows the control
 * listens for application settings changes between load and unload so the color follows the
 * configured paint color; on macOS it uses a smaller system font and system colors.
 */
using System;
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;
using RDK.RenderContent;

namespace RDK.Controls
{
  using Color = Eto.Drawing.Color;

  class DynamicLabel : DragDropDrawableControl
  {
    string m_normal_text;
    string m_small_text;
    string m_tiny_text;
    public Rhino.UI.Controls.ICollapsibleSection Section;

    Font m_font;
    Color m_text_color;

    /// <summary>
    /// True while AppSettingsChanged is subscribed; stops OnLoadComplete from adding the handler
    /// twice and OnUnLoad from removing one that was never added.
    /// </summary>
    private bool m_app_settings_hook;


    public Color TextColor { set { m_text_color = value; Invalidate (); } get { return m_text_color; } }

    /// <summary>
    /// Width is the measured normal text plus 4 pixels; SmallText and TinyText repaint but never
    /// resize.
    /// </summary>
    public string NormalText { set { m_normal_text = value; var font = Font; Size = new Size ((int)MeasureString (m_normal_text, font).Width + 4, PreferredHeight ()); Invalidate (); } get { return m_normal_text; } }
    public Font Font { get { return m_font; } }

    public string SmallText { set { m_small_text = value; Invalidate (); } }
    public string TinyText { set { m_tiny_text = value; Invalidate (); } }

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

    public DynamicLabel ()
    {
      var font = SystemFonts.Default ();
      if (Rhino.Runtime.HostUtils.RunningOnOSX)
      {
        m_font = new Font (font.Family, font.Size * 0.85f, font.FontStyle, font.FontDecoration);   // 7146: Rhino3 - RenderContentList: The font of the column's title is too big.
        TextColor = SystemColors.ControlText;
      }
      else
      {
        m_font = font;
        TextColor = Rhino.ApplicationSettings.AppearanceSettings.GetPaintColor (Rhino.ApplicationSettings.PaintColor.TextEnabled).ToEto ();
      }

      Size = new Size (20, PreferredHeight ());
    }

    /// <summary>
    /// At least 20 pixels, otherwise the height of "Ag" rounded up plus 2; e.g. a measured 17.4
    /// gives 18 + 2 = 20, and 19.1 gives 22.
    /// </summary>
    private int PreferredHeight ()
    {
      return m_font == null ? 20 : Math.Max (20, (int)Math.Ceiling (MeasureString ("Ag", m_font).Height) + 2);
    }

    protected override void OnLoadComplete (EventArgs e)
    {
      base.OnLoadComplete (e);

      if (Rhino.Runtime.HostUtils.RunningOnWindows && !m_app_settings_hook)
      {
        Rhino.RhinoApp.AppSettingsChanged += AppSettingsChanged;
        m_app_settings_hook = true;
      }
    }

    protected override void OnUnLoad (EventArgs e)
    {
      base.OnUnLoad (e);

      if (Rhino.Runtime.HostUtils.RunningOnWindows && m_app_settings_hook)
      {
        Rhino.RhinoApp.AppSettingsChanged -= AppSettingsChanged;
        m_app_settings_hook = false;
      }
    }

    private void AppSettingsChanged (object sender, EventArgs e)
    {
      var paint_color = Rhino.ApplicationSettings.AppearanceSettings.GetPaintColor (Rhino.ApplicationSettings.PaintColor.TextEnabled).ToEto ();
      if (TextColor != paint_color)
      {
        TextColor = paint_color;
        Invalidate ();
      }
    }

    protected override void OnPaint (PaintEventArgs e)
    {
      base.OnPaint (e);

      DrawControl (e.Graphics);
    }

    /// <summary>
    /// On Windows and macOS the color set through TextColor is overwritten here on each paint by
    /// the platform's enabled or disabled text color.
    /// </summary>
    internal void DrawControl (Graphics g)
    {
      string text = "";

      var font = Font;
      var rect = new RectangleF (Size);

      if (Rhino.Runtime.HostUtils.RunningOnWindows)
      {
        if (Enabled)
          m_text_color = Rhino.ApplicationSettings.AppearanceSettings.GetPaintColor (Rhino.ApplicationSettings.PaintColor.TextEnabled).ToEto ();
        else
          m_text_color = Rhino.ApplicationSettings.AppearanceSettings.GetPaintColor (Rhino.ApplicationSettings.PaintColor.TextDisabled).ToEto ();
      }

      if (Rhino.Runtime.HostUtils.RunningOnOSX)
      {
        if (Enabled)
          m_text_color = SystemColors.ControlText;
        else
          m_text_color = SystemColors.DisabledText;
      }

      // Work out the best font size to use.
      var width = (int)MeasureString (m_normal_text, font).Width;
      // The text must be strictly narrower than the client; one exactly as wide falls through to
      // the next variant, and the tiny text is taken without any width check.
      if (width < ClientSize.Width)
        text = m_normal_text;
      else
      {
        width = (int)MeasureString (m_small_text, font).Width;
        if (width < ClientSize.Width)
          text = m_small_text;
        else
        {
          width = (int)MeasureString (m_tiny_text, font).Width;
          text = m_tiny_text;
        }
      }

      // Make sure we don't crash due to any nulls in the above.
      if (text == null)
      {
        // Falls back to the normal text when the chosen variant is unset; with no normal text
        // nothing is drawn.
        if (m_normal_text == null)
          return;
        text = m_normal_text;
      }

      // Resize the rect to fit the string.
      var height = (int)MeasureString (text, font).Height;
      if (height < ClientSize.Height)
      {
        // Centres the text one pixel above the exact middle; e.g. client height 24 and text height
        // 16 move the rect down by 3.
        rect.Offset (0, (ClientSize.Height - height) / 2 - 1);
      }

      // Keeps the rect at least one text line tall so the line is not clipped.
      rect.Height = Math.Max (rect.Height, (int)Math.Ceiling (MeasureString (text, font).Height));

      var brush = new SolidBrush (m_text_color);
      g.DrawText (font, brush, rect, text, FormattedTextWrapMode.Character, FormattedTextAlignment.Left, FormattedTextTrimming.CharacterEllipsis);
    }

    public static SizeF MeasureString (string s, Font font)
    {
      return font.MeasureString (s);
    }
  }
}
