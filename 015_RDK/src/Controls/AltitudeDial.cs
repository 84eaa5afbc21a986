/*
 * Shows and edits a sun altitude angle, clamped to -90..90 degrees, as a right-facing half circle
 * with a hand and a sun dot coloured by altitude. A press inside the right half of the dial
 * followed by a drag sets the angle from the pointer. A single click sets it from the release
 * point once a half-second timer expires. A double click opens a floating numeric box that commits
 * on Enter or on closing. Angle changes go through SetAngleIntern, which raises AngleChanged with
 * Changed, and each edit is bracketed by EditBegin and EditEnd events paired through
 * m_on_begin_changed_called.
 */
using System;
using System.ComponentModel;

using Eto.Drawing;
using Eto.Forms;

using Rhino;
using Rhino.ApplicationSettings;
using Rhino.Display;
using Rhino.Render;
using Rhino.UI;
using Rhino.UI.Controls;

using static Rhino.Runtime.HostUtils;

namespace RDK.Controls
{
  using Sun = Rhino.Render.Sun;
  using ApplicationSettings = Rhino.ApplicationSettings;
  class AltitudeDial : Drawable
  {
    /// <summary>
    /// Holds the press point, then the release point, which the timer uses to apply a single click.
    /// </summary>
    private PointF m_pt_clicked;
    private bool m_mouse_is_down;
    /// <summary>
    /// When false, the mouse handlers ignore input, but a double click still opens the text box if
    /// the control is enabled.
    /// </summary>
    private bool m_manual_control;
    private Font m_font;
    private CustomTextEditBox m_text_box;
    private UITimer m_timer;
    private bool bDisposed;
    private float m_angle;
    private bool bDragging;
    /// <summary>
    /// True between an EditBegin and its EditEnd, so a new press or a commit closes an open edit
    /// before or after starting another.
    /// </summary>
    private bool m_on_begin_changed_called;
    /// <summary>
    /// Set when a double click arrives while the single-click timer is running, so the pending
    /// timer or mouse-up skips its angle update once.
    /// </summary>
    private bool _bDoubleClick;

    private int m_decimals = 1;
    private int m_precision = 1;

    #region public Decimals property
    /// <summary>
    /// Gets or sets the decimals.
    /// </summary>
    /// <value>
    /// The decimals.
    /// </value>
    public int Decimals { get { return m_decimals; } set { m_decimals = value; } }
    #endregion

    #region public Precision property
    /// <summary>
    /// Gets or sets the precision.
    /// </summary>
    /// <value>
    /// The precision.
    /// </value>
    public int Precision { get { return m_precision; } set { m_precision = value; } }
    #endregion

    /// <summary>
    /// The 0.5 second timer is not started here; OnMouseUp starts it after a release without a
    /// drag, to tell a single click from a double click.
    /// </summary>
    public AltitudeDial()
    {
      m_mouse_is_down = false;
      m_angle = 0;
      Cursor = new Cursor(CursorType.Pointer);
      m_font = SystemFonts.Default();

      m_timer = new UITimer();
      m_timer.Elapsed += OnTimer;
      m_timer.Interval = 0.5;
      CanFocus = true;
    }

    /// <summary>
    /// Called when the unmanaged resources are released and the garbage collector clean-up thread runs this member overrides the Widget destructor.
    /// </summary>
    ~AltitudeDial()
    {
      // The bDisposed guard in Dispose makes a second release pass a no-op, and DisposeTimer
      // clears m_timer so it is released once.
      DisposeTimer();
      Dispose(false);
    }

    private void DisposeTimer()
    {
      if (null != m_timer)
      {
        m_timer.Stop();
        m_timer.Elapsed -= OnTimer;
        m_timer.Dispose();
        m_timer = null;
      }
    }

    protected override void Dispose(bool disposing)
    {
      if (bDisposed)
        return;
      bDisposed = true;
      DisposeTimer();
      base.Dispose(disposing);
    }

