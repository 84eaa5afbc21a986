/*
 * Draws a round compass dial with N/E/S/W labels. A needle on the dial shows an azimuth, and a
 * sun-coloured marker sits closer to the centre as the altitude rises. When ManualControl is on,
 * pressing on the dial raises BeginDrag. Dragging sets Angle from the pointer, and Shift snaps it
 * to 5 degrees. The matching EndDrag comes from one of three places: mouse up after a drag, the
 * half-second timer after a plain click, or committing the floating number box that a double-click
 * opens. Every change to Angle goes through SetAngleIntern, which wraps the value into [0, 360)
 * and raises an Internal AngleChanged event. A right-click opens a dialog that sets the decimals
 * and step used by that number box.
 */
#pragma warning disable 1591

using System;
using System.ComponentModel;
using Rhino.ApplicationSettings;
using Rhino.Display;
using Rhino;
using Eto.Forms;
using Eto.Drawing;
using Rhino.Render;
using Rhino.Runtime;
using Rhino.UI;
using Rhino.UI.Controls;

namespace RDK.Controls
{
  using Sun = Rhino.Render.Sun;
  using ApplicationSettings = Rhino.ApplicationSettings;
  internal class AzimuthDial : Drawable
  {
    /// <summary>
    /// Number of decimals shown by the number box. It starts at 1, and the settings dialog can
    /// overwrite it.
    /// </summary>
    public int Decimals { get { return m_decimals; } set { m_decimals = value; } }
    int m_decimals = 1;

    /// <summary>
    /// Step handed to the number box and the settings dialog as their increment. Its backing field
    /// is not set in the constructor, so it starts at 0.
    /// </summary>
    public int Precision { get { return m_precision; } set { m_precision = value; } }

    PointF m_pt_clicked;
    bool m_mouse_is_down;
    /// <summary>
    /// Holds the altitude angle in degrees, not a scale. DecoratorRadiusScale turns it into a
    /// radius factor, and SunColor turns it into the marker colour.
    /// </summary>
    float m_radius_scale;
    bool m_manual_control;
    Font m_font;
    CustomTextEditBox m_text_box;
    /// <summary>
    /// Waits half a second after a click without a drag, so a following double-click can cancel the
    /// single-click handling.
    /// </summary>
    UITimer m_timer;
    int m_precision;
    bool bDisposed;
    /// <summary>
    /// Azimuth in degrees, kept in [0, 360) by SetAngleIntern.
    /// </summary>
    float m_angle;

    public AzimuthDial()
    {
      m_mouse_is_down = false;
      m_angle = 0;
      m_radius_scale = 0.0f;
      Cursor = new Cursor(CursorType.Pointer);
      m_font = SystemFonts.Default();

      m_timer = new UITimer();
      m_timer.Elapsed += OnTimer;
      // Eto's UITimer interval is in seconds, so this is 0.5 s.
      m_timer.Interval = 0.5;

      // Focus is allowed so that OnKeyDown receives keys and can flush a pending click.
      CanFocus = true;
    }

    /// <summary>
    /// The finalizer stops the timer and detaches its handler before the base cleanup.
    /// </summary>
    ~AzimuthDial()
    {
      DisposeTimer();
      Dispose(false);
    }

    private void DisposeTimer()
    {
      if(m_timer != null)
      {
        m_timer.Stop();
        m_timer.Elapsed -= OnTimer;
        m_timer.Dispose();
        m_timer = null;
      }
    }

    protected override void Dispose(bool disposing)
    {
      // The flag makes a second Dispose call return at once, so the timer is released only once.
      if (bDisposed) return;
      bDisposed = true;

      DisposeTimer();

      base.Dispose(disposing);
    }

    public Font Font { set { m_font = value; } }
    public override bool Enabled
    {
      set
      {
        if (base.Enabled == value) return;
        base.Enabled = value;
        Invalidate();
      }
    }

    public bool ManualControl
    {
      set
      {
        if (m_manual_control == value) return;
        m_manual_control = value;
        Invalidate();
      }
    }

    /// <summary>
    /// Stores the altitude and repaints, so the marker moves and changes colour.
    /// </summary>
    public void SetCoAngle(float fAngle)
    {
      m_radius_scale = fAngle;
      Invalidate();
    }

