/*
 * A base class for small square owner-drawn buttons: subclasses implement Draw, which OnPaint
 * calls with the paint surface, and they share the hover flag and the helper routines here. Mouse
 * enter sets the hover flag and mouse leave clears it. Enabling, hovering and, on Windows,
 * application settings changes all invalidate the control, so the next paint picks up new colors.
 * GetStandardColors supplies background and line colors that depend on platform and state;
 * DrawBody uses them to fill a rounded rectangle built by MakeRoundedRect. DrawCloseImage paints a
 * crossed square, and two blend helpers derive lighter or faded shades.
 */
using System;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.ApplicationSettings;
using Rhino.Runtime;
using Rhino.UI;
using RDK.Utilities;

namespace RDK.Controls
{
public abstract class DrawableCtrl : Drawable
{
  /// <summary>
  /// Set between mouse enter and mouse leave; every color choice reads it, so hover drawing follows
  /// the pointer.
  /// </summary>
  protected bool m_MouseOver;

  protected abstract void Draw(Graphics g);

  /// <summary>
  /// Default size is 20x20; the drawing helpers scale from ClientSize.
  /// </summary>
  public DrawableCtrl()
  {
    Width = 20;
    Height = 20;
  }

  protected override void OnEnabledChanged(EventArgs e)
  {
    base.OnEnabledChanged(e);

    Invalidate();
  }

  protected override void OnMouseEnter(MouseEventArgs e)
  {
    base.OnMouseEnter(e);
    m_MouseOver = true;
    Invalidate();
  }

  protected override void OnMouseLeave(MouseEventArgs e)
  {
    base.OnMouseLeave(e);
    m_MouseOver = false;
    Invalidate();
  }

  protected override void OnLoadComplete(EventArgs e)
  {
    base.OnLoadComplete(e);
    // Subscribes only on Windows, where colors come from application paint settings; OnUnLoad
    // removes the handler under the same test, so subscription stays balanced.
    if (HostUtils.RunningOnWindows)
    {
      RhinoApp.AppSettingsChanged += OnAppSettingsChanged;
    }
  }

  protected override void OnUnLoad(EventArgs e)
  {
    base.OnUnLoad(e);
    if (HostUtils.RunningOnWindows)
    {
      RhinoApp.AppSettingsChanged -= OnAppSettingsChanged;
    }
  }

  private void OnAppSettingsChanged(object sender, EventArgs e)
  {
    Invalidate();
  }

  protected override void OnPaint(PaintEventArgs e)
  {
    base.OnPaint(e);
    Draw(e.Graphics);
  }

  protected void DrawCloseImage(Graphics g)
  {
    Color colForeGround, colBack;
    GetStandardColors(out colBack, out colForeGround);

    // The client rectangle inset one pixel on each side; for example, 20x20 becomes 18x18 at
    // (1,1).
    var fillSquare = new RectangleF(ClientSize);
    fillSquare.Inflate(-1, -1);

    var foreColor = SystemColors.ControlBackground;
    if (m_MouseOver)
      foreColor = SystemColors.Highlight;

    // On Windows the theme paint color replaces the system color, and hovering uses the hot
    // background.
    if (HostUtils.RunningOnWindows)
    {
      foreColor = AppearanceSettings.GetPaintColor(PaintColor.CommandButtonHot).ToEto();
      if (m_MouseOver)
        foreColor = RdkUtilities.HotBackgroundColor_MacWin();
    }

    g.FillRectangle(foreColor, fillSquare);

    // Only the top, right and bottom edges are stroked, with the line color blended 80% toward the
    // edit background.
    var pen = new Pen(ChangeColorStrength(colForeGround, 0.8f), 1.0f);
    var p0 = new PointF(fillSquare.Left, fillSquare.Top);
    var p1 = new PointF(fillSquare.Right, fillSquare.Top);
    g.DrawLine(pen, p0, p1);
    p0 = new PointF(fillSquare.Right, fillSquare.Top);
    p1 = new PointF(fillSquare.Right, fillSquare.Bottom);
    g.DrawLine(pen, p0, p1);
    p0 = new PointF(fillSquare.Right, fillSquare.Bottom);
    p1 = new PointF(fillSquare.Left, fillSquare.Bottom);
    g.DrawLine(pen, p0, p1);

    // Draw the cross (in a smaller rect than the background)
    var inflationPercentage = fillSquare.Width * 0.35f;
    fillSquare.Inflate(-inflationPercentage, -inflationPercentage);

    var halfLength = Math.Min(fillSquare.Width, fillSquare.Height) * 0.5f;
    var corssRect = new RectangleF
    {
      Left = fillSquare.Center.X - halfLength,
      Right = fillSquare.Center.X + halfLength,
      Top = fillSquare.Center.Y - halfLength,
      Bottom = fillSquare.Center.Y + halfLength,
    };

    pen = new Pen(colForeGround, 2.0f);
    p0 = new PointF(corssRect.Left, corssRect.Top);
    p1 = new PointF(corssRect.Right, corssRect.Bottom);
    g.DrawLine(pen, p0, p1);
    p0 = new PointF(corssRect.Right, corssRect.Top);
    p1 = new PointF(corssRect.Left, corssRect.Bottom);
    g.DrawLine(pen, p0, p1);
  }