    public Font Font
    {
      set { m_font = value; }
    }

    /// <summary>
    /// Only the setter is overridden; repainting is needed because a disabled dial draws no labels,
    /// hand or sun.
    /// </summary>
    public override bool Enabled
    {
      set
      {
        if (value == Enabled)
          return;
        base.Enabled = value;
        Invalidate();
      }
    }

    public bool ManualControl
    {
      set
      {
        if (value == m_manual_control)
          return;
        m_manual_control = value;
        Invalidate();
      }
    }

    [DefaultValue(0f)]
    public float Angle
    {
      get { return m_angle; }
      set { SetAngleIntern(value); }
    }

    /// <summary>
    /// Clamps before comparing, so 120 becomes 90, and if the angle is already 90 no event is
    /// raised and no repaint happens.
    /// </summary>
    private void SetAngleIntern(float angle)
    {
      if (angle < -90)
        angle = -90;
      if (angle > 90)
        angle = 90;

      if (!m_angle.Equals(angle))
      {
        m_angle = angle;
        var e = new AngleChangedEvent();
        e.Type = AngleChangedType.Changed;
        OnAngleChanged(e);
        Invalidate();
      }
    }

    /// <summary>
    /// Y is negated because screen Y grows downward, so a point 10 right of and 10 above the centre
    /// gives atan2(10, 10) = 45 degrees. Snapping rounds to the nearest 5, so 47 becomes 45;
    /// Math.Round rounds halves to even, so 12.5 becomes 10. Points left of centre pin to +90 above
    /// and -90 below. DrawDial maps back with (angle - Rotation) * Direction.
    /// </summary>
    private void UpdateAngle(PointF point, bool snap)
    {
      var center = DialRect().Center;
      var xy = new SizeF(point - center);
      var a = (float)RadiansToDegrees(Math.Atan2(-xy.Height, xy.Width));

      if (snap)
        a = 5 * (int)Math.Round(a / 5.0);

      if (point.X < center.X)
      {
        if (point.Y < center.Y)
          a = 90;
        else
          a = -90;
      }
    
      // Direction and Rotation are virtual hooks that let a derived dial mirror or offset the
      // mapping.
      SetAngleIntern(a * Direction + Rotation);
    }

    public event EventHandler<AngleChangedEvent> AngleChanged;
    protected virtual void OnAngleChanged(AngleChangedEvent e)
    {
      AngleChanged?.Invoke(this, e);
    }

    public virtual float Rotation
    {
      get { return 0; }
    }
    public virtual float Direction
    {
      get { return 1; }
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      DrawDial(e.Graphics);
    }

    /// <summary>
    /// Gets the color of the sun.
    /// </summary>
    /// <returns>A Rhino Color4f</returns>
    private Color4f SunColor()
    {
      var sys_col = Sun.ColorFromAltitude(Angle);
      return new Color4f(sys_col);
    }