    /// <summary>
    /// The marker radius is the cosine of the altitude. At 0° it sits on the rim, at 60° at half
    /// the radius, and at 90° in the centre. Negative altitudes return -1, and so do altitudes
    /// above 90° because their cosine is negative; DrawDial then skips the marker.
    /// </summary>
    private float DecoratorRadiusScale()
    {
      if( m_radius_scale < 0 )
        return -1.0f;
      return (float)Math.Cos(DegreesToRadians(m_radius_scale));
    }

    public float AltitudeAngle
    {
      get { return m_radius_scale; }
      set { SetCoAngle(value); }
    }

    [DefaultValue(0.0f)]
    public float Angle
    {
      get { return m_angle; }
      set { SetAngleIntern(value); }
    }

    /// <summary>
    /// For example, -370 % 360 gives -10, and adding 360 gives 350. The event and the repaint
    /// happen only when the wrapped value differs from the stored one, so repeated equal values
    /// stay silent.
    /// </summary>
    void SetAngleIntern(float angle)
    {
      // The remainder brings the value within one turn first, so each loop runs at most once.
      angle %= 360;
      for (; angle < 0; angle += 360) ;
      for (; angle >= 360.0; angle -= 360) ;
      if (!m_angle.Equals(angle))
      {
        m_angle = angle;
        AngleChangedEvent e = new AngleChangedEvent();
        e.Type = AngleChangedType.Internal;
        OnAngleChanged(e);
        Invalidate();
      }
    }

    /// <summary>
    /// Y is negated because screen Y grows downward, so Atan2 gives counter-clockwise degrees with
    /// 0 pointing right. Snapping rounds to the nearest 5, so 47 becomes 45. Direction and Rotation
    /// then map this to the compass. A point straight above the centre gives 90 and maps to 90 * -1
    /// + 90 = 0, which is north. A point to the right gives 0 and maps to 90. A point to the left
    /// gives 180, maps to -90, and is wrapped to 270.
    /// </summary>
    void UpdateAngle(PointF point, bool snap)
    {
      PointF center = DialRect().Center;
      SizeF pt = new SizeF(point - center);
      float angle = (float)RadiansToDegrees(Math.Atan2(-pt.Height, pt.Width));
      if (snap)
        angle = 5.0f * (int)Math.Round(angle / 5.0);
      SetAngleIntern(angle * Direction + Rotation);
    }

    public event EventHandler<AngleChangedEvent> AngleChanged;
    protected virtual void OnAngleChanged(AngleChangedEvent e)
    {
      if (AngleChanged != null)
        AngleChanged(this, e);
    }

    /// <summary>
    /// Overridable mapping between screen angles and Angle. With the defaults 90 and -1, zero
    /// points up and values grow clockwise.
    /// </summary>
    public virtual float Rotation { get { return 90.0f; } }
    public virtual float Direction { get { return -1.0f; } }

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      DrawDial(e.Graphics);
    }

    /// <summary>
    /// Colour of the sun marker and of the light end of the fill, taken from the current altitude.
    /// </summary>
    Color4f SunColor()
    {
      var c = Sun.ColorFromAltitude(m_radius_scale);
      return new Color4f(c);
    }