  /// <summary>
  /// Works in 0-255 byte channels and keeps alpha. Negative factors darken by scaling with 1+factor
  /// (-0.25 keeps 75%). Other factors move toward white; for example, red 100 at 0.5 gives 177.5,
  /// which is truncated to 177.
  /// </summary>
  protected static Color ChangeColorStrength_Legacy(Color color, float factor)
  {
    float r = color.Rb;
    float g = color.Gb;
    float b = color.Bb;

    if (factor < 0.0f)
    {
      factor = 1.0f + factor;

      r *= factor;
      g *= factor;
      b *= factor;
    }
    else
    {
      r = ((255 - r) * factor) + r;
      g = ((255 - g) * factor) + g;
      b = ((255 - b) * factor) + b;
    }

    return Color.FromArgb((int)r, (int)g, (int)b, color.Ab);
  }

  /// <summary>
  /// A linear blend in 0-1 channels from color toward the edit background: factor 0 returns color
  /// and 1 returns the background, while 0.8 maps a red of 0 against a background red of 1 to 0.8.
  /// Alpha is forced to opaque.
  /// </summary>
  protected static Color ChangeColorStrength(Color color, float factor)
  {
    Color bg = new Color();

    bg = RdkUtilities.EditBackgroundColor_MacWin();

    // Lerp from base color to background color by 'factor' amount.

    float R = color.R + factor * (bg.R - color.R);
    float G = color.G + factor * (bg.G - color.G);
    float B = color.B + factor * (bg.B - color.B);

    return new Color(R, G, B, 1.0f);
  }

  /// <summary>
  /// Traces four quarter arcs of size 2*radius clockwise from the top-left corner, each flush in
  /// its corner, then closes the figure so straight edges join them. Example: 20x20 bounds at the
  /// origin with radius 4 put 8x8 arc boxes at (0,0), (12,0), (12,12) and (0,12). Radius 0 returns
  /// a plain rectangle.
  /// </summary>
  protected static GraphicsPath MakeRoundedRect(RectangleF bounds, int radius)
  {
    var path = new GraphicsPath();

    int diameter = radius * 2;
    var size = new Size(diameter, diameter);
    var arc = new RectangleF(bounds.Location, size);

    if (radius == 0)
    {
      path.AddRectangle(bounds);
      return path;
    }

    // Top left
    path.AddArc(arc, 180, 90);
    // Top right
    arc.X = bounds.Right - diameter;
    path.AddArc(arc, 270, 90);
    // Bottom right
    arc.Y = bounds.Bottom - diameter;
    path.AddArc(arc, 0, 90);
    // Bottom left
    arc.X = bounds.Left;
    path.AddArc(arc, 90, 90);

    path.CloseFigure();

    return path;
  }

  /// <summary>
  /// First picks the disabled-state colors for the platform; only when Enabled are they overridden
  /// for the normal or hover state, so a disabled control keeps the first pair. On macOS the line
  /// is lightened by 0.65, and the resting background is lightened by 0.2 in dark mode or by 0.95
  /// otherwise.
  /// </summary>
  protected void GetStandardColors(out Color colBack, out Color colLine)
  {
    if (HostUtils.RunningOnOSX)
    {
      colLine = SystemColors.DisabledText;
      colBack = SystemColors.ControlBackground;
    }
    else
    {
      colLine = AppearanceSettings.GetPaintColor(PaintColor.CommandButtonOutline).ToEto();
      colBack = AppearanceSettings.GetPaintColor(PaintColor.DockBarOutlineLeft).ToEto();
    }

    if (Enabled)
    {
      if (!m_MouseOver)
      {
        if (HostUtils.RunningOnOSX)
        {
          colLine = SystemColors.ControlText;
          var factor = HostUtils.RunningInDarkMode ? 0.2f : 0.95f;
          colBack = ChangeColorStrength_Legacy(SystemColors.ControlBackground, factor);
        }
        else if (HostUtils.RunningOnWindows)
        {
          colLine = AppearanceSettings.GetPaintColor(PaintColor.CommandButtonOutline).ToEto();
        }

        if (HostUtils.RunningOnOSX)
          colLine = ChangeColorStrength_Legacy(colLine, 0.65f);
      }
      else
      {
        colBack = SystemColors.Highlight;

        if (HostUtils.RunningOnOSX)
        {
          colLine = ChangeColorStrength_Legacy(SystemColors.ControlText, 0.65f);
        }
        else if (HostUtils.RunningOnWindows)
        {
          colBack = RdkUtilities.HotBackgroundColor_MacWin();
          colLine = AppearanceSettings.GetPaintColor(PaintColor.CommandButtonOutline).ToEto();
        }
      }
    }
  }

  /// <summary>
  /// The path is disposed after use. The optional border blends the outline 60% toward the edit
  /// background; on macOS it lightens the outline by 0.7 instead.
  /// </summary>
  protected void DrawBody(Graphics g, RectangleF rect, Color colBack, Color colOutline, int radius,
    bool border = false)
  {
    using (var backRect = MakeRoundedRect(rect, radius))
    {
      g.FillPath(colBack, backRect);

      if (border)
      {
        var backPen = ChangeColorStrength(colOutline, 0.6f);
        if (HostUtils.RunningOnOSX)
          backPen = ChangeColorStrength_Legacy(colOutline, 0.7f);
        g.DrawPath(backPen, backRect);
      }
    }
  }
}
}