    /// <summary>
    /// Reserves room for the labels, using twice the "0°" width plus 2 horizontally and the label
    /// heights plus 2 vertically, then squares and centres the dial so the arc stays circular. The
    /// arc starts at 90 degrees and sweeps -180, which draws the right half. Tick marks are one
    /// eighth of the width long.
    /// </summary>
    internal void DrawDial(Graphics g)
    {
      var font = m_font;
      var col = SystemColors.ControlText;
      if (!Enabled)
        col = Colors.Gray;

      // On Windows, Rhino's appearance paint colours replace the system colours.
      if (RunningOnWindows)
        col = ApplicationSettings.AppearanceSettings.GetPaintColor(PaintColor.TextEnabled).ToEto();
        

      SizeF size_high = g.MeasureString(font, "+90°");
      SizeF size_mid = g.MeasureString(font, "0°");
      SizeF size_low = g.MeasureString(font, "-90°");

      var label_col = SystemColors.ControlText;
      if (!Enabled)
        label_col = SystemColors.DisabledText;

      if (RunningOnWindows)
      {
        label_col = ApplicationSettings.AppearanceSettings.GetPaintColor(PaintColor.TextEnabled).ToEto();
        if (!Enabled)
          label_col = ApplicationSettings.AppearanceSettings.GetPaintColor(PaintColor.TextDisabled).ToEto();
      }

      var rect = new RectangleF(ClientSize);
      rect.Width -= (size_mid.Width * 2) + 2;
      rect.Height -= size_high.Height + size_low.Height + 2;
      // Need square rect to not get north and sun position later on
      if (rect.Height > rect.Width)
        rect.Height = rect.Width;
      if (rect.Width > rect.Height)
        rect.Width = rect.Height;
      rect.Location = new PointF((ClientSize.Width - rect.Width) / 2, (ClientSize.Height - rect.Height) / 2);

      var r1 = rect;
      r1.Inflate(0.5f, 0.5f);
      r1.Offset(0.5f, 0.5f);

      var pen = new Pen(label_col, 1);

      g.DrawArc(pen, rect, 90, -180);

      float q = rect.Size.Width / 8.0f;
      g.DrawLine(label_col, rect.Center.X - q, rect.Center.Y, rect.Center.X + q, rect.Center.Y);
      g.DrawLine(label_col, rect.Center.X, rect.Center.Y - q, rect.Center.X, rect.Center.Y + q);
      g.DrawLine(label_col, rect.Right, rect.Center.Y, rect.Right - q, rect.Center.Y);
      g.DrawLine(label_col, rect.Center.X, rect.Top, rect.Center.X, rect.Top + q);
      g.DrawLine(label_col, rect.Center.X, rect.Bottom, rect.Center.X, rect.Bottom - q);
      // A disabled dial stops here, after the arc and ticks.
      if (!Enabled)
        return;

      g.DrawText(font, col, rect.Right + 2, rect.Center.Y - (size_mid.Height / 2), "0°");
      g.DrawText(font, col, rect.Center.X - size_high.Width / 2.0f, rect.Top - size_high.Height, "+90°");
      g.DrawText(font, col, rect.Center.X - size_low.Width / 2.0f, rect.Bottom + 2, "-90°");

      // The hand ends on the arc at centre + radius * (cos, -sin) of the display angle, and the
      // 8x8 sun is centred on that tip.
      float radius = rect.Width / 2;
      var rot_angle = DegreesToRadians((m_angle - Rotation) * Direction);
      var hx = rect.Center.X + (float)(Math.Cos(rot_angle) * radius);
      var hy = rect.Center.Y - (float)(Math.Sin(rot_angle) * radius);
      g.DrawLine(label_col, rect.Center.X, rect.Center.Y, hx, hy);

      // Sun
      var sx = rect.Center.X + (float)(Math.Cos(rot_angle) * radius);
      var sy = rect.Center.Y - (float)(Math.Sin(rot_angle) * radius);
      var sun_rect = new RectangleF(sx - 4, sy - 4, 8, 8);

      var col_sun = SunColor();
      g.FillEllipse(Color.FromArgb(col_sun.AsSystemColor().ToArgb()), sun_rect);
      g.DrawEllipse(Colors.Black, sun_rect);

      // Above the horizon, a half-transparent disc 2 pixels larger on each side is added as a
      // glow.
      if (m_angle > 0)
      {
        var co_sun = new Eto.Drawing.Color(col_sun.R, col_sun.G, col_sun.B, 0.5f);
        sun_rect.Inflate(2, 2);
        g.FillEllipse(co_sun, sun_rect);
      }
    }

    /// <summary>
    /// Fits the square to the full client size with no label margin, and is used for hit testing
    /// and for mouse-to-angle conversion.
    /// </summary>
    private RectangleF DialRect()
    {
      var rect = new RectangleF(ClientSize);
      if (rect.Height > rect.Width)
        rect.Height = rect.Width;
      if (rect.Width > rect.Height)
        rect.Width = rect.Height;
      rect.Location = new PointF((ClientSize.Width - rect.Width) / 2, (ClientSize.Height - rect.Height) / 2);
      return rect;
    }

