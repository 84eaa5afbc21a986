/*
 * Draws a horizontal slider with one or two triangular markers and lets the user move them by
 * dragging or by typing a value. Each marker is a SliderCurvePoint whose X holds its position as a
 * percentage (0 to 100) of the track. Value and Value2 convert that position to and from the
 * min..max range, or pass X through unchanged in percentage mode. The mouse handlers hit-test the
 * markers, decide which one is on top, move that one, and report each step through
 * PropertyChanged. The reported names include OnBeginChange, OnChanging, OnEndChanged,
 * DoNotUpdateRange, UpdateRange and the point Id. The track geometry fields are zero until
 * DrawLine runs on the first paint, and every pixel conversion reads them.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Eto.Drawing;
using Eto.Forms;
using RDK.Utilities;

namespace RDK.Controls
{
  /// <summary>
  /// Uses the owning GenericSlider as the container into which the editing TextArea is added and
  /// from which it is removed.
  /// </summary>
  class GenericSliderDraw : Drawable, INotifyPropertyChanged
  {
    /// <summary>
    /// Track length in pixels: the client width minus half of each end label's width. The track
    /// starts at half of text1's width.
    /// </summary>
    float m_rect_width;
    float m_rect_heigth;
    /// <summary>
    /// Measured sizes of the two end labels, refreshed on every paint and reused by the hit tests
    /// and pixel conversions.
    /// </summary>
    float m_fontHeight_text1;
    float m_fontWidth_text1;
    float m_fontHeight_text2;
    float m_fontWidth_text2;

    /// <summary>
    /// True while the pointer cursor is shown over the top marker. In single-value mode it makes
    /// the marker fill LightBlue.
    /// </summary>
    bool m_hand_cursor;

    /// <summary>
    /// "Value" and "Value2" points. m_top_curve_point and m_next_curve_point always alias one of
    /// these two; the top one is painted last and is the one that drags and typed input move.
    /// </summary>
    SliderCurvePoint m_curve_point;
    SliderCurvePoint m_curve_point2;
    SliderCurvePoint m_top_curve_point;
    SliderCurvePoint m_next_curve_point;

    bool m_bMultipleValues;
    bool m_bAllowValuesToCross;
    /// <summary>
    /// When true, dragging past either end of the track gives X below 0 or above 100 instead of
    /// pinning it to the end.
    /// </summary>
    bool m_bAllowValuesToCrossRange;

    /// <summary>
    /// In-place editor shown over the slider on a double click, or while values vary.
    /// </summary>
    TextArea m_text;
    GenericSlider m_generic_slider;

    bool m_mouse_is_down;

    /// <summary>
    /// Makes only the first SetMinMax call record the range unconditionally, whatever the order of
    /// min and max.
    /// </summary>
    bool m_bInitialRangeSet;
    double m_initial_min;
    double m_initial_max;

    double m_max;
    double m_min;

    string m_text1;
    string m_text2;

    /// <summary>
    /// When true, X is itself the user value (0 to 100) and min/max play no part in Value and
    /// Value2.
    /// </summary>
    bool m_user_percentage_sign;
    /// <summary>
    /// Set once end labels are supplied. In that case an end label is hidden when the first marker
    /// would overlap it.
    /// </summary>
    bool m_custom_text;
    /// <summary>
    /// While true, both markers sit at 0, the editor stays visible, and mouse edits are ignored.
    /// </summary>
    bool m_varies;

    Font m_font;
    Control m_parent_control;

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Sets the base color and also the current draw color, since hovering swaps DrawColor and
    /// restores it from BaseColor.
    /// </summary>
    public Color MarkerPointColor1
    {
      set
      {
        m_curve_point.BaseColor = value;
        m_curve_point.DrawColor = m_curve_point.BaseColor;
      }
    }
    public Color MarkerPointColor2
    {
      set
      {
        m_curve_point2.BaseColor = value;
        m_curve_point2.DrawColor = m_curve_point2.BaseColor;
      }
    }

    public bool MultipleValues
    {
      get { return m_bMultipleValues; }
      set { m_bMultipleValues = value; }
    }

    public bool AllowValuesToCross
    {
      get { return m_bAllowValuesToCross; }
      set { m_bAllowValuesToCross = value; }
    }

    public bool AllowValuesToCrossRange
    {
      get { return m_bAllowValuesToCrossRange; }
      set { m_bAllowValuesToCrossRange = value; }
    }

    public Eto.Drawing.Font Font { set { m_font = value; } }
    /// <summary>
    /// Maps the percentage X to the user range. For example, with min 10, max 20 and X 25 the
    /// result is 10 * 0.25 + 10 = 12.5.
    /// </summary>
    public float Value2
    {
      get
      {
        if (m_user_percentage_sign)
          return (float)m_curve_point2.X;

        return (float)((m_max - m_min) * (m_curve_point2.X / 100f)) + (float)m_min;
      }
      set
      {
        // Inverse mapping: with min 10 and max 20, a value of 15 becomes (15 - 10) / 10 * 100 =
        // 50.
        var val = value;
        if (!m_user_percentage_sign)
          val = (float)((value - m_min) / (m_max - m_min) * 100.0);

        // A change that RdkUtilities treats as equal at four digits neither notifies listeners nor
        // repaints.
        if (!RdkUtilities.Equals4DigitPrecision(m_curve_point2.X, val))
        {
          m_curve_point2.X = val;
          OnPropertyChanged("Value2");
          Invalidate();
        }
      }
    }

    public float Value
    {
      get
      {
        if (m_user_percentage_sign)
          return (float)m_curve_point.X;

        return (float)((m_max - m_min) * (m_curve_point.X / 100.0) + m_min);
      }
      set
      {
        var val = value;
        if (!m_user_percentage_sign)
          val = (float)((value - m_min) / (m_max - m_min) * 100.0);

        if (!RdkUtilities.Equals4DigitPrecision(m_curve_point.X, val))
        {
          m_curve_point.X = val;
          OnPropertyChanged("Value");
          Invalidate();
        }
      }
    }

    /// <summary>
    /// In single-value mode the first point is always returned, even though m_top_curve_point
    /// starts as the second.
    /// </summary>
    public SliderCurvePoint TopCurvePoint()
    {
      if (!m_bMultipleValues)
        return m_curve_point;

      return m_top_curve_point;
    }

    public SliderCurvePoint NextCurvePoint()
    {
      return m_next_curve_point;
    }

    /// <summary>
    /// The first call copies the range into both points. Later calls with max &lt;= min are ignored
    /// entirely.
    /// </summary>
    public void SetMinMax(double min, double max)
    {
      if (!m_bInitialRangeSet)
      {
        m_initial_max = max;
        m_initial_min = min;
        m_max = max;
        m_min = min;

        m_curve_point.min = m_min;
        m_curve_point.max = m_max;
        m_curve_point2.min = m_min;
        m_curve_point2.max = m_max;
        m_bInitialRangeSet = true;
      }
      if (max > min)
      {
        // A changed max updates only the second point's range and a changed min only the first's,
        // though both rewrite m_min/m_max. After SetMinMax(0,5) then SetMinMax(0,10), the first
        // point keeps 0..5.
        var maxChanged = !RdkUtilities.Equals4DigitPrecision(m_max, max);
        var minChanged = !RdkUtilities.Equals4DigitPrecision(m_min, min);
        if (maxChanged)
        {
          m_max = max;
          m_min = min;

          m_curve_point2.min = m_min;
          m_curve_point2.max = m_max;
        }

        if (minChanged)
        {
          m_max = max;
          m_min = min;

          m_curve_point.min = m_min;
          m_curve_point.max = m_max;
        }

        // Labels use the current culture with two decimals, so (0, 1) gives "0.00" and "1.00".
        // Going through Text1/Text2 also marks the text as custom.
        var minValue = string.Format("{0:0.00}", min);
        var maxValue = string.Format("{0:0.00}", max);
        Text1 = minValue;
        Text2 = maxValue;
      }
    }

    public string Text1
    {
      set
      {
        // Only an actual change marks the labels as custom.
        if (m_text1 != value)
        {
          m_custom_text = true;
          m_text1 = value;
        }
      }
    }

    public string Text2
    {
      set
      {
        if (m_text2 != value)
        {
          m_custom_text = true;
          m_text2 = value;
        }
      }
    }

    /// <summary>
    /// The defaults are a range of 0..1, the first marker at 0% and the second at 1%. The end
    /// labels are "0"/"100", with a percent sign in percentage mode.
    /// </summary>
    public GenericSliderDraw(Control parent, GenericSlider pixelLayout, bool usePercentageSign)
    {
      m_generic_slider = pixelLayout;

      m_bInitialRangeSet = false;

      m_text = new TextArea();
      m_text.Size = new Eto.Drawing.Size(50, 20);
      m_text.TextAlignment = TextAlignment.Center;
      // KeyDown commits typed input, and losing focus dismisses the editor.
      m_text.KeyDown += OnTextChanged;
      m_text.LostFocus += new EventHandler<EventArgs>(OnLostFocus);

      m_curve_point = new SliderCurvePoint();
      m_curve_point.Id = "Value";
      m_curve_point.X = 0;
      m_curve_point.use_percentage = usePercentageSign;
      m_curve_point2 = new SliderCurvePoint();
      m_curve_point2.Id = "Value2";
      m_curve_point2.X = 1.0F;
      m_curve_point2.use_percentage = usePercentageSign;
      // The second point starts on top. This only matters once MultipleValues is on.
      m_top_curve_point = m_curve_point2;
      m_next_curve_point = m_curve_point;
      m_user_percentage_sign = usePercentageSign;
      if (m_user_percentage_sign)
      {
        m_text1 = "0%";
        m_text2 = "100%";
      }
      else
      {
        m_text1 = "0";
        m_text2 = "100";
      }
      m_custom_text = false;
      m_varies = false;
      m_parent_control = parent;
      m_max = 1.0;
      m_min = 0.0;
    }

    public GenericSliderDraw(Control parent, GenericSlider pixelLayout, string text1, string text2, bool usePercentageSign)
      : this(parent, pixelLayout, usePercentageSign)
    {
      // Supplied labels replace the defaults set by the chained constructor and mark the text as
      // custom.
      m_custom_text = true;
      m_text1 = text1;
      m_text2 = text2;
    }

    public override bool Enabled
    {
      set
      {
        // Repaints only on a real change, so the disabled look updates.
        if (Enabled == value)
          return;

        base.Enabled = value;
        Invalidate();
      }
    }

    /// <summary>
    /// When the slider itself loses focus, the hover colors and hand cursor are reset and the
    /// editor is removed. Any exception raised along the way is swallowed.
    /// </summary>
    protected override void OnLostFocus(EventArgs e)
    {
      base.OnLostFocus(e);

      try
      {
        TopCurvePoint().DrawColor = TopCurvePoint().BaseColor;
        NextCurvePoint().DrawColor = NextCurvePoint().BaseColor;
        m_hand_cursor = false;
        Invalidate();
        (m_generic_slider).Remove(m_text);
      }
      catch { }
    }

    /// <summary>
    /// Switching to varies zeroes both markers and shows a focused editor at the top-left corner.
    /// The editor is removed first so it is never added twice. Switching back removes it.
    /// </summary>
    public void SetVaries(bool varies, float value = 0)
    {
      if (varies == m_varies)
        return;

      m_varies = varies;
      if (m_varies)
      {
        m_curve_point.X = 0;
        m_curve_point2.X = 0;

        m_generic_slider.Remove(m_text);
        m_generic_slider.Add(m_text, 0, 0);
        m_text.Focus();
      }
      else
        m_generic_slider.Remove(m_text);
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      DrawLine(e.Graphics);
    }

    /// <summary>
    /// Recomputes the geometry on each paint. For a 200 px client width with label widths 20 and
    /// 30, the track is 200 - 15 - 10 = 175 px long and runs from x = 10 to x = 185.
    /// </summary>
    internal void DrawLine(Graphics g)
    {
      var contentcolor = Colors.Black;
      var font = SystemFonts.Default();
      font = new Font(font.Family, font.Size * 0.8f, font.FontStyle, font.FontDecoration);
      var contentRectangle = new RectangleF(ClientSize);
      var measure_text1 = g.MeasureString(font, m_text1);
      var measure_text2 = g.MeasureString(font, m_text2);

      m_fontHeight_text1 = measure_text1.Height;
      m_fontWidth_text1 = measure_text1.Width;
      m_fontHeight_text2 = measure_text2.Height;
      m_fontWidth_text2 = measure_text2.Width;

      m_rect_width = contentRectangle.Width - (m_fontWidth_text2 / 2.0F) - (m_fontWidth_text1 / 2.0F);
      m_rect_heigth = contentRectangle.Height - m_fontHeight_text1;

      var rect = new RectangleF(ClientSize);

      // Upper Horizontal Line
      g.DrawLine(contentcolor, m_fontWidth_text1 / 2.0F, 0, m_rect_width + m_fontWidth_text1 / 2.0F, 0);
      // Left Vertical Line
      g.DrawLine(contentcolor, m_fontWidth_text1 / 2.0F, 0, m_fontWidth_text1 / 2.0F, m_fontHeight_text1 / 2.0F);
      // Right Vertical Line
      g.DrawLine(contentcolor, m_rect_width + m_fontWidth_text1 / 2.0F, 0, m_rect_width + m_fontWidth_text1 / 2.0F, m_fontHeight_text1 / 2.0F);

      contentcolor = Colors.Gray;
      if (m_custom_text)
      {
        // Custom labels are skipped when the first marker's pixel X would overlap them. Only
        // m_curve_point is checked.
        if (PointToPixelX(m_curve_point) > m_fontWidth_text1)
          g.DrawText(font, contentcolor, 0, m_fontHeight_text1 / 2.0F, m_text1);
        if ((float)PointToPixelX(m_curve_point) < m_rect_width + m_fontWidth_text1 - m_fontWidth_text2)
          g.DrawText(font, contentcolor, m_rect_width + m_fontWidth_text1 / 2.0F - m_fontWidth_text2 / 2.0F, m_fontHeight_text1 / 2.0F, m_text2);
      }
      else
      {
        g.DrawText(font, contentcolor, 0, m_fontHeight_text1 / 2.0F, m_text1);
        g.DrawText(font, contentcolor, m_rect_width + m_fontWidth_text1 / 2.0F - m_fontWidth_text2 / 2.0F, m_fontHeight_text1 / 2.0F, m_text2);
      }

      // Half-width in pixels of a marker triangle's base.
      var triangle_offset = 6.0F;


      var measure0 = default(SizeF);
      var measure_height = measure0.Height;
      var measure_width = measure0.Width;

      // The box behind each marker's label is filled with the parent background on Windows and the
      // window background on macOS, forced opaque. On other platforms it stays gray.
      if (Rhino.Runtime.HostUtils.RunningOnWindows && null != m_parent_control)
      {
        contentcolor = m_parent_control.BackgroundColor;
        contentcolor.A = 1.0f;
      }
      if (Rhino.Runtime.HostUtils.RunningOnOSX && null != m_parent_control)
      {
        contentcolor = SystemColors.WindowBackground;
        contentcolor.A = 1.0f;
      }

      // Each marker's text gets an opaque box so the end labels beneath it do not show through.
      measure0 = g.MeasureString(font, m_curve_point.ToString());
      measure_height = measure0.Height;
      measure_width = measure0.Width;
      var point_array = GetPointsForCurvePointBackground(m_curve_point, measure_width, measure_height);
      g.FillPolygon(contentcolor, point_array);

      if (MultipleValues)
      {
        measure0 = g.MeasureString(font, m_curve_point2.ToString());
        measure_height = measure0.Height;
        measure_width = measure0.Width;
        point_array = GetPointsForCurvePointBackground(m_curve_point2, measure_width, measure_height);
        g.FillPolygon(contentcolor, point_array);
      }


      contentcolor = Colors.Gray;
      // Marker labels are centered on the marker's pixel X and sit half a text height down, inside
      // the boxes filled above.
      g.DrawText(font, contentcolor, (float)PointToPixelX(m_curve_point) - (measure_width / 2.0F), measure_height / 2.0F, m_curve_point.ToString());
      if (MultipleValues)
        g.DrawText(font, contentcolor, (float)PointToPixelX(m_curve_point2) - (measure_width / 2.0F), measure_height / 2.0F, m_curve_point2.ToString());


      // draw slider curve points
      // draw first the back curve point and then the top curve point

      var top_curve_point = TopCurvePoint();
      var next_curve_point = NextCurvePoint();

      var points_next_curve_point = GetPointsForCurvePoint(next_curve_point, triangle_offset);
      var points_top_curve_point = GetPointsForCurvePoint(top_curve_point, triangle_offset);

      // With two values, the back marker is filled before the top one so the top marker overlaps
      // it.
      if (!MultipleValues)
      {
        if (m_hand_cursor)
        {
          contentcolor = Colors.LightBlue;
          g.FillPolygon(contentcolor, points_top_curve_point);
        }
        else
        {
          contentcolor = top_curve_point.DrawColor;
          g.FillPolygon(contentcolor, points_top_curve_point);
        }

      }
      else
      {
        contentcolor = NextCurvePoint().DrawColor;
        g.FillPolygon(contentcolor, points_next_curve_point);

        contentcolor = TopCurvePoint().DrawColor;
        g.FillPolygon(contentcolor, points_top_curve_point);
      }


      // The back marker gets a 1 px gray outline and the top marker a 1.5 px highlight outline,
      // drawn last.
      var pen = new Pen(Colors.Gray, 1.0f);
      if (MultipleValues)
      {
        triangle_offset = 5.0F;

        measure0 = g.MeasureString(font, NextCurvePoint().ToString());
        measure_height = measure0.Height;
        measure_width = measure0.Width;

        g.DrawPolygon(pen, points_next_curve_point);
      }

      pen = new Pen(SystemColors.Highlight, 1.5f);
      measure0 = g.MeasureString(font, top_curve_point.ToString());
      measure_height = measure0.Height;
      measure_width = measure0.Width;

      g.DrawPolygon(pen, points_top_curve_point);
    }

    /// <summary>
    /// Rectangle centered on the marker, spanning y = h/2 + 1 to 1.5h + 1 for text height h.
    /// </summary>
    PointF[] GetPointsForCurvePointBackground(SliderCurvePoint point, float fontWidth_marker, float fontHeight_marker)
    {
      var deltaX = 1;
      var point_array = new PointF[4];
      point_array[0] = new PointF((float)PointToPixelX(point) - fontWidth_marker / 2.0F, fontHeight_marker / 2.0F + deltaX);
      point_array[1] = new PointF((float)PointToPixelX(point) + fontWidth_marker / 2.0F, fontHeight_marker / 2.0F + deltaX);
      point_array[2] = new PointF((float)PointToPixelX(point) + fontWidth_marker / 2.0F, fontHeight_marker + fontHeight_marker / 2.0F + deltaX);
      point_array[3] = new PointF((float)PointToPixelX(point) - fontWidth_marker / 2.0F, fontHeight_marker + fontHeight_marker / 2.0F + deltaX);
      return point_array;
    }

    /// <summary>
    /// A triangle with its apex on the track line at y = 0 and a base 2 * offset wide at half the
    /// label height. An offset of 6 gives 12 px.
    /// </summary>
    PointF[] GetPointsForCurvePoint(SliderCurvePoint point, float offset)
    {
      var point_array = new PointF[3];
      point_array[0] = new PointF((float)PointToPixelX(point), 0);
      point_array[1] = new PointF((float)PointToPixelX(point) - offset, m_fontHeight_text1 / 2.0F);
      point_array[2] = new PointF((float)PointToPixelX(point) + offset, m_fontHeight_text1 / 2.0F);

      return point_array;
    }

    /// <summary>
    /// Handles the editor losing focus, not the slider. It is kept open while values vary.
    /// </summary>
    void OnLostFocus(object sender, EventArgs e)
    {
      if (!m_varies)
        m_generic_slider.Remove(m_text);
    }

    /// <summary>
    /// OnBeginChange is raised even while values vary. Marker motion itself happens in OnMouseMove
    /// and OnMouseUp.
    /// </summary>
    protected override void OnMouseDown(MouseEventArgs e)
    {
      base.OnMouseDown(e);

      OnPropertyChanged("OnBeginChange");

      if (m_varies)
        return;

      CheckTextBox(e.Location.X, e.Location.Y);

      m_mouse_is_down = true;

      // Hit testing compares in percent, so the ±6 window is 6% of the track, not 6 pixels.
      var user_point = PixelToPointX(e.Location.X);
      var hittest1 = HitTest(TopCurvePoint().X, user_point);
      var hittest2 = false;
      if (MultipleValues)
        hittest2 = HitTest(NextCurvePoint().X, user_point);

      // if hittest1 has to be the top curve point
      if (!hittest1 & hittest2)
        SwapTopAndNextCurvePoint();

      var top_curve_point = TopCurvePoint();
      var next_curve_point = NextCurvePoint();

      if (!RdkUtilities.Equals4DigitPrecision(top_curve_point.X, user_point) && MultipleValues && !AllowValuesToCross)
      {
        if (next_curve_point.X > top_curve_point.X)
        {
          if (NextCurvePoint().X > user_point)
            return;
        }
        else
        {
          if (NextCurvePoint().X < user_point)
            return;
        }
      }
    }

    /// <summary>
    /// Chooses the order by the Id of the current top point rather than by reference.
    /// </summary>
    void SwapTopAndNextCurvePoint()
    {
      if (TopCurvePoint().Id.Equals("Value"))
      {
        m_top_curve_point = m_curve_point2;
        m_next_curve_point = m_curve_point;
      }
      else
      {
        m_next_curve_point = m_curve_point2;
        m_top_curve_point = m_curve_point;
      }
    }

    /// <summary>
    /// Strict window: for a marker at 50, only 44 &lt; y &lt; 56 counts as a hit.
    /// </summary>
    bool HitTest(double x, double y)
    {
      var triangle_offset = 6.0F;
      return (x - triangle_offset < y) && (x + triangle_offset > y);
    }

    /// <summary>
    /// Removes the editor when the click lies outside its width centered on the top marker, which
    /// is ±25 px for the 50 px box. The y coordinate is not used.
    /// </summary>
    void CheckTextBox(float x, float y)
    {
      // else is it the text field
      var point = TopCurvePoint();
      if (x < PointToPixelX(point) - m_text.Width / 2 || x > PointToPixelX(point) + m_text.Width / 2)
        m_generic_slider.Remove(m_text);
    }

    /// <summary>
    /// X is clamped to 0..100 before mapping. With a 175 px track starting at 10, X = 40 maps to
    /// 175 * 0.4 + 10 = 80.
    /// </summary>
    double PointToPixelX(SliderCurvePoint point)
    {
      var p = point.X;
      if (p < 0)
        p = 0;
      if (p > 100)
        p = 100;
      return m_rect_width * (p / 100.0) + (m_fontWidth_text1 / 2.0F);
    }

    /// <summary>
    /// All three branches equal x / m_rect_width * 100 after the offset, so positions outside the
    /// track give values below 0 or above 100. For example, x = 220 gives 120. The point argument
    /// is not read.
    /// </summary>
    float PixelToPointX(float x, SliderCurvePoint point = null)
    {
      x -= m_fontWidth_text1 / 2.0F;
      if (x > m_rect_width)
      {
        float f = (x - m_rect_width) / m_rect_width;
        return (float)(100.0F + (f * 100.0F));
      }
      else if (x < 0)
      {
        float f = x / m_rect_width;
        return (float)(-Math.Abs(f) * 100);
      }
      else
        return (float)(x / m_rect_width * 100.0F);
    }

    /// <summary>
    /// Hover area: within 12 px either side of the marker, and with 0 &lt; y &lt; 12, which covers
    /// the triangle near the track.
    /// </summary>
    bool CheckMouseToMarker(SliderCurvePoint point, float x, float y)
    {
      var yLow = 0.0;
      var xL = PointToPixelX(point);
      var size = 12.0;

      if (xL - size < x && xL + size > x && y > yLow && y < size)
        return true;
      return false;
    }

    /// <summary>
    /// Opens the editor for the marker under the cursor, using the same hit test and swap as a
    /// mouse press.
    /// </summary>
    protected override void OnMouseDoubleClick(MouseEventArgs e)
    {
      if (m_varies)
        return;

      //Remove old form
      m_generic_slider.Remove(m_text);

      // Centers the 50 px box on the click but keeps it at x ≥ 0. A click at 100 gives 75, while a
      // click at 20 gives 0.
      int text_position_x = 0;
      if (e.Location.X > m_text.Width / 2)
        text_position_x = (int)e.Location.X - m_text.Width / 2;

      var user_point = PixelToPointX(e.Location.X);
      var hittest1 = HitTest(TopCurvePoint().X, user_point);
      var hittest2 = false;
      if (MultipleValues)
        hittest2 = HitTest(NextCurvePoint().X, user_point);

      if (!hittest1 & hittest2)
        SwapTopAndNextCurvePoint();

      var current_curve_point = TopCurvePoint();
      m_text.Text = current_curve_point.ToString();

      m_generic_slider.Add(m_text, text_position_x, 0);

      m_text.Focus();
      m_text.SelectAll();
    }

    /// <summary>
    /// Enter or Insert commits. Other keys pass through to the editor.
    /// </summary>
    void OnTextChanged(object sender, KeyEventArgs e)
    {
      if (e.Key == Keys.Enter || e.Key == Keys.Insert)
      {
        try
        {
          // A trailing percent sign is dropped. The invariant culture means "0.5" is accepted and
          // "0,5" is not.
          var per_sign = m_text.Text.EndsWith("%");
          var parsetext = m_text.Text;
          if (per_sign && parsetext.Length > 0)
            parsetext = parsetext.Substring(0, parsetext.Length - 1);
          var value = float.Parse(parsetext, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);

          SliderCurvePoint curve_point = TopCurvePoint();

          // Percentage input is clamped to 0..100. A range value is converted to percent without
          // clamping, so values outside min..max land off the track.
          if (m_user_percentage_sign)
          {
            if (value > 100)
              curve_point.X = 100F;
            else if (value < 0)
              curve_point.X = 0F;
            else
              curve_point.X = value;
          }
          else
          {
            curve_point.X = (float)((value - m_min) / (m_max - m_min) * 100.0);
          }

          // A commit ends the varies state and closes the editor. Listeners receive ValueEnterKey
          // rather than the point Id.
          m_varies = false;
          m_generic_slider.Remove(m_text);

          Invalidate();
          OnPropertyChanged("ValueEnterKey");
        }
        catch
        {
          // On a parse failure the editor stays open. The finally block still empties it.
          return;
        }
        finally
        {
          // because the value of the text is changed do this last
          m_text.Text = "";
        }
      }
    }

    /// <summary>
    /// Leaving the control clears the hover highlight and the hand-cursor fill.
    /// </summary>
    protected override void OnMouseLeave(MouseEventArgs e)
    {
      base.OnMouseLeave(e);

      TopCurvePoint().DrawColor = TopCurvePoint().BaseColor;
      NextCurvePoint().DrawColor = NextCurvePoint().BaseColor;
      m_hand_cursor = false;
      Invalidate();
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
      base.OnMouseMove(e);
      // Both markers are re-colored for hover on every move, and the control repaints each time.
      if (CheckMouseToMarker(TopCurvePoint(), (float)e.Location.X, (float)e.Location.Y))
        TopCurvePoint().DrawColor = Colors.LightBlue;
      else
        TopCurvePoint().DrawColor = TopCurvePoint().BaseColor;

      if (CheckMouseToMarker(NextCurvePoint(), (float)e.Location.X, (float)e.Location.Y))
        NextCurvePoint().DrawColor = Colors.LightBlue;
      else
        NextCurvePoint().DrawColor = NextCurvePoint().BaseColor;

      Invalidate();

      // Any move without the primary button ends the drag state and changes nothing else.
      if (e.Buttons != MouseButtons.Primary)
      {
        m_mouse_is_down = false;
        return;
      }

      if (m_varies)
        return;

      var p = TopCurvePoint();

      // chance the curson to a hand in case the mouse is over the curve point
      if (CheckMouseToMarker(p, e.Location.X, e.Location.Y))
      {
        var c = new Cursor(CursorType.Pointer);
        Cursor = c;
        m_hand_cursor = true;
        Invalidate();
      }
      else if (m_hand_cursor && !m_mouse_is_down)
      {
        m_hand_cursor = false;
        Invalidate();
      }

      if (!m_hand_cursor)
        Cursor = new Cursor((CursorType.Default));

      if (AllowValuesToCrossRange)
      {
        if (e.Buttons == MouseButtons.Primary)
        {
          // isRight stays null while the pointer is over the track. It is true or false when the
          // pointer is past the right or left end.
          bool? isRight = null;

          if (e.Location.X < m_fontWidth_text1 / 2.0F)
            isRight = false;
          if (e.Location.X > m_rect_width + m_fontWidth_text1 / 2.0F)
            isRight = true;



          var v = PixelToPointX(e.Location.X, p);
          if (isRight != null)
          {
            OnPropertyChanged("OnChanging");
            // Past an end, OnChanging is raised before the cross check. The name reported depends
            // on the side, not on the point's Id.
            if (CheckIfCrosses(p, v))
              return;

            p.X = v;
            // DoNotUpdateRange and UpdateRange bracket the value notification so listeners can
            // tell that the change came from a drag past the range.
            OnPropertyChanged("DoNotUpdateRange");
            if (isRight == true)
              OnPropertyChanged("Value2");
            if (isRight == false)
              OnPropertyChanged("Value");
            OnPropertyChanged("UpdateRange");
            Invalidate();
            return;
          }
          else
          {
            if (CheckIfCrosses(p, v))
              return;

            p.X = v;
            OnPropertyChanged("DoNotUpdateRange");
            OnPropertyChanged(p.Id);
            OnPropertyChanged("UpdateRange");
            Invalidate();
          }
        }
      }
      else
      {
        // check left border
        if (e.Location.X < m_fontWidth_text1 / 2.0F)
        {
          OnPropertyChanged("OnChanging");
          p.X = 0;
          OnPropertyChanged(p.Id);
          Invalidate();
          return;
        }

        // check right border
        if (e.Location.X > m_rect_width + m_fontWidth_text1 / 2.0F)
        {
          OnPropertyChanged("OnChanging");
          p.X = 100.0F;
          OnPropertyChanged(p.Id);
          Invalidate();
          return;
        }
      }

      // reset value
      if (e.Buttons == MouseButtons.Primary)
      {
        // In the cross-range case inside the track, p.X already equals v here, so this block
        // raises nothing further.
        var v = PixelToPointX(e.Location.X);

        if (CheckIfCrosses(p, v))
          return;

        if (!RdkUtilities.Equals4DigitPrecision(p.X, v))
        {
          OnPropertyChanged("OnChanging");
          p.X = v;
          OnPropertyChanged(p.Id);
          Invalidate();
        }
      }
    }

    /// <summary>
    /// Blocks a move that would carry the point past the other marker. With the other marker at 60
    /// and this one at 40, moving to 65 is rejected.
    /// </summary>
    bool CheckIfCrosses(SliderCurvePoint point, float v)
    {
      if (MultipleValues && !AllowValuesToCross)
      {
        if (NextCurvePoint().X > point.X)
        {
          if (NextCurvePoint().X < v)
            return true;
        }
        else
        {
          if (NextCurvePoint().X > v)
            return true;
        }
      }
      return false;
    }

    /// <summary>
    /// The release applies the final position in the same way a move does, and reports OnEndChanged
    /// first.
    /// </summary>
    protected override void OnMouseUp(MouseEventArgs e)
    {
      base.OnMouseUp(e);

      if (m_varies)
        return;

      var p = TopCurvePoint();

      // chance the curson to a hand in case the mouse is over the curve point
      if (CheckMouseToMarker(p, e.Location.X, e.Location.Y))
      {
        var c = new Cursor((CursorType.Pointer));
        Cursor = c;
        m_hand_cursor = true;
        Invalidate();
      }
      if (!m_hand_cursor)
        Cursor = new Cursor((CursorType.Default));

      if (m_mouse_is_down)
        m_mouse_is_down = false;

      var user_point = PixelToPointX(e.Location.X);

      OnPropertyChanged("OnEndChanged");
      // With range crossing, both points are announced. The other point gets SetMinMaxKeepValue
      // with the current m_min/m_max before its Id is raised.
      if (AllowValuesToCrossRange)
      {
        OnPropertyChanged(p.Id);
        var second_point = this.NextCurvePoint();
        second_point.SetMinMaxKeepValue(m_min, m_max);
        OnPropertyChanged(second_point.Id);
      }

      if (!AllowValuesToCrossRange)
      {
        // check left border
        if (e.Location.X < m_fontWidth_text1 / 2.0F)
        {
          p.X = 0;
          OnPropertyChanged(p.Id);
          Invalidate();
          return;
        }

        // check right border
        if (e.Location.X > m_rect_width + m_fontWidth_text1 / 2.0F)
        {
          p.X = 100.0F;
          OnPropertyChanged(p.Id);
          Invalidate();
          return;
        }
      }

      if (CheckIfCrosses(p, user_point))
        return;

      if (!RdkUtilities.Equals4DigitPrecision(p.X, user_point))
      {
        p.X = user_point;
        OnPropertyChanged(p.Id);

        Invalidate();
      }
    }

    /// <summary>
    /// Every call in this class passes a name explicitly. Some names are event tokens, such as
    /// OnChanging or UpdateRange, rather than property names.
    /// </summary>
    void OnPropertyChanged([CallerMemberName] string memberName = null)
    {
      if (this.PropertyChanged != null)
        this.PropertyChanged(this, new PropertyChangedEventArgs(memberName));
    }
  }
}
