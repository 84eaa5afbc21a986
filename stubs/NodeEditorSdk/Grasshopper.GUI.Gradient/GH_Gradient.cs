// Stand-in for the node editor's colour gradient: grips (parameter, colour), linear between them, clamped beyond the ends.
using System.Collections.Generic;
using System.Drawing;

namespace Grasshopper.GUI.Gradient
{
  public class GH_Gradient
  {
    readonly SortedList<double, Color> m_grips = new SortedList<double, Color>();

    public void AddGrip(double t, Color colour) => m_grips[t] = colour;

    public Color ColourAt(double t)
    {
      if (m_grips.Count == 0)
        return Color.Empty;
      if (t <= m_grips.Keys[0])
        return m_grips.Values[0];
      for (int i = 1; i < m_grips.Count; i++)
      {
        if (t > m_grips.Keys[i])
          continue;
        double f = (t - m_grips.Keys[i - 1]) / (m_grips.Keys[i] - m_grips.Keys[i - 1]);
        Color a = m_grips.Values[i - 1], b = m_grips.Values[i];
        int Mix(int x, int y) => (int)System.Math.Round(x + (y - x) * f);
        return Color.FromArgb(Mix(a.A, b.A), Mix(a.R, b.R), Mix(a.G, b.G), Mix(a.B, b.B));
      }
      return m_grips.Values[m_grips.Count - 1];
    }
  }
}
