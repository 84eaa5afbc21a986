using System;
using Eto.Drawing;
using Eto.Forms;

namespace RDK.Controls
{
  /// <summary>
  /// What a date or time slider reports with a change: the start of a drag, a value while dragging, the end.
  /// </summary>
  enum DateTimeChangedType
  {
    BeginEdit,
    Editing,
    EndEdit,
  }

  /// <summary>
  /// A slider over a span of a date and time (a day in TimeSlider, a year in DateSlider): the value t from 0 to 1
  /// is where DateTime lies in that span. A drag sets DateTime from the pointer and raises ValueChanged with
  /// BeginEdit, Editing and EndEdit; the place (latitude, longitude, time zone, daylight saving) is kept for the
  /// decorations a slider draws.
  /// </summary>
  abstract class DateTimeSlider : Drawable
  {
    DateTime m_date_time = DateTime.Now;
    bool m_dragging;

    public DateTime DateTime
    {
      get => m_date_time;
      set
      {
        if (value == m_date_time)
          return;
        m_date_time = value;
        Invalidate();
      }
    }

    public double Latitude { get; set; }

    public double Longitude { get; set; }

    public double TimeZone { get; set; }

    /// <summary>Minutes of daylight saving (0 when off).</summary>
    public int DayLight { get; set; }

    public void SetDaylight(int daylightSavingMinsOrZeroIfOff) => DayLight = daylightSavingMinsOrZeroIfOff;

    public event EventHandler<DateTimeChangedEvent> ValueChanged;

    /// <summary>Where the date and time lie in the slider's span, from 0 to 1.</summary>
    protected abstract float ValueFromDateTime(DateTime dt);

    /// <summary>Sets the part of the date and time the slider controls from a value from 0 to 1.</summary>
    protected abstract void ModifyDateTimeForValue(float t, ref DateTime dt);

    /// <summary>Draws the slider's scale (hours, months) into the rectangle.</summary>
    protected virtual void DrawDecorations(Graphics g, RectangleF rect) { }

    /// <summary>Moves each side of the rectangle in by its amount.</summary>
    public void DeflateRect(ref RectangleF rect, float left, float top, float right, float bottom)
    {
      rect.Left += left;
      rect.Top += top;
      rect.Right -= right;
      rect.Bottom -= bottom;
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      var rect = new RectangleF(0, 0, Width, Height);
      e.Graphics.FillRectangle(BackgroundColor, rect);
      DrawDecorations(e.Graphics, rect);
      var x = rect.Left + ValueFromDateTime(DateTime) * rect.Width;
      e.Graphics.DrawLine(Colors.Black, x, rect.Top, x, rect.Bottom);
    }

    void SetFromPointer(PointF location, DateTimeChangedType type)
    {
      var t = Width > 0 ? Math.Max(0f, Math.Min(1f, location.X / Width)) : 0f;
      var dt = DateTime;
      ModifyDateTimeForValue(t, ref dt);
      DateTime = dt;
      ValueChanged?.Invoke(this, new DateTimeChangedEvent { Type = type });
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
      base.OnMouseDown(e);
      m_dragging = true;
      SetFromPointer(e.Location, DateTimeChangedType.BeginEdit);
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
      base.OnMouseMove(e);
      if (m_dragging)
        SetFromPointer(e.Location, DateTimeChangedType.Editing);
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
      base.OnMouseUp(e);
      if (!m_dragging)
        return;
      m_dragging = false;
      SetFromPointer(e.Location, DateTimeChangedType.EndEdit);
    }
  }

  /// <summary>
  /// Slider over one year, where 0 is the first day and values approach 1 at the end of the year; the time of
  /// day is kept.
  /// </summary>
  class DateSlider : DateTimeSlider
  {
    protected override float ValueFromDateTime(DateTime dt) => (dt.DayOfYear - 1) / (float)(DateTime.IsLeapYear(dt.Year) ? 366 : 365);

    protected override void ModifyDateTimeForValue(float t, ref DateTime dt)
    {
      var days = DateTime.IsLeapYear(dt.Year) ? 366 : 365;
      var day = Math.Max(0, Math.Min(days - 1, (int)(t * days)));
      dt = new DateTime(dt.Year, 1, 1, dt.Hour, dt.Minute, dt.Second, dt.Kind).AddDays(day);
    }
  }
}
