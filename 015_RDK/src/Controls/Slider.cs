/*
 * Paints a percentage-style slider: a rounded border, a track filled up to the current value, and
 * the value text. The text sits either on a marker box that moves along the track or, when the
 * control is too narrow for a marker, in the middle of the track. When Varies is set, it shows the
 * localized word "varies" instead. Margins, the current point and the value-to-pixel mapping come
 * from SliderBase. Draw rewrites m_rect and m_marker_bounds on each paint. Four helpers build
 * five-point pointer shapes above or below the value position.
 */
using Eto.Drawing;
using Rhino.UI;
using System;
using System.Linq;

namespace RDK.Controls
{
  /// <summary>
  /// The slider control
  /// </summary>
  class Slider : SliderBase
  {
    
    /// <summary>
    /// Gets or sets a value indicating whether the 
    /// percentage symbol is displayed when the user
    /// sets a value on this control. Defaults to 
    /// true.
    /// </summary>
    public bool UsePercentageSign = true;

    /// <summary>
    /// Gets or sets the name of the parameter being edited
    /// by this control. This should match the RenderContent's
    /// parameter name and is used when recording undo operations.
    /// </summary>
    public string Param = "";

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="SettingsName"></param>
    public Slider(string SettingsName = "")
      : base(SettingsName)
    {
      // The margins are set before the height is computed, so they count toward it.
      top_to_border = 2;
      bottom_to_border = 2;

      left_to_border = 4;

      // The height fits one line of digits plus the margins and 2 spare pixels, and is never below
      // 22; text 15.2 pixels high gives 16+2+2+2 = 22.
      this.Height = Math.Max(22, (int)Math.Ceiling(number_font.MeasureString("0").Height) + top_to_border + bottom_to_border + 2);
    }

    /// <summary>
    /// Draws a rounded <c>RectangleF</c>.
    /// </summary>
    /// <param name="bounds"></param>
    /// <param name="radius"></param>
    /// <returns></returns>
    static GraphicsPath RoundedRect(RectangleF bounds, int radius)
    {
      // The arc box is a diameter-sized square moved from corner to corner. The arcs run clockwise
      // from the top-left at 180 degrees, and CloseFigure adds the final left edge.
      int diameter = radius * 2;
      Size size = new Size(diameter, diameter);
      RectangleF arc = new RectangleF(bounds.Location, size);
      GraphicsPath path = new GraphicsPath();

      // A zero radius would give empty arcs, so a plain rectangle is used instead.
      if (radius == 0)
      {
        path.AddRectangle(bounds);
        return path;
      }
      path.AddArc(arc, 180, 90);
      arc.X = bounds.Right - diameter;
      path.AddArc(arc, 270, 90);
      arc.Y = bounds.Bottom - diameter;

      path.AddArc(arc, 0, 90);
      arc.X = bounds.Left;
      path.AddArc(arc, 90, 90);
      path.CloseFigure();
      return path;
    }

    /// <summary>
    /// Fits the supplied frame to be one line high, adjusting the height if necessary.
    /// Useful when making room for text in a small, but variable height frame.
    /// </summary>
    /// <param name="frame"></param>
    /// <param name="text_size"></param>
    /// <returns></returns>
    static RectangleF FitOneLine(RectangleF frame, SizeF text_size)
    {
      // The frame only grows, to the text height rounded up; Top stays put, so a short frame
      // extends downward.
      float needed_height = (float)Math.Ceiling(text_size.Height);
      if (frame.Height < needed_height)
      {
        frame.Height = needed_height;
      }

      return frame;
    }

