/*
 * Draws one line of label text that can be clicked: the cursor turns to a pointer over it, and
 * Clicked fires when the mouse is released inside its bounds. Setting Text resizes the width to
 * fit and sets the tooltip. On Windows the normal and disabled colours come from Rhino's
 * appearance settings and are re-read when those settings change, through a handler hooked on load
 * and unhooked on unload. Elsewhere system colours are used. Painting picks the colour from
 * Enabled and centres the text vertically.
 */
using System;
using Rhino.UI;

namespace RDK.Controls
{
  /// <summary>
  /// A custom control used to display the child slot label. Will turn color based on RGB or Adaptive Mode in Mac. In Windows will correctly color the text based on the light/dark adaptive settings.
  /// </summary>
  internal class SubnodeLabel : Eto.Forms.Drawable
  {
    public bool CenteredText { get; set; }
    public Eto.Drawing.Font Font { get; set; }
    public Eto.Drawing.Color TextColor 
    {
      get
      {
        return m_text_color;
      }
      set
      {
        if (m_text_color != value)
        {
          m_text_color = value;
          Invalidate();
        }
      }
    }

    public Eto.Drawing.Color TextColorDisabled
    {
      get
      {
        return m_text_disabled_color;
      }
      set
      {
        if (m_text_disabled_color != value)
        {
          m_text_disabled_color = value;
          Invalidate();
        }
      }
    }
    /// <summary>
    /// Width becomes the measured text width plus 2 pixels, or 20 when the text is empty; for
    /// example, text measuring 57.6 wide gives 59. The width is left unchanged while Font is null.
    /// </summary>
    public string Text { get {
        return m_text;
      }
      set {
        if(m_text != value)
        {
          m_text = value;
          if (Font != null)
            Width = string.IsNullOrEmpty(m_text) ? 20 : (int)Font.MeasureString(m_text).Width + 2;
          ToolTip = m_text;
          Invalidate();
        }
      }
    }

    private string m_text;
    private Eto.Drawing.Color m_text_color = Eto.Drawing.SystemColors.ControlText;
    private Eto.Drawing.Color m_text_disabled_color = Eto.Drawing.SystemColors.DisabledText;
    /// <summary>
    /// Tracks whether AppSettingsChanged is subscribed, so repeated load and unload calls add and
    /// remove the handler once each.
    /// </summary>
    private bool m_app_settings_hook = false;

    public SubnodeLabel()
    {
      // Initial size
      Width = 20;
      Height = 20;
      CenteredText = false;

      // Font scale relative to the system default: 90% off Windows and full size on Windows.
      float font_size = 0.9f;

      // Set up platform-specific tweaks
      if (Rhino.Runtime.HostUtils.RunningOnWindows)
      {
        TextColor = Rhino.ApplicationSettings.AppearanceSettings.GetPaintColor(Rhino.ApplicationSettings.PaintColor.SelectableTextNormal).ToEto();
        TextColorDisabled = Rhino.ApplicationSettings.AppearanceSettings.GetPaintColor(Rhino.ApplicationSettings.PaintColor.SelectableTextDisabled).ToEto();
        font_size = 1.0f;
      }

      Eto.Drawing.Font default_font = Eto.Drawing.SystemFonts.Default();
      Font = new Eto.Drawing.Font(default_font.Family, default_font.Size * font_size, default_font.FontStyle, default_font.FontDecoration);
    }

    protected override void OnLoadComplete(EventArgs e)
    {
      base.OnLoadComplete(e);
      // The handler is added only on Windows, the only platform whose colours come from the
      // appearance settings. Removing it on unload stops the application event from calling into a
      // label that is no longer shown.
      if (Rhino.Runtime.HostUtils.RunningOnWindows && m_app_settings_hook == false)
      {
        Rhino.RhinoApp.AppSettingsChanged += AppSettingsChanged;
        m_app_settings_hook = true;
      }
    }

    protected override void OnUnLoad(EventArgs e)
    {
      base.OnUnLoad(e);
      if (Rhino.Runtime.HostUtils.RunningOnWindows && m_app_settings_hook == true)
      {
        Rhino.RhinoApp.AppSettingsChanged -= AppSettingsChanged;
        m_app_settings_hook = false;
      }
    }

