/*
 * A Label used as a section heading: it draws its text plus an etched two-tone horizontal rule in
 * the space the text leaves free. Height, and optionally width, only ever grow to fit the measured
 * text; the constructor's TextChanged hook and OnResize both run that check. AutoSize stays false
 * whatever is assigned to it. OnPaint fills the background, draws the text inside Padding, places
 * one or two rule rectangles according to TextAlign, and then draws a shadow line above a
 * highlight line.
 */
using System.Drawing;
using System.Windows.Forms;
using MIROZO.WinForms;

namespace MIROZO.WinForms
{
  internal sealed class RMAUISeparatorLabel : Label
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components;

    /// <summary>
    /// The AutoSize setter below ignores its value and always stores false, so both assignments
    /// here and the one after InitializeComponent set false. The Font is a new instance built from
    /// the Rhino normal font and its style.
    /// </summary>
    public RMAUISeparatorLabel()
    {
      this.RMAUI_UseSpecialColor = false;
      this.AutoSize = false;
      this.TextAlign = ContentAlignment.MiddleLeft;
      this.Font = new Font(RhinoFont, RhinoFont.Style);

      this.InitializeComponent();

      // This looks like its needed, otherwise a default value of true
      // is used and messes up the formatting
      this.AutoSize = false;

      // Re-measuring on every text change keeps the label from being shorter than new text.
      this.TextChanged += new System.EventHandler(this.MakeAtLeastAsBigAsText);
    }

    /// <summary>
    /// A layout that shrinks the label is undone here. Growing Height raises another resize, but
    /// that second check finds the size large enough and changes nothing.
    /// </summary>
    protected override void OnResize(System.EventArgs e)
    {
      base.OnResize(e);
      MakeAtLeastAsBigAsText();
    }

    private void MakeAtLeastAsBigAsText(object sender, System.EventArgs e)
    {
      MakeAtLeastAsBigAsText();
    }

    private static Font RhinoFont
    {
      get
      {
        return global::Rhino.UI.Fonts.NormalFont;
      }
    }

