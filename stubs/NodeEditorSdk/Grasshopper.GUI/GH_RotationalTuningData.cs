// Stand-in for the node editor SDK's rotational tuning data: counts turns of the mouse around a pivot while dragging.
using System;
using System.Drawing;

namespace Grasshopper.GUI
{
  public class GH_RotationalTuningData<T>
  {
    double m_lastAngle, m_total;

    public GH_RotationalTuningData(T initialValue, PointF pivot, PointF location)
    {
      InitialValue = initialValue;
      Pivot = pivot;
      m_lastAngle = Angle(location);
    }

    public T InitialValue { get; }
    public PointF Pivot { get; set; }

    double Angle(PointF p) => Math.Atan2(p.Y - Pivot.Y, p.X - Pivot.X);

    public void AddFrame(PointF location)
    {
      double a = Angle(location);
      double d = a - m_lastAngle;
      if (d > Math.PI) d -= 2 * Math.PI;
      if (d < -Math.PI) d += 2 * Math.PI;
      m_total += d;
      m_lastAngle = a;
    }

    /// <summary>Turns made since the start (clockwise on screen is positive).</summary>
    public double TotalTurns() => m_total / (2 * Math.PI);
  }
}
