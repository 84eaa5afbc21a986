using System;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Runtime;
using Rhino.UI;
using RDK.Utilities;

namespace RDK.Controls
{
  /// <summary>
  /// Draws the swatch: a checkerboard under the colour so transparency shows, a Windows-only arrow
  /// box, and an optional "varies" overlay. Setters marked as needing invalidation must repaint.
  /// </summary>
  internal class ColorDrawable : DrawableCtrl
  {
    private Color m_BorderColor;
    /*Needs invalidation when set*/
    private Color m_ButtonColor = Colors.Transparent;

    public static readonly float arrow_height = 5.0f;
    public static readonly float arrow_width = 5.0f;
    string m_varies_text = Localization.LocalizeString("Varies", 34);

    /*Needs invalidation when set*/
    private Image m_image;
    /*Needs invalidation when set*/
    private bool m_varies;
    /*Needs invalidation when set*/
    Color m_color;

    /// <summary>
    /// Gets or sets a value indicating whether to draw the varies drawing.
    /// </summary>
    public bool Varies
    {
      get { return m_varies; }
      set
      {
        m_varies = value; 
        Invalidate();
      }
    }

    public Color BackgroundColor
    {
      get { return m_color; }
      set
      {
        m_color = value;
        Invalidate();
      }
    }

    public Image Image
    {
      get { return m_image; }
      set { m_image = value; Invalidate(); }
    }

    /// <summary>
    /// The border color.
    /// </summary>
    public Color BorderColor
    {
      get { return m_BorderColor; }
      set
      {
        // The equality check skips repaints when the same value is set again.
        if (m_BorderColor != value)
        {
          m_BorderColor = value;
          Invalidate();
        }
      }
    }

    /// <summary>
    /// The arrow button background color.
    /// </summary>
    public Color ButtonColor
    {
      get { return m_ButtonColor; }
      set
      {
        if (m_ButtonColor != value)
        {
          m_ButtonColor = value;
          Invalidate();
        }
      }
    }

    /// <summary>
    /// The bounds of the down-arrow.
    /// </summary>
    public RectangleF rect_arrow = RectangleF.Empty;

    /// <summary>
    /// Constructor
    /// </summary>
    public ColorDrawable()
    {
      BorderColor = RdkUtilities.BorderColor_MacWin();
    }

    /// <inheritdoc />
    public override bool Enabled
    {
      set
      {
        // Returns early when unchanged so no repaint is triggered.
        if (Enabled == value)
          return;

        base.Enabled = value;
        Invalidate();
      }
    }