    /// <summary>
    /// Accepts only points on or right of the centre line and strictly inside the circle.
    /// </summary>
    private bool HitTestDial(PointF point)
    {
      if (!Enabled)
        return false;

      var rect = DialRect();
      if (point.X < rect.Center.X)
        return false;

      var p = new SizeF(point - rect.Center);
      var r = rect.Width / 2.0f;
      return ((p.Width * p.Width) + (p.Height * p.Height)) < (r * r);
    }

    /// <summary>
    /// Dragging starts only after a press inside the dial and a move of at least 2 pixels. Snapping
    /// happens only when Shift is the sole modifier.
    /// </summary>
    protected override void OnMouseMove(MouseEventArgs e)
    {
      if (!m_manual_control)
        return;

      var drag_dist = m_pt_clicked.Distance(e.Location) >= 2;
      if ((m_mouse_is_down) && drag_dist)
      {
        UpdateAngle(e.Location, e.Modifiers == Keys.Shift);
        bDragging = true;
      }
    }

    /// <summary>
    /// A press outside the dial starts nothing. If an earlier edit is still open, for example while
    /// the click timer is pending, it is ended before the new EditBegin.
    /// </summary>
    protected override void OnMouseDown(MouseEventArgs e)
    {
      bDragging = false;

      if (!m_manual_control)
        return;

      if (HitTestDial(e.Location))
      {
        if (m_on_begin_changed_called)
        {
          m_on_begin_changed_called = false;
          var e2 = new AngleChangedEvent();
          e2.Type = AngleChangedType.EditEnd;
          OnAngleChanged(e2);
        }
        m_on_begin_changed_called = true;
        var e1 = new AngleChangedEvent();
        e1.Type = AngleChangedType.EditBegin;
        OnAngleChanged(e1);
        m_pt_clicked = e.Location;
        m_mouse_is_down = true;
      }
    }

    /// <summary>
    /// After a drag, the release point sets the final angle and ends the edit. Without a drag, the
    /// timer defers the click so that a double click can cancel it.
    /// </summary>
    protected override void OnMouseUp(MouseEventArgs e)
    {
      if (!m_manual_control)
        return;

      if (m_mouse_is_down)
      {
        m_mouse_is_down = false;
        m_pt_clicked = e.Location;

        if (bDragging)
        {
          if (_bDoubleClick)
          {
            _bDoubleClick = false;
            return;
          }

          UpdateAngle(m_pt_clicked, Keyboard.Modifiers == Keys.Shift);
          if (m_on_begin_changed_called)
          {
            m_on_begin_changed_called = false;
            var e1 = new AngleChangedEvent();
            e1.Type = AngleChangedType.EditEnd;
            OnAngleChanged(e1);
          }
        }
        else
          m_timer.Start();
      }
    }

    protected override void OnMouseLeave(MouseEventArgs e)
    {
      base.OnMouseLeave(e);
    }

    /// <summary>
    /// A key press while a click is pending applies that click at once instead of waiting for the
    /// timer.
    /// </summary>
    protected override void OnKeyDown(KeyEventArgs e)
    {
      if (m_timer.Started)
      {
        m_timer.Stop();
        OnTimer(this, e);
      }
      base.OnKeyDown(e);
    }

    /// <summary>
    /// Stopped first so each click is applied at most once.
    /// </summary>
    private void OnTimer(object sender, EventArgs e)
    {
      m_timer.Stop();

      if (_bDoubleClick)
      {
        _bDoubleClick = false;
        return;
      }

      if (m_on_begin_changed_called)
      {
        UpdateAngle(m_pt_clicked, Keyboard.Modifiers == Keys.Shift);
        m_on_begin_changed_called = false;
        var e1 = new AngleChangedEvent();
        e1.Type = AngleChangedType.EditEnd;
        OnAngleChanged(e1);
      }
    }