    internal void DrawDial(Graphics g)
    {
      Font font = m_font;
      Color text_color = SystemColors.ControlText;
      if (!Enabled)
        text_color = Colors.Gray;
      if (HostUtils.RunningOnWindows)
        text_color = ApplicationSettings.AppearanceSettings.GetPaintColor(PaintColor.TextEnabled).ToEto();

      // Each compass letter is measured so the dial can leave room for it outside the circle.
      SizeF txt_size = g.MeasureString(font, "N");
      SizeF txt_size2 = g.MeasureString(font, "E");
      SizeF txt_size3 = g.MeasureString(font, "S");
      SizeF txt_size4 = g.MeasureString(font, "W");

      Color color_normal = SystemColors.ControlText;
      if (!Enabled)
        color_normal = SystemColors.DisabledText;
      if (HostUtils.RunningOnWindows)
      {
        color_normal = ApplicationSettings.AppearanceSettings.GetPaintColor(PaintColor.TextEnabled).ToEto();
        if (!Enabled)
          color_normal = ApplicationSettings.AppearanceSettings.GetPaintColor(PaintColor.TextDisabled).ToEto();
      }

      // The client area loses the E and W widths, the N and S heights and a 2 px gap, then shrinks
      // to a centred square on its shorter side. For example, a 120x100 client with 10 px wide E/W
      // and 14 px tall N/S letters gives 98x70, then a 70x70 square at (25, 15).
      RectangleF dial_rect = new RectangleF(ClientSize);
      dial_rect.Width -= txt_size2.Width + txt_size4.Width + 2;
      dial_rect.Height -= txt_size.Height + txt_size3.Height + 2;
      if (dial_rect.Height > dial_rect.Width)
        dial_rect.Height = dial_rect.Width;
      if (dial_rect.Width > dial_rect.Height)
        dial_rect.Width = dial_rect.Height;
      dial_rect.Location = new PointF((ClientSize.Width - dial_rect.Width) / 2, (ClientSize.Height - dial_rect.Height) / 2);
      RectangleF rectangle = dial_rect;
      // The fill rectangle is grown and shifted by half a pixel so it lines up with the 1 px
      // outline drawn on dial_rect.
      rectangle.Inflate(0.5f, 0.5f);
      rectangle.Offset(0.5f, 0.5f);

      Color4f colorSun = SunColor();
      Color4f colorGround = new Color4f(0.6666667f, 0.627451f, 0.54901963f, 1f);
      // The fill blends the sun colour with a fixed ground colour.
      Color4f colorLight = colorSun.BlendTo(0.3f, colorGround);
      Color4f colorDark = colorGround.BlendTo(0.8f, colorGround);
      Color from = Color.FromArgb(colorLight.AsSystemColor().ToArgb());
      Color to = Color.FromArgb(colorDark.AsSystemColor().ToArgb());
      // The gradient angle follows Angle, so the shading turns with the needle.
      float start = Angle + 90;

      LinearGradientBrush brush = new LinearGradientBrush(rectangle, from, to, start);
      brush.Wrap = GradientWrapMode.Reflect;

      g.FillEllipse(brush, rectangle);

      Pen pen = new Pen(color_normal, 1);
      g.DrawEllipse(pen, dial_rect);

      // The centre cross spans a quarter of the diameter, and each rim tick is an eighth of it.
      float tick_size = dial_rect.Size.Width / 8.0f;

      g.DrawLine(color_normal, dial_rect.Center.X - tick_size, dial_rect.Center.Y, dial_rect.Center.X + tick_size, dial_rect.Center.Y);
      g.DrawLine(color_normal, dial_rect.Center.X, dial_rect.Center.Y - tick_size, dial_rect.Center.X, dial_rect.Center.Y + tick_size);
      g.DrawLine(color_normal, dial_rect.Left, dial_rect.Center.Y, dial_rect.Left + tick_size, dial_rect.Center.Y);
      g.DrawLine(color_normal, dial_rect.Right, dial_rect.Center.Y, dial_rect.Right - tick_size, dial_rect.Center.Y);
      g.DrawLine(color_normal, dial_rect.Center.X, dial_rect.Top, dial_rect.Center.X, dial_rect.Top + tick_size);
      g.DrawLine(color_normal, dial_rect.Center.X, dial_rect.Bottom, dial_rect.Center.X, dial_rect.Bottom - tick_size);

      // A disabled dial shows only the circle and the ticks; the labels, needle and marker are
      // left out.
      if (!Enabled)
        return;

      g.DrawText(font, text_color, dial_rect.Right + 2, dial_rect.Center.Y - txt_size2.Height / 2, "E");
      g.DrawText(font, text_color, dial_rect.Center.X - txt_size.Width / 2, dial_rect.Top - txt_size.Height, "N");
      g.DrawText(font, text_color, dial_rect.Left - txt_size4.Width - 2,
      dial_rect.Center.Y - txt_size4.Height / 2, "W");
      g.DrawText(font, text_color, dial_rect.Center.X - txt_size3.Width / 2, dial_rect.Bottom + 2, "S");

      float radius = dial_rect.Width / 2.0f;
      // This inverts UpdateAngle's mapping. An Angle of 0 gives (0 - 90) * -1 = 90°, pointing up,
      // and an Angle of 90 gives 0°, pointing right.
      double theta = DegreesToRadians((m_angle - Rotation) * Direction);
      float x = dial_rect.Center.X + (float)(Math.Cos(theta) * radius);
      // Sine is subtracted because screen Y points down.
      float y = dial_rect.Center.Y - (float)(Math.Sin(theta) * radius);
      g.DrawLine(color_normal, dial_rect.Center.X, dial_rect.Center.Y, x, y);

      // A negative factor from DecoratorRadiusScale leaves r negative, so the marker is not drawn.
      float r = radius * DecoratorRadiusScale();
      if (r >= 0)
      {
        float x2 = dial_rect.Center.X + (float)(Math.Cos(theta) * r);
        float y2 = dial_rect.Center.Y - (float)(Math.Sin(theta) * r);
        // The marker is an 8x8 circle centred on the needle at distance r.
        RectangleF rect3 = new RectangleF(x2 - 4, y2 - 4, 8, 8);

        g.FillEllipse(Color.FromArgb(colorSun.AsSystemColor().ToArgb()), rect3);
        g.DrawEllipse(Colors.Black, rect3);

        // Only a positive altitude adds a half-transparent halo 2 px wider around the marker.
        if (m_radius_scale > 0)
        {
          var c = new Color(colorSun.R, colorSun.G, colorSun.B, 0.5f);
          rect3.Inflate(2, 2);
          g.FillEllipse(c, rect3);
        }
      }
    }