    /// <summary>
    /// Draws the control into the given graphics context.
    /// </summary>
    /// <param name="g"></param>
    public override void Draw(Graphics g)
    {
      // Corner radius in pixels, shared by the border, the track and the filled part.
      int CORNER_SIZE = Rhino.Runtime.HostUtils.RunningOnOSX ? 4 : 3;

      int topToBorder_ = top_to_border;
      // When the slider can't change, the top margin is dropped and the border starts at the top
      // of the control.
      if (AllowSliderToChange == false)
      {
        topToBorder_ = 0;
      }

      // Border box example: width 200 with left margin 4 leaves 200-9 = 191; height 22 with
      // margins 2 and 2 leaves 17; the box sits at (4, 2).
      Size size = this.Size;
      size.Width -= left_to_border * 2+1;
      size.Height -= topToBorder_ + bottom_to_border+1;
      RectangleF bounds = new RectangleF(new PointF(left_to_border, topToBorder_), size);

      // m_rect is the track inside the border, inset one pixel at the left and top, with its right
      // edge set back to the border's right.
      m_rect = bounds;

      m_rect.Left = bounds.Left + 1;
      m_rect.Right = bounds.Right;
      m_rect.Top = bounds.Top + 1;

      var markerWidth = 35f;

      string valString = m_point.ToString();
      if (UsePercentageSign)
        valString += "%";
      SizeF textSize = g.MeasureString(number_font,
        valString);

      // The marker is 5 pixels wider than the value text and at least 20 wide; "50%" measuring 22
      // gives 27.
      markerWidth = textSize.Width + 5;

      if(markerWidth<20)
      {
        markerWidth = 20;
      }


      // The marker choice is made only while the flag is set and is then frozen by clearing it. A
      // control wider than three markers (81 pixels for a 27-pixel marker) gets a movable marker.
      if (m_check_marker_size)
      {
        if(this.Width > 3 * markerWidth)
        {
          display_movable_marker = true;
        } else {
          display_movable_marker = false;
        }
        m_check_marker_size = false;
      }

      if (HasFocus)
      {
        // The focused border is 1.5 pixels wide, in the hot border color, or on Windows in the
        // selected background color.
        var border_pen = new Pen(Utilities.RdkUtilities.HotBorderColor_MacWin(), 1.5f);

        if (Rhino.Runtime.HostUtils.RunningOnWindows)
          border_pen = new Pen(Utilities.RdkUtilities.SelectedBackgroundColor(), 1.5f);

        // draw rounded boundary highlighted in "selected" colors
        using (GraphicsPath path = RoundedRect(bounds, CORNER_SIZE))
        {
          g.DrawPath(border_pen, path);
        }
      }
      else
      {
        Color color = BorderColor;
        if (!Enabled)
        {
          color = Colors.LightGrey;
        }
        Pen border_pen = new Pen(color, 1);
        using (GraphicsPath path = RoundedRect(bounds, CORNER_SIZE))
        {
          g.DrawPath(border_pen, path);
        }
      }

      if (!Varies)
      {
        using (GraphicsPath path = RoundedRect(m_rect, CORNER_SIZE))
        {
          // The track background is filled only when there is no marker.
          if(!display_movable_marker)
          {
            if( Rhino.Runtime.HostUtils.RunningInDarkMode && Enabled )
              g.FillPath(new Color(255, 104, 104, 104), path);
            else
              g.FillPath(Colors.White, path);
          }
        }

        // Pixel x of the current value; the filled part runs from the track's left edge to here.
        float x = (float)PointToPixelX(m_point);
        RectangleF leftOfValueRect = m_rect;
        RectangleF rightOfValueRect = m_rect;

        leftOfValueRect.Right = x;

        Color leftOfValueColor = Rhino.UI.ThemeSettings.Frame.Background;
        if (!Enabled)
        {
          leftOfValueColor = Colors.LightGrey;
        }

        // Widths of 1 or less are skipped, so at the lowest value no sliver of rounded fill is
        // drawn.
        if (leftOfValueRect.Width > 1)
        {
          using (GraphicsPath path = RoundedRect(leftOfValueRect, CORNER_SIZE))
          {
            g.FillPath(leftOfValueColor, path);
          }
        }

      
        // Distance the marker's left edge can travel while the whole marker stays within the track
        // width.
        float markerMove = m_rect.Width - markerWidth;

        if(display_movable_marker)
        {
          // The value is clamped to 0..100 and scaled over the travel; a 190-wide track, a 27-wide
          // marker and X of 50 give 163*0.5+4 = 85.5.
          double dRelValue = m_point.X;
          if (dRelValue > 100.0)
            dRelValue = 100.0;
          if (dRelValue < 0.0)
            dRelValue = 0.0;
          float marker_x = markerMove * (float)(dRelValue / 100.0f) + left_to_border;

          int corner_size = CORNER_SIZE;

          if (Rhino.Runtime.HostUtils.RunningOnWindows)
            corner_size = 3;

          m_marker_bounds = new RectangleF(new PointF(marker_x, m_rect.Top - 1), new PointF(marker_x + markerWidth, m_rect.Bottom - 1));

          using (GraphicsPath path = RoundedRect(m_marker_bounds, corner_size))
          {
            // The fill color depends on the platform, dark mode and Enabled; the outline is drawn
            // afterwards as a separate path over the same box.
            if (Rhino.Runtime.HostUtils.RunningOnOSX && Enabled)
            {
              g.FillPath(SystemColors.ControlBackground, path);
            } else if(Rhino.Runtime.HostUtils.RunningOnOSX && !Enabled){
              g.FillPath(Colors.LightGrey, path);
            }

            if (Rhino.Runtime.HostUtils.RunningOnWindows)
            {
              if (Rhino.Runtime.HostUtils.RunningInDarkMode && Enabled)
              {
                g.FillPath(Rhino.ApplicationSettings.AppearanceSettings.GetPaintColor(Rhino.ApplicationSettings.PaintColor.PanelBackground).ToEto(), path);
              }
              else if (Rhino.Runtime.HostUtils.RunningInDarkMode && !Enabled)
              {
                g.FillPath(Colors.LightGrey, path);
              }
              else if (!Rhino.Runtime.HostUtils.RunningInDarkMode && Enabled)
              {
                g.FillPath(SystemColors.ControlBackground, path);
              }
              else if (!Rhino.Runtime.HostUtils.RunningInDarkMode && !Enabled)
              {
                g.FillPath(Colors.LightGrey, path);
              }
            }
          }

          using (GraphicsPath path = RoundedRect(m_marker_bounds, corner_size))
          {
            Eto.Drawing.Color clrOutline = new Eto.Drawing.Color();

            if (Rhino.Runtime.HostUtils.RunningOnWindows )
              clrOutline = Rhino.ApplicationSettings.AppearanceSettings.GetPaintColor(Rhino.ApplicationSettings.PaintColor.TextEnabled).ToEto();
            else if (Rhino.Runtime.HostUtils.RunningOnOSX)
              clrOutline = SystemColors.ControlText;

            // When disabled, the outline becomes gray whatever the platform color was.
            if (!Enabled)
            {
              clrOutline = Colors.Gray;
            }

            if (!Enabled)
            {
              clrOutline = Colors.Gray;
            }

            g.DrawPath(clrOutline, path);
          }


          RectangleF textBounds = new RectangleF(new PointF(marker_x, m_rect.Top), new PointF(marker_x + markerWidth, m_rect.Bottom - 1));

          // Moving the top down by half the spare height centres the text vertically. FitOneLine
          // then gives the box back at least one line of height if it became too short.
          textBounds.Top += (textBounds.Height - textSize.Height) / 2.0f;
          textBounds = FitOneLine(textBounds, textSize);

          SolidBrush text_brush = null;


          // Enabled text is an opaque mid grey, replaced in dark mode by the theme's enabled text
          // color; disabled text is a lighter grey.
          var black_ = new Color(255, 104, 104, 104);
          var grey_ = new Color(255, 160, 160, 160);

          if (Rhino.Runtime.HostUtils.RunningInDarkMode)
          {
            black_ = Rhino.ApplicationSettings.AppearanceSettings.GetPaintColor(Rhino.ApplicationSettings.PaintColor.TextEnabled).ToEto();
          }

          if (Enabled)
          {
            text_brush = new SolidBrush(black_);
          }
          else
          {
            text_brush = new SolidBrush(grey_);
          }
          g.DrawText(number_font, text_brush, textBounds, valString, FormattedTextWrapMode.None, FormattedTextAlignment.Center, FormattedTextTrimming.None);
        } else {
          SolidBrush dbg_brush = null;

          var black_ = new Color(255, 104, 104, 104);
          var grey_ = new Color(255, 160, 160, 160);

          if (Rhino.Runtime.HostUtils.RunningInDarkMode)
          {
            black_ = Rhino.ApplicationSettings.AppearanceSettings.GetPaintColor(Rhino.ApplicationSettings.PaintColor.TextEnabled).ToEto();
          }

          if (Enabled)
          {
            dbg_brush = new SolidBrush(black_);
          }
          else
          {
            dbg_brush = new SolidBrush(grey_);
          }

          // With no marker, the value text is centred across the whole track, which
          // rightOfValueRect still equals.
          rightOfValueRect = FitOneLine(rightOfValueRect, textSize);
          g.DrawText(number_font, dbg_brush, rightOfValueRect, valString, FormattedTextWrapMode.None, FormattedTextAlignment.Center, FormattedTextTrimming.None);
        }
      }
      else
      {
        // In the varies state no value or marker is drawn; the localized word is drawn in gray on
        // a white track and also becomes the tooltip.
        string varies = Rhino.UI.Localization.LocalizeString("varies", 351);

        using (GraphicsPath path = RoundedRect(m_rect, CORNER_SIZE))
        {
          g.FillPath(Colors.White, path);
        }

        Color varies_color = Colors.Gray;
        SolidBrush varies_brush = new SolidBrush(varies_color);
        SizeF varies_size = g.MeasureString(number_font, varies);
        RectangleF varies_bounds = FitOneLine(m_rect, varies_size);

        
        g.DrawText( number_font,
          varies_brush,
          varies_bounds,
          varies,
          FormattedTextWrapMode.None,
          FormattedTextAlignment.Center,
          FormattedTextTrimming.None);

        ToolTip = varies;
      }
    }

