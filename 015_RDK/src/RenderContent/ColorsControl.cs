/*
 * Paints a one-line legend of four colored swatches, each followed by its channel name, in red,
 * green, blue, alpha order. The owner sets the public color and bold fields and then calls
 * Invalidate. OnPaint hands the graphics to DrawLine, which moves a running x offset from left to
 * right. Each label's position therefore depends on the measured widths of the labels before it.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;
using RDK.Utilities;
using RDK.Controls;
using RDK.Panels.CustomCurveDlg;

namespace RDK.RenderContent
{
  /// <summary>
  /// colors control class
  /// </summary>
  class ColorsControl : Drawable
  {
    public bool REnabled = false;
    public bool GEnabled = false;
    public bool BEnabled = false;
    public bool AEnabled = false;

    /// <summary>
    /// Each flag picks the bold system font instead of the default one for that channel's label,
    /// which also changes its measured width and so shifts every swatch after it.
    /// </summary>
    public bool RDrawBoldName = false;
    public bool GDrawBoldName = false;
    public bool BDrawBoldName = false;
    public bool ADrawBoldName = false;

    /// <summary>
    /// Each color fills both the channel's swatch and its label text.
    /// </summary>
    public Color RColor;
    public Color GColor;
    public Color BColor;
    public Color AColor;

    private string m_red_text = Rhino.UI.Localization.LocalizeString("Red", 1073);
    private string m_green_text = Rhino.UI.Localization.LocalizeString("Green", 1074);
    private string m_blue_text = Rhino.UI.Localization.LocalizeString("Blue", 1075);
    private string m_alpha_text = Rhino.UI.Localization.LocalizeString("Alpha", 1076);

    public ColorsControl()
    {
      // DrawLine centers everything against this height: with 25 and 8-pixel squares, each swatch
      // top is (25 - 8) / 2 = 8 by integer division.
      Height = 25;
    }

    public override bool Enabled
    {
      set
      {
        // Invalidates only when the value actually changes, so setting the same state again does
        // not trigger a repaint.
        if (Enabled != value)
        {
          base.Enabled = value;
          Invalidate();
        }
      }
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      DrawLine(e.Graphics);
    }

    internal void DrawLine(Graphics g)
    {
      // width is the running x cursor. Example: the red swatch is drawn at x = 4, its text at 4 +
      // 8 + 4 = 16, and the green swatch starts at 16 + red text width + 4.
      int width = 0;
      int xpad = 4;

      width += xpad;

      int square_width = 8;

      var font = RDrawBoldName ? SystemFonts.Bold(null, FontDecoration.None) : SystemFonts.Default();
      var square = new Rectangle(width, (Height - square_width) / 2, square_width, square_width);

      width += square_width;
      width += xpad;

      var text_size = RdkUtilities.MeasureString(m_red_text, font);
      g.FillRectangle(RColor, square);
      // Text is vertically centered from its measured height, then raised by one pixel.
      g.DrawText(font, RColor, width, ((Height - text_size.Height) / 2f) - 1.0f, m_red_text);
      // The measured width is truncated to int before advancing, so fractional widths are dropped
      // from the running offset.
      width += (int)text_size.Width + xpad;

      font = GDrawBoldName ? SystemFonts.Bold(null, FontDecoration.None) : SystemFonts.Default();
      square = new Rectangle(width, (Height - square_width) / 2, square_width, square_width);
      width += square_width;
      width += xpad;
      text_size = RdkUtilities.MeasureString(m_green_text, font);
      g.FillRectangle(GColor, square);
      g.DrawText(font, GColor, width, ((Height - text_size.Height) / 2f) - 1.0f, m_green_text);
      width += (int)text_size.Width + xpad;

      font = BDrawBoldName ? SystemFonts.Bold(null, FontDecoration.None) : SystemFonts.Default();
      square = new Rectangle(width, (Height - square_width) / 2, square_width, square_width);
      width += square_width;
      width += xpad;
      text_size = RdkUtilities.MeasureString(m_blue_text, font);
      g.FillRectangle(BColor, square);
      g.DrawText(font, BColor, width, ((Height - text_size.Height) / 2f) - 1.0f, m_blue_text);
      width += (int)text_size.Width + xpad;

      font = ADrawBoldName ? SystemFonts.Bold(null, FontDecoration.None) : SystemFonts.Default();
      square = new Rectangle(width, (Height - square_width) / 2, square_width, square_width);
      width += square_width;
      width += xpad;
      text_size = RdkUtilities.MeasureString(m_alpha_text, font);
      g.FillRectangle(AColor, square);
      g.DrawText(font, AColor, width, ((Height - text_size.Height) / 2f) - 1.0f, m_alpha_text);
      width += (int)text_size.Width + xpad;


    }
  }
}