    /// <summary>
    /// Hit-test square. It skips the label margins, so it is larger than the drawn dial, but it
    /// shares the same centre, which keeps UpdateAngle's angles consistent with the drawing.
    /// </summary>
    RectangleF DialRect()
    {
      RectangleF dial_rect = new RectangleF(ClientSize);
      if (dial_rect.Height > dial_rect.Width)
        dial_rect.Height = dial_rect.Width;
      if (dial_rect.Width > dial_rect.Height)
        dial_rect.Width = dial_rect.Height;
      dial_rect.Location = new PointF((ClientSize.Width - dial_rect.Width) / 2, (ClientSize.Height - dial_rect.Height) / 2);
      return dial_rect;
    }

    /// <summary>
    /// A point hits only when strictly inside the circle; the squared distance is compared with the
    /// squared radius. A disabled control never hits.
    /// </summary>
    bool HitTestDial(PointF point)
    {
      if (!Enabled)
        return false;
      RectangleF dial_rect = DialRect();
      SizeF pt = new SizeF(point - dial_rect.Center);
      float radius = dial_rect.Width / 2.0f;
      return (pt.Width * pt.Width + pt.Height * pt.Height) < radius * radius;
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
      if (!m_manual_control)
        return;
      // Movement under 2 px from the press point is not treated as a drag.
      bool did_drag = m_pt_clicked.Distance(e.Location) >= 2;
      if (m_mouse_is_down && did_drag)
      {
        // Snapping needs Shift with no other modifier. Setting bDragging makes mouse up commit the
        // angle instead of starting the click timer.
        UpdateAngle(e.Location, e.Modifiers == Keys.Shift);
        bDragging = true;
      }
    }
    protected override void OnMouseDown(MouseEventArgs e)
    {
      // Cleared on every press, even when manual control is off.
      bDragging = false;
      if (!m_manual_control)
        return;
      if (HitTestDial(e.Location))
      {
        // A right-click on the dial opens the settings and starts no drag, so no BeginDrag is
        // raised.
        if (e.Buttons == MouseButtons.Alternate)
        {
          // For now, only change these if we're right-clicking
          ShowSettingsDialog();
          return;
        }

        m_pt_clicked = e.Location;
        m_mouse_is_down = true;
        // If an earlier BeginDrag is still open, for example while the click timer is pending, it
        // is closed with EndDrag first so the events stay paired.
        if (m_on_begin_changed_called)
        {
          m_on_begin_changed_called = false;
          AngleChangedEvent angle_changed = new AngleChangedEvent();
          angle_changed.Type = AngleChangedType.EndDrag;
          OnAngleChanged(angle_changed);
        }
        m_on_begin_changed_called = true;
        AngleChangedEvent e2 = new AngleChangedEvent();
        e2.Type = AngleChangedType.BeginDrag;
        OnAngleChanged(e2);
      }
    }
    /// <summary>
    /// True between a BeginDrag and its EndDrag. Mouse up, OnTimer and GetTextBoxText each clear it
    /// when they raise EndDrag.
    /// </summary>
    bool m_on_begin_changed_called;
    protected override void OnMouseUp(MouseEventArgs e)
    {
      if (!m_manual_control)
        return;
      if (m_mouse_is_down)
      {
        m_mouse_is_down = false;
        // The release point is kept for the final angle update, whether that happens here or later
        // in OnTimer.
        m_pt_clicked = e.Location;

        if (bDragging)
        {
          // If this is a double-click, we don't want to fire an off a bunch of events.
          // Because this event always occurs before the double-click, we'll fix things up in
          // the double-click handler.

          if (_bDoubleClick)
          {
            _bDoubleClick = false;
            return;
          }

          // The final angle uses the release point and the keyboard's current modifiers.
          UpdateAngle(m_pt_clicked, Keyboard.Modifiers == Keys.Shift);
          if (m_on_begin_changed_called)
          {
            m_on_begin_changed_called = false;
            AngleChangedEvent angle_changed = new AngleChangedEvent();
            angle_changed.Type = AngleChangedType.EndDrag;
            OnAngleChanged(angle_changed);
          }
        }              // Start a timer, waiting for a double-click.
        else
          m_timer.Start();
      }
    }

