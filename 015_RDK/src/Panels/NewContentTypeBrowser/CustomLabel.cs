/*
 * Paints one text string on a custom-drawn surface, and serves as the type-name label in each list
 * item of the new-content browser. Callers set Text, TextColor, Font and TextAlignment. Setting
 * Text or TextColor repaints at once through Invalidate. Enabling or disabling the control
 * switches the paint color between TextColor and the system disabled-text color. All painting goes
 * through DrawLine, which fills the client area with wrapped, trimmed text.
 */
#pragma warning disable 1591

using System;
using System.Linq;

using Eto.Drawing;
using Eto.Forms;

using Rhino;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.Commands;
using Rhino.Render;

namespace RDK.Panels.NewContentTypeBrowser
{
  /// <summary>
  /// CustomLabel, inspired by the label class from Eto but with more features and more simple and performant/lazy
  /// </summary>
  class CustomLabel : Eto.Forms.Drawable
  {
    private string m_text;
    private Color m_text_color;
    /// <summary>
    /// The color actually used to paint. It is TextColor while enabled and the system disabled-text
    /// color while disabled, so the chosen TextColor survives a disable and enable round trip.
    /// </summary>
    private Color m_draw_text_color;
    private Font m_font;

    WrapMode m_wrap_mode;
    TextAlignment m_text_alignement;
    private Bitmap m_image;
    private Size m_size_thumb;

    public Size ThumbSize { get { return m_size_thumb; } set { m_size_thumb = value; } }
    public TextAlignment TextAlignment { get { return m_text_alignement; } set { m_text_alignement = value; } }
    public WrapMode WrapMode { get { return m_wrap_mode; } set { m_wrap_mode = value; } }
    public Font Font { get { return m_font; } set { m_font = value; } }

    public Color TextColor 
    { 
      get 
      { 
        return m_text_color; 
      } 
      set 
      {
        m_text_color = value;
        // Setting TextColor updates the paint color right away and requests a repaint.
        m_draw_text_color = m_text_color;
        this.Invalidate();
      } 
    }

    public string Text 
    { 
      get 
      { 
        return m_text; 
      } 
      set 
      { 
        m_text = value;
        this.Invalidate();
      } 
    }

    public Bitmap Image
    {
      get { return m_image; }
      set
      {
        if (value != m_image)
        {
          m_image = value;
        }
      }
    }

    #region *** Constructor ***
    public CustomLabel() : base()
    {
      this.Width = 20;
      this.Height = 20;
      TextColor = Eto.Drawing.SystemColors.ControlText;
      this.m_draw_text_color = TextColor;
      var original_font = Eto.Drawing.SystemFonts.Default();
      // Builds a new Font from the system default's family, size, style and decoration instead of
      // holding the default object itself.
      Font = new Eto.Drawing.Font(original_font.Family, original_font.Size, original_font.FontStyle, original_font.FontDecoration);
      // Makes the label focusable, which matters because a selected list item calls Focus on its
      // label.
      this.CanFocus = true;
    }
    #endregion

    protected override void OnEnabledChanged(EventArgs e)
    {
      base.OnEnabledChanged(e);
      if (this.Enabled)
        m_draw_text_color = TextColor;
      else
        m_draw_text_color = Eto.Drawing.SystemColors.DisabledText;
      this.Invalidate();
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      DrawLine(e.Graphics);
    }

    internal void DrawLine(Eto.Drawing.Graphics g)
    {
      var rectangle_bounds = new RectangleF(this.ClientSize);
      // Nothing is drawn while the control has zero width or height, for example before layout has
      // given it a size.
      if (rectangle_bounds.Width > 0 && rectangle_bounds.Height > 0) 
      {
        var f = m_font;
        var c = m_draw_text_color;
        var brush_text = new SolidBrush(c);
        // Only TextAlignment.Left maps to left alignment; Right, Center and any other value draw
        // centered.
        Eto.Drawing.FormattedTextAlignment ali = Eto.Drawing.FormattedTextAlignment.Center;
        if (this.TextAlignment == Eto.Forms.TextAlignment.Left)
          ali = Eto.Drawing.FormattedTextAlignment.Left;
        
        // The text fills the whole client rectangle. It always wraps at words and ends with a
        // character ellipsis when it does not fit.
        g.DrawText(f, brush_text, rectangle_bounds, m_text, Eto.Drawing.FormattedTextWrapMode.Word, ali, Eto.Drawing.FormattedTextTrimming.CharacterEllipsis);
      }
    }
  }
}