    /// <summary>
    /// Does not check ManualControl, so the text box opens on any enabled dial. An edit is begun
    /// only if none is already open.
    /// </summary>
    protected override void OnMouseDoubleClick(MouseEventArgs e)
    {
      base.OnMouseDoubleClick(e);
      e.Handled = true;

      if (m_timer.Started)
        _bDoubleClick = true;

      if (!Enabled)
        return;

      if (!m_on_begin_changed_called)
      {
        m_on_begin_changed_called = true;
        var e2 = new AngleChangedEvent();
        e2.Type = AngleChangedType.EditBegin;
        OnAngleChanged(e2);
      }

      ShowTextEdit();
    }

    /// <summary>
    /// Places a 60x20 box owned by the parent window over the middle of the control in screen
    /// coordinates. It uses a 12-point font on macOS and 9-point elsewhere, and AnchoredPopup keeps
    /// it with the dial.
    /// </summary>
    private void ShowTextEdit()
    {
      int h = 20;
      int w = 60;

      m_text_box = new CustomTextEditBox((float)Angle, 1, m_precision, "°")
      {
        Owner = ParentWindow,
        ShowInTaskbar = false,
        Size = new Size(w, h)
      };

      int left = Width / 2 - w / 2;
      int top = Height / 2 - h / 2;
      m_text_box.Location = (Point)PointToScreen(new PointF(left, top));
      m_text_box.KeyDown += OnTextChanged;
      m_text_box.LostFocus += OnLostFocus;
      m_text_box.Closed += OnTextBoxClosed;
      m_text_box.Closing += OnTextBoxClosing;

      var _loc_font = SystemFonts.Default();
      if (RunningOnOSX){
        m_text_box.Font = new Font(_loc_font.Family, 12, _loc_font.FontStyle, _loc_font.FontDecoration);
      }
      else{
        m_text_box.Font = new Font(_loc_font.Family, 9, _loc_font.FontStyle, _loc_font.FontDecoration);
      }
      m_text_box.Show();
      AnchoredPopup.StayWithAnchor(m_text_box, this);
    }

    private void OnLostFocus(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Commits the typed value as the box closes; exceptions are swallowed so closing still
    /// proceeds.
    /// </summary>
    private void OnTextBoxClosing(object sender, EventArgs e)
    {
      try
      {
        GetTextBoxText();
      }
      catch (Exception)
      {
      }
    }

    private void OnTextBoxClosed(object sender, EventArgs e)
    {
      m_text_box = null;
    }

    /// <summary>
    /// Despite its name, this handles KeyDown and acts only on Enter.
    /// </summary>
    private void OnTextChanged(object sender, KeyEventArgs e)
    {
      if (e.Key == Keys.Enter) // Get enter pressed only
      {
        try
        {
          GetTextBoxText();
        }
        catch (Exception)
        {
          return;
        }
        finally
        {
          // The box value is set to the current angle after Enter, whether or not the commit succeeded.
          m_text_box.Value = Angle;
        }
      }
    }

    /// <summary>
    /// Nothing is committed while the box shows alternate text. Assigning Angle clamps the value,
    /// so a typed 100 becomes 90, and the edit is then ended.
    /// </summary>
    private void GetTextBoxText()
    {
      if (m_text_box.ShowAlternateText)
        return;

      var val = m_text_box.Value;
      Angle = val;

      if (m_on_begin_changed_called)
      {
        m_on_begin_changed_called = false;
        var e1 = new AngleChangedEvent();
        e1.Type = AngleChangedType.EditEnd;
        OnAngleChanged(e1);
      }
      m_mouse_is_down = false;

      Invalidate();
    }

    /// <summary>
    /// Converts with 180 degrees per pi radians, so 90 gives pi/2.
    /// </summary>
    private static double DegreesToRadians(float deg)
    {
      return deg * Math.PI / 180.0;
    }
    private static double RadiansToDegrees(double rad)
    {
      return rad / Math.PI * 180.0;
    }
  }
}