    /// <summary>
    /// Re-reads both paint colours. The property setters repaint only when a colour actually
    /// differs.
    /// </summary>
    void AppSettingsChanged(object sender, EventArgs e)
    {
      var text_color = Rhino.ApplicationSettings.AppearanceSettings.GetPaintColor(Rhino.ApplicationSettings.PaintColor.SelectableTextNormal).ToEto();
      if (TextColor != text_color)
      {
        TextColor = text_color;
        Invalidate();
      }
      text_color = Rhino.ApplicationSettings.AppearanceSettings.GetPaintColor(Rhino.ApplicationSettings.PaintColor.SelectableTextDisabled).ToEto();
      if (TextColorDisabled != text_color)
      {
        TextColorDisabled = text_color;
        Invalidate();
      }
    }

    protected override void OnEnabledChanged(EventArgs e)
    {
      base.OnEnabledChanged(e);
      Invalidate();
    }

    protected override void OnMouseEnter(Eto.Forms.MouseEventArgs e)
    {
      base.OnMouseEnter(e);
      Cursor = new Eto.Forms.Cursor(Eto.Forms.CursorType.Pointer);
      Invalidate();
    }
    protected override void OnMouseLeave(Eto.Forms.MouseEventArgs e)
    {
      base.OnMouseLeave(e);
      Cursor = new Eto.Forms.Cursor(Eto.Forms.CursorType.Arrow);
      Invalidate();
    }
    protected override void OnMouseDown(Eto.Forms.MouseEventArgs e)
    {
      base.OnMouseDown(e);
      // The press is marked handled so the click is decided here on release.
      e.Handled = true;
    }

    protected override void OnMouseUp(Eto.Forms.MouseEventArgs e)
    {
      base.OnMouseUp(e);
      e.Handled = true;
      // A release outside the bounds, such as after dragging off the label, does not fire Clicked.
      if ((new Eto.Drawing.RectangleF(0, 0, Width, Height).Contains(e.Location)))
        OnClicked(e);
    }

    protected void OnClicked(Eto.Forms.MouseEventArgs e)
    {
      Clicked?.Invoke(this, e);
    }

    public event System.EventHandler Clicked;

    protected override void OnPaint(Eto.Forms.PaintEventArgs e)
    {
      base.OnPaint(e);
      DrawText(e.Graphics);
    }

    /// <summary>
    /// Paints the text based on the Adaptive/RGB and Light/Dark 
    /// </summary>
    /// <param name="g"></param>
    internal void DrawText(Eto.Drawing.Graphics g)
    {
      // For vertical centring, diff is the spare height, and the text box runs from diff/2 less an
      // offset down to Height minus diff/2. Example: Height 20 and text height 14 give diff 6, so
      // on Windows (offset 2) the box spans y 1 to 17.
      var size = g.MeasureString(Font, m_text);
      var diff = Height - (int)size.Height;
      Eto.Drawing.Color draw_color = TextColor;
      if (!Enabled)
        draw_color = TextColorDisabled;

      Eto.Drawing.FormattedTextAlignment alignment = Eto.Drawing.FormattedTextAlignment.Left;
      if (CenteredText)
        alignment = Eto.Drawing.FormattedTextAlignment.Center;

      float offset = 1f;//Windows font lowered in height on Light/Dark theme, Mac is spot on
      if (Rhino.Runtime.HostUtils.RunningOnWindows) offset = 2f;

      Eto.Drawing.RectangleF rect = new Eto.Drawing.RectangleF(new Eto.Drawing.PointF(0, (diff/2.0f) - offset), new Eto.Drawing.PointF(Width, Height - (diff / 2.0f)));

      Eto.Drawing.SolidBrush text = new Eto.Drawing.SolidBrush(draw_color);
      // Text wraps by character and is cut with an ellipsis when it overflows the box.
      g.DrawText(Font, text, rect, m_text, Eto.Drawing.FormattedTextWrapMode.Character, alignment, Eto.Drawing.FormattedTextTrimming.CharacterEllipsis);
    }
  }
}