    protected override void Draw(Graphics g)
    {
      float a = arrow_height;
      float b = arrow_width;

      const int gap = 15; // extra width for the down arrow

      Color borderColor = Enabled ? BorderColor : Colors.LightGrey;

      const float arrow_x_offset = 4; // offset from the right edge of the button for the down arrow.

      // With width 5 and offset 4 on a 60-wide control, the arrow tip sits at x 51 and spans 48.5
      // to 53.5.
      float arrow_start_x = Width - b - arrow_x_offset;
      float leftUpperArrowX = arrow_start_x - b / 2;
      float rightUpperArrowX = arrow_start_x + b / 2;

      float upperY = Height / 2 - a / 2;
      float lowerY = Height / 2 + a / 2;

      
      var parentbounds = Size;
      // Only Windows reserves the arrow strip on the right; other platforms draw their own arrow,
      // so the swatch spans the full width there.
      if (HostUtils.RunningOnWindows)
        parentbounds.Width -= gap;
      // Shrinks by one pixel so the border drawn at the right and bottom edges stays inside the
      // control.
      parentbounds.Width--;
      parentbounds.Height--;
      var rect = new RectangleF(new PointF(0, 0), parentbounds);

      // The rectangle around the down arrow.
      rect_arrow = new RectangleF(new PointF(rect.Right, 0), new SizeF(gap - 1, rect.Height));

      // Four squares span the height. For a 20-high rect the squares are 5 wide, and a width of 45
      // gives 9 columns.
      float chunkSize = rect.Height / 4.0f;
      float w = rect.Width / chunkSize;
      float h = rect.Height / chunkSize + 1 /*to make sure we draw one row over the edge*/;
      bool same = false;
      for (int j = 0; j < h; j++)
      {
        // Each row starts on the opposite phase, which produces the checker pattern.
        same = j%2 == 0;
        for (int i = 0; i < w; i++)
        {
          same = !same;
          SolidBrush b1;
          if (same)
            b1 = new SolidBrush(Colors.LightGrey);
          else
            b1 = new SolidBrush(Colors.Snow);
          float x1 = rect.Left + 1 + chunkSize*i;
          float y1 = rect.Top + 1 + chunkSize*j;
          float xs = chunkSize;
          float ys = chunkSize;
          // Clips the last row and column so squares never spill past rect.
          if (y1 + ys > rect.Height + rect.Top)
            ys = rect.Height + rect.Top - y1;
          if (x1 + xs > rect.Right)
            xs = rect.Right - x1;
          g.FillRectangle(b1, x1, y1, xs, ys);
        }
      }

      // Disabled swatches show only the checkerboard, with no colour over it.
      if (Enabled)
        g.FillRectangle(m_color, rect.Left, rect.Top, rect.Width, rect.Height+1);

      // draw custom down arrow if running on Windows.
      if (HostUtils.RunningOnWindows)
      {
        g.FillRectangle(ButtonColor, rect_arrow); // fill rectangle rect_arrow with self.buttonColor
        if (HostUtils.RunningInDarkMode && !Enabled)
          g.FillRectangle(Colors.LightGrey, rect_arrow);
        g.DrawRectangle(borderColor, rect_arrow);

        Pen arrow_pen = new Pen(RdkUtilities.TextColor(), 1);

        g.DrawLine(arrow_pen, arrow_start_x, lowerY-2, leftUpperArrowX, upperY); // left-side "less than" line
        g.DrawLine(arrow_pen, arrow_start_x, lowerY-2, rightUpperArrowX, upperY); // right-side "less than" line
      }

      // draw image, if any
      if (m_image != null && !m_varies && Enabled)
      {
        const float iw = 2;
        const float ir = 2;
        g.DrawImage(m_image,iw,ir);
      }

      // draw custom 'varies' rendering
      if (m_varies)
      {
        // The white fill hides the colour and checkerboard underneath.
        g.FillRectangle(Colors.White, rect);
        g.DrawRectangle(borderColor, rect);
        var msize = g.MeasureString(SystemFonts.Default(), m_varies_text);
        var mheight = msize.Height;
        var mwidth = msize.Width;
        var coordY = ((Height - mheight)/2);
        // The text is drawn only when it fits with 2 px to spare; otherwise the half-white,
        // half-black triangles stand in for it.
        if (mwidth + 2 < Width)
        {
          // Offsets rect so the text sits vertically centred in the control.
          rect.Top += coordY;
          rect.Height = Math.Max(rect.Height, (float) Math.Ceiling(mheight)); // doesn't get computed right for some reason
          var textColor = new SolidBrush(Colors.Black);
          g.DrawText(SystemFonts.Default(), textColor, rect, m_varies_text, FormattedTextWrapMode.Character, FormattedTextAlignment.Center, FormattedTextTrimming.WordEllipsis);
        }
        else
        {
          PointF[] leftPoints = new PointF[4];
          leftPoints[0] = new PointF(rect.Left, rect.Top);
          leftPoints[1] = new PointF(rect.Height, rect.Top);
          leftPoints[2] = new PointF(rect.Width, rect.Height);
          leftPoints[3] = new PointF(rect.Left, rect.Top);

          PointF[] rightPoints = new PointF[4];
          rightPoints[0] = new PointF(rect.Width, rect.Height);
          rightPoints[1] = new PointF(rect.Left, rect.Height);
          rightPoints[2] = new PointF(rect.Width, rect.Top);
          rightPoints[3] = new PointF(rect.Width, rect.Height);
          g.FillPolygon(Colors.White, leftPoints);
          g.FillPolygon(Colors.Black, rightPoints);
        }
      }

      // The border is drawn last so nothing painted before it covers it.
      g.DrawRectangle(borderColor, rect);
    }
  }
}