    /// <summary>
    /// Sizes are only increased, never reduced. Empty text is measured as "Wqj", so an empty label
    /// still gets a full line height with ascenders and descenders. Example: text measured 13.6
    /// high with Padding top 2 and bottom 2 gives (int)13.6 + 4 = 17; a height of 15 becomes 17,
    /// while a height of 20 stays 20.
    /// </summary>
    private void MakeAtLeastAsBigAsText()
    {
      try
      {
        string str = this.Text;
        if (string.IsNullOrEmpty(str))
          str = "Wqj";

        SizeF text_rectf;
        // Reading Handle creates the window handle if it does not exist yet. Any exception in this
        // method is caught and ignored, so the size is then left as it was.
        using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromHwnd(this.Handle))
        {
          text_rectf = graphics.MeasureString(str, RhinoFont);
        }

        int padding_y = this.Padding.Top + this.Padding.Bottom;
        int border_height = (int)text_rectf.Height + padding_y;
        if (this.Height < border_height)
          this.Height = border_height;

        if (this.AutoSizeMinimumWidth)
        {
          int padding_x = this.Padding.Left + this.Padding.Right;
          // When horizontal padding adds up to less than 1, a 4 pixel margin is used instead.
          // Example: a text width of 60.8 with no padding needs (int)60.8 + 4 = 64.
          if (padding_x < 1)
            padding_x = 4;
          int border_width = (int)text_rectf.Width + padding_x;
          if (this.Width < border_width)
            this.Width = border_width;
        }
      }
      catch
      {
      }
    }

    private bool m_AutoSizeMinimumWidth = true;

    /// <summary>
    /// The getter reports the base value, but the setter always writes false, so automatic sizing
    /// can never be turned on and MakeAtLeastAsBigAsText does the sizing instead.
    /// </summary>
    public override bool AutoSize
    {
      get
      {
        return base.AutoSize;
      }
      set
      {
        base.AutoSize = false;
      }
    }

    /// <summary>
    /// Turning this on enlarges the width at once if needed. Turning it off keeps the current
    /// width.
    /// </summary>
    public bool AutoSizeMinimumWidth
    {
      get
      {
        return m_AutoSizeMinimumWidth;
      }
      set
      {
        if (m_AutoSizeMinimumWidth != value)
        {
          m_AutoSizeMinimumWidth = value;
          if (value)
            MakeAtLeastAsBigAsText();
        }
      }
    }

    /// <summary>
    /// When true and the label is enabled, the text is drawn in the HotTrack system colour instead
    /// of ForeColor.
    /// </summary>
    public bool RMAUI_UseSpecialColor { set; get; }

    /// <summary>
    /// In design mode nothing is painted, not even the background. Both brushes are created on
    /// every paint and disposed at the end.
    /// </summary>
    protected override void OnPaint(System.Windows.Forms.PaintEventArgs pe)
    {
      if (this.DesignMode)
        return;

      // Start by painting the background color...
      Brush back_brush = new SolidBrush(this.BackColor);
      Brush fore_brush;

      if (this.Enabled)
        fore_brush = new SolidBrush(this.RMAUI_UseSpecialColor ? Color.FromKnownColor(KnownColor.HotTrack) : this.ForeColor);
      else
        fore_brush = new SolidBrush(Color.FromKnownColor(KnownColor.GrayText));

      pe.Graphics.FillRectangle(back_brush, this.ClientRectangle);

      string text = this.Text;

      RectangleF rect = RectangleF.Empty;
      RectangleF rect2 = RectangleF.Empty;
      if (!string.IsNullOrEmpty(text))
      {
        // Two pixels are added to the measured width, and that width is the gap kept clear of the
        // rule.
        SizeF text_rectf = pe.Graphics.MeasureString(text, RhinoFont);
        StringFormat str_format = new StringFormat();

        text_rectf.Width += 2;

        RectangleF client_mod = new RectangleF(this.ClientRectangle.Left, this.ClientRectangle.Top, this.ClientRectangle.Width, this.ClientRectangle.Height);

        // Left alignments put one rule after the text, and Right alignments put one rule from the
        // left edge up to the text. Center alignments split the leftover width into two rules on
        // either side of the text. The rule runs at half the text height for Top, half the client
        // height for Middle, and half the text height above the bottom for Bottom. Example
        // MiddleCenter: width 200 and text width 48 + 2 = 50 give rect at x 0, width 75, and rect2
        // at x 125, width 75.
        switch (this.TextAlign)
        {
          case ContentAlignment.TopLeft:
            str_format.Alignment = StringAlignment.Near;
            str_format.LineAlignment = StringAlignment.Near;

            rect = new RectangleF(client_mod.Left + text_rectf.Width, client_mod.Top + text_rectf.Height / 2 - 1, client_mod.Width - text_rectf.Width, 2);

            break;
          case ContentAlignment.TopCenter:
            str_format.Alignment = StringAlignment.Center;
            str_format.LineAlignment = StringAlignment.Near;

            rect = new RectangleF(client_mod.Left, client_mod.Top + text_rectf.Height / 2 - 1, (client_mod.Width - text_rectf.Width) / 2, 2);
            rect2 = new RectangleF(rect.Right + text_rectf.Width, rect.Top, rect.Width, rect.Height);

            break;
          case ContentAlignment.TopRight:
            str_format.Alignment = StringAlignment.Far;
            str_format.LineAlignment = StringAlignment.Near;

            rect = new RectangleF(client_mod.Left, client_mod.Top + text_rectf.Height / 2, client_mod.Width - text_rectf.Width, 2);

            break;
          case ContentAlignment.MiddleLeft:
            str_format.Alignment = StringAlignment.Near;
            str_format.LineAlignment = StringAlignment.Center;

            rect = new RectangleF(client_mod.Left + text_rectf.Width, client_mod.Top + client_mod.Height / 2, client_mod.Width - text_rectf.Width, 2);

            break;
          case ContentAlignment.MiddleCenter:
            str_format.Alignment = StringAlignment.Center;
            str_format.LineAlignment = StringAlignment.Center;

            rect = new RectangleF(client_mod.Left, client_mod.Top + client_mod.Height / 2, (client_mod.Width - text_rectf.Width) / 2, 2);
            rect2 = new RectangleF(rect.Right + text_rectf.Width, rect.Top, rect.Width, rect.Height);

            break;
          case ContentAlignment.MiddleRight:
            str_format.Alignment = StringAlignment.Far;
            str_format.LineAlignment = StringAlignment.Center;

            rect = new RectangleF(client_mod.Left, client_mod.Top + client_mod.Height / 2, client_mod.Width - text_rectf.Width, 2);

            break;
          case ContentAlignment.BottomLeft:
            str_format.Alignment = StringAlignment.Near;
            str_format.LineAlignment = StringAlignment.Far;

            rect = new RectangleF(this.ClientRectangle.Left + text_rectf.Width, this.ClientRectangle.Bottom - text_rectf.Height / 2, this.ClientRectangle.Width - text_rectf.Width, 2);

            break;
          case ContentAlignment.BottomCenter:
            str_format.Alignment = StringAlignment.Center;
            str_format.LineAlignment = StringAlignment.Far;

            rect = new RectangleF(this.ClientRectangle.Left, this.ClientRectangle.Bottom - text_rectf.Height / 2, (this.ClientRectangle.Width - text_rectf.Width) / 2, 2);
            rect2 = new RectangleF(rect.Right + text_rectf.Width, rect.Top, rect.Width, rect.Height);

            break;
          case ContentAlignment.BottomRight:
            str_format.Alignment = StringAlignment.Far;
            str_format.LineAlignment = StringAlignment.Far;

            rect = new RectangleF(this.ClientRectangle.Left, this.ClientRectangle.Bottom - text_rectf.Height / 2, this.ClientRectangle.Width - text_rectf.Width, 2);

            break;
        }

        // Text is drawn with ClearType grid fitting on a single line with no wrapping.
        pe.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
        str_format.FormatFlags |= StringFormatFlags.NoWrap;

        // Adjust for our padding.  We put it on the rectangle vs
        // on the graphics object for DrawString because that doesn't
        // seem to work right in .NET
        client_mod.X += this.Padding.Left;
        client_mod.Width -= this.Padding.Left + this.Padding.Right;

        client_mod.Y += this.Padding.Top;
        client_mod.Height -= this.Padding.Top + this.Padding.Bottom;
        pe.Graphics.DrawString(text, RhinoFont, fore_brush, client_mod, str_format);
      }

      // Each pass handles rect, then rect2. Rect2 stays Empty for non-centred alignments. A rule
      // is skipped when it is empty or when text wider than the client leaves it a width of zero
      // or less.
      for (int loop = 0; loop < 2; loop++)
      {
        RectangleF my_rect = (loop < 1) ? rect : rect2;
        if (my_rect.IsEmpty || (my_rect.Width <= 0))
          continue;

        if (my_rect.Left < this.ClientRectangle.Right)
        {
          // A rule is 2 pixels high, so mid is one pixel below its top. Example: Top 20 draws a
          // shadow line at y 20 and a highlight line at y 21.
          float mid = my_rect.Top + my_rect.Height / 2;
          for (float i = my_rect.Top; i < mid; i++)
            pe.Graphics.DrawLine(SystemPens.ButtonShadow,
                     my_rect.Left, i,
                     my_rect.Right, i);
          // Both colours are rebuilt with FromArgb and alpha 255. Color's == operator also
          // compares known-colour identity, so this makes the test depend on the ARGB values
          // alone.
          Color parent_color;
          if (null != this.Parent)
            parent_color = Color.FromArgb(255, this.Parent.BackColor.R, this.Parent.BackColor.G, this.Parent.BackColor.B);
          else
            parent_color = Color.FromArgb(255, SystemColors.Control.R, SystemColors.Control.G, SystemColors.Control.B);
          Color system_highlight = Color.FromArgb(255, SystemColors.ButtonHighlight.R, SystemColors.ButtonHighlight.G, SystemColors.ButtonHighlight.B);
          // On a parent whose background equals the button highlight colour, a highlight line
          // would not show, so the shadow pen is used for both lines.
          Pen high_light_pen = (parent_color == system_highlight) ? SystemPens.ButtonShadow : SystemPens.ButtonHighlight;

          for (float i = mid; i < my_rect.Bottom; i++)
            pe.Graphics.DrawLine(high_light_pen,
                     my_rect.Left, i,
                     my_rect.Right, i);
        }
      }

      back_brush.Dispose();
      fore_brush.Dispose();
    }

    /// <summary>
    /// Releases the components container created in InitializeComponent before the base Label
    /// disposes.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
    }
    #endregion
  }
}
