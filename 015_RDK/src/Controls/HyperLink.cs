using Eto.Drawing;
using Eto.Forms;


namespace RDK.Controls
{
  /// <summary>
  /// Class for link-style button, a clickable text link about 90% the size
  /// of the basic font. Colors are changed automatically when mouse is over
  /// the control. If the control is disabled, colors change to reflect a 
  /// standard disabled look.
  /// </summary>
  class HyperLink : Drawable
  {
    string m_text;
    Color m_text_color;
    Color m_draw_text_color;
    Font m_font;
    bool m_bCenteredText;

    public bool CenteredText 
    {
      get { return m_bCenteredText; }
      set
      {
        m_bCenteredText = value;
      }
    }

    public Font Font
    {
      get
      {
        return m_font;
      }
      set
      {
        m_font = value;
      }
    }

    /// <summary>
    /// Setting the color also sets the draw color at once, so a change made while the mouse is over
    /// the link or the control is disabled overrides the hover or disabled color until the next
    /// state change.
    /// </summary>
    public Color TextColor
    {
      get { return m_text_color; }
      set
      {
        m_text_color = value;
        m_draw_text_color = m_text_color;
      }
    }

    public string Text
    {
      set
      {
        m_text = value;
        Invalidate();
      }
    }
    
    public HyperLink()
      : base()
    {
      Width = 20;
      Height = 20;

      // Defaults.
      CenteredText = false;

      // Setting TextColor already sets the draw color, so the next assignment repeats it.
      TextColor = SystemColors.ControlText;

      m_draw_text_color = TextColor;

      Font fdefault = SystemFonts.Default();
      // The link font is 90% of the default system font size, e.g. a 10 pt default gives 9 pt.
      Font = new Font(fdefault.Family, fdefault.Size * 0.9f, fdefault.FontStyle, fdefault.FontDecoration);
    }

    protected override void OnEnabledChanged(System.EventArgs e)
    {
      base.OnEnabledChanged(e);

      // Change color according to enabled state.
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

    protected override void OnMouseLeave(MouseEventArgs e)
    {
      base.OnMouseLeave(e);
      if (Enabled)
      {
        m_draw_text_color = TextColor;
        // Hover state is shown by underline only; the font is rebuilt because the decoration is
        // set through the constructor.
        Font = new Font(Font.FamilyName, Font.Size, Font.FontStyle, FontDecoration.None);

        Invalidate();
      }
    }

    protected override void OnMouseEnter(MouseEventArgs e)
    {
      base.OnMouseEnter(e);
      if (Enabled)
      {
        m_draw_text_color = SystemColors.LinkText;
        Font = new Font(Font.FamilyName, Font.Size, Font.FontStyle, FontDecoration.Underline);

        Invalidate();
      }

    }

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      DrawLine(e.Graphics);
    }

    /// <summary>
    /// Internal routine called from OnPaint() and derived classes to
    /// draw the control and its text appropriately given the control
    /// state.
    /// </summary>
    /// <param name="g">Graphics context for drawing.</param>
    internal void DrawLine(Graphics g)
    {
      RectangleF rectangle1 = new RectangleF(ClientSize);

      // Draw the text near the middle of the control vertically.
      Font f = m_font;
      // The text is measured with the current font, so hover underlining does not change its
      // position.
      SizeF size = g.MeasureString(f, m_text);
      float height = size.Height;
      float width = size.Width;
      
      // Free horizontal space; integer division by 2 centers it, e.g. a 100 px client with 60 px
      // text gives x = 20.
      var w = this.ClientSize.Width - (int)width;
      var h = this.ClientSize.Height;

      // Vertical offset is half the leftover height, e.g. 20 px high with 14 px text gives y = 3.
      var height_diff = h - (int)height;

      if (m_bCenteredText == true)
        g.DrawText(f, m_draw_text_color, (float)(w / 2), (float)(height_diff / 2), m_text);
      else
        g.DrawText(f, m_draw_text_color, 2, (float)(height_diff / 2), m_text);
    }
  }
}
