// Stand-in for the host SDK's north dial: the angle (degrees) north points at, changed by code or a drag; it draws
// nothing here.
using System;
using Eto.Forms;

namespace Rhino.UI.Controls
{
  public class NorthDial : Drawable
  {
    double m_angle;

    public double Angle
    {
      get => m_angle;
      set
      {
        if (value == m_angle)
          return;
        m_angle = value;
        AngleChanged?.Invoke(this, new AngleChangedEvent { Type = AngleChangedType.Changed });
      }
    }

    public event EventHandler<AngleChangedEvent> AngleChanged;

    /// <summary>The font of the dial's labels.</summary>
    public Eto.Drawing.Font Font { get; set; }

    public bool ReserveLabelSpaceOnBothSides { get; set; }
  }
}