    private PointF[] GetPointsForCurvePointTopVaries()
    {
      // Each of the four helpers builds the same pointer. Point 0 is the tip at the track edge,
      // and points 1 to 4 flare out to a flat end six pixels wide with one-pixel bevels. With x at
      // 50 and a top margin of 2, the points are (49,3), (46,-2), (47,-3), (51,-3), (52,-2).
      float x = (float)PointToPixelXVaries();
      x -= 1;
      float width = 3;
      float top = top_to_border;
      float depth = 4;
      PointF[] points = new PointF[5];

      points[0] = new PointF(x, top + 1);
      points[1] = new PointF(x - width, top - depth);
      points[2] = new PointF(x - width + 1, top - depth - 1);
      points[3] = new PointF(x + width - 1, top - depth - 1);
      points[4] = new PointF(x + width, top - depth);
      return points;
    }

    private PointF[] GetPointsForCurvePointBottomVaries()
    {
      // The bottom tip is one pixel below Height minus the bottom margin minus 2, and the shape
      // extends 5 pixels downward.
      float x = (float)PointToPixelXVaries();
      x -= 1;
      float width = 3;
      float bottom = Height - bottom_to_border - 2;
      float depth = 5;
      PointF[] points = new PointF[5];

      points[0] = new PointF(x, bottom + 1);
      points[1] = new PointF(x - width, bottom + depth);
      points[2] = new PointF(x - width + 1, bottom + depth + 1);
      points[3] = new PointF(x + width - 1, bottom + depth + 1);
      points[4] = new PointF(x + width, bottom + depth);
      return points;
    }

    private PointF[] GetPointsForCurvePointTop()
    {
      // Same top pointer, but placed at the current point's pixel x instead of the varies
      // position.
      float x = (float)PointToPixelX(m_point);
      x -= 1;
      float width = 3;
      float top = top_to_border;
      float depth = 4;
      PointF[] points = new PointF[5];

      points[0] = new PointF(x, top + 1);
      points[1] = new PointF(x - width, top - depth);
      points[2] = new PointF(x - width + 1, top - depth - 1);
      points[3] = new PointF(x + width - 1, top - depth - 1);
      points[4] = new PointF(x + width, top - depth);
      return points;
    }

    private PointF[] GetPointsForCurvePointBottom()
    {
      float x = (float)PointToPixelX(m_point);
      x -= 1;
      float width = 3;
      float bottom = Height - bottom_to_border - 2;
      float depth = 5;
      PointF[] points = new PointF[5];

      points[0] = new PointF(x, bottom + 1);
      points[1] = new PointF(x - width, bottom + depth);
      points[2] = new PointF(x - width + 1, bottom + depth + 1);
      points[3] = new PointF(x + width - 1, bottom + depth + 1);
      points[4] = new PointF(x + width, bottom + depth);
      return points;
    }
  }
}