    protected override void OnMouseLeave(MouseEventArgs e)
    {
      base.OnMouseLeave(e);
    }

    /// <summary>
    /// A pending single click is resolved at once, so its angle and EndDrag come before the key is
    /// handled.
    /// </summary>
    protected override void OnKeyDown(KeyEventArgs e)
    {
      // Stop the timer and fire a single-click if that's what we get
      if (m_timer.Started)
      {
        m_timer.Stop();
        OnTimer(this, e);
      }

      // This control should not have a keyboard focus. However, if it somehow gets it, keys
      // should revert back to the main Rhino window, except for a few key combinations.
      bool fSetFocus = true;
      // Space alone or with Shift keeps focus, as does any key with exactly Shift. Every other key
      // sends focus back to the main window.
      if (e.Key == Keys.Space)
        if (e.Modifiers == Keys.None || e.Modifiers == Keys.Shift)
          fSetFocus = false;
      if (e.Modifiers == Keys.Shift)
        fSetFocus = false;
      if (fSetFocus)
        RhinoApp.SetFocusToMainWindow();

      base.OnKeyDown(e);
    }

    /// <summary>
    /// Runs after 0.5 s with no double-click. It applies the clicked point as the angle and closes
    /// the open drag. If a double-click was flagged, it only clears the flag and leaves the
    /// BeginDrag open for the number box to close.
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
        AngleChangedEvent angle_changed = new AngleChangedEvent();
        angle_changed.Type = AngleChangedType.EndDrag;
        OnAngleChanged(angle_changed);
      }
    }

    /// <summary>
    /// Set when a double-click arrives while the timer is pending; the mouse up handler or OnTimer
    /// clears it and skips its usual handling.
    /// </summary>
    bool _bDoubleClick = false;
    protected override void OnMouseDoubleClick(MouseEventArgs e)
    {
      base.OnMouseDoubleClick(e);
      e.Handled = true;
      if (m_timer.Started)       // Our timer is waiting to see if we got a double-click
        _bDoubleClick = true;
      if (!Enabled)
        return;
      // Usually mouse down has already raised BeginDrag. This adds one only when none is open, so
      // that committing the box has a drag to end.
      if (!m_on_begin_changed_called)
      {
        m_on_begin_changed_called = true;
        AngleChangedEvent angle_changed = new AngleChangedEvent();
        angle_changed.Type = AngleChangedType.BeginDrag;
        OnAngleChanged(angle_changed);
      }
      ShowTextEdit();
    }

    private void ShowSettingsDialog()
    {
      // The dialog opens at the control's bottom-left corner, in screen coordinates. Its values
      // are stored only when ShowModal returns true.
      RotationDialSettingsDialog ds = new RotationDialSettingsDialog(m_decimals, m_precision);

      int x = 0;
      int y = Height;
      ds.Location = (Point)PointToScreen(new PointF(x, y));
      bool rc = ds.ShowModal(RhinoEtoApp.MainWindow);

      if (rc)
      {
        m_precision = ds.Increment;
        m_decimals = ds.Decimals;
      }
    }

    private void ShowTextEdit()
    {
      // A 60x20 popup centred on the control, placed in screen coordinates.
      int height = 20;
      int width = 60;
      // The box starts at the current Angle and uses the current decimals and step, with a degree
      // sign after the number.
      m_text_box = new CustomTextEditBox((float)Angle, m_decimals, m_precision, "\u00B0");
      m_text_box.Owner = ParentWindow;
      m_text_box.ShowInTaskbar = false;
      m_text_box.Size = new Size(width, height);
      int x = Width / 2 - width / 2;
      int y = Height / 2 - height / 2;
      m_text_box.Location = (Point)PointToScreen(new PointF(x, y));
      // Enter or Escape in the box commits through OnTextChanged, and closing the box commits
      // through OnTextBoxClosing.
      m_text_box.KeyDown += OnTextChanged;
      m_text_box.LostFocus += OnLostFocus;
      m_text_box.Closed += OnTextBoxClosed;
      m_text_box.Closing += OnTextBoxClosing;

      Font sys_font = SystemFonts.Default();
      if (HostUtils.RunningOnOSX)
        m_text_box.Font = new Font(sys_font.Family, 12, sys_font.FontStyle, sys_font.FontDecoration);
      else
        m_text_box.Font = new Font(sys_font.Family, 9, sys_font.FontStyle, sys_font.FontDecoration);

      m_text_box.Show();
      // Keeps the popup positioned with this control.
      AnchoredPopup.StayWithAnchor(m_text_box, this);
    }

    private void OnLostFocus(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Closing commits the typed value; any exception is ignored so the box still closes.
    /// </summary>
    private void OnTextBoxClosing(object sender, EventArgs e)
    {
      try
      {
        GetTextBoxText();
      }
      catch
      {
      }
    }

    /// <summary>
    /// Drops the reference once the box is gone.
    /// </summary>
    private void OnTextBoxClosed(object sender, EventArgs e)
    {
      m_text_box = null;
    }

    private void OnTextChanged(object sender, KeyEventArgs e)
    {
      // Escape or Enter commit the typed value. Exceptions while committing are swallowed so
      // the box can still reset.
      if (e.Key == Keys.Escape || e.Key == Keys.Enter)
      {
        try
        {
          GetTextBoxText();
          return;
        }
        catch
        {
          return;
        }
        finally
        {
          //Rhino: 114253 These settings are in a finally block so the control reset happens after we have acted on the
          //user entry.
          // Workaround for Rhino: 89717 Sometimes Rhino/Eto is losing track of the number box above the slider after the box loses focus.
          //When the box reappears, the box content is what was left around and not the actual box value.
          m_text_box.Value = Angle;  //This is the workaround...
        }
      }
    }

    /// <summary>
    /// Nothing is committed while the box shows its alternate text. Otherwise, assigning Angle
    /// wraps the value and raises Internal. EndDrag then closes the BeginDrag opened by the press
    /// or the double-click.
    /// </summary>
    void GetTextBoxText()
    {
      if (m_text_box.ShowAlternateText)
        return;
      float value = m_text_box.Value;
      Angle = value;

      if (m_on_begin_changed_called)
      {
        m_on_begin_changed_called = false;
        AngleChangedEvent angle_changed = new AngleChangedEvent();
        angle_changed.Type = AngleChangedType.EndDrag;
        OnAngleChanged(angle_changed);
      }
      m_mouse_is_down = false;
      Invalidate();
    }

    bool bDragging;

    /// <summary>
    /// For example, 180 degrees gives π.
    /// </summary>
    static double DegreesToRadians(float deg)
    {
      return deg * Math.PI / 180.0;
    }

    static double RadiansToDegrees(double rad)
    {
      return rad / Math.PI * 180.0;
    }
  }
}
