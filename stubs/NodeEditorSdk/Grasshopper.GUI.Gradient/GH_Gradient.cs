// Stand-in for the node editor's colour gradient: grips (parameter, colour below, colour above) in the order
// of their parameters (grips at one parameter in the order added: a hard step), linear between them, clamped
// beyond the ends.
using System.Collections.Generic;
using System.Drawing;

namespace Grasshopper.GUI.Gradient
{
  public class GH_Gradient
  {
    readonly List<(double T, Color Left, Color Right)> m_grips = new List<(double T, Color Left, Color Right)>();

    public void AddGrip(double t, Color colour) => AddGrip(t, colour, colour);

    public void AddGrip(double t, Color colourLeft, Color colourRight) =>
      m_grips.Insert(m_grips.FindLastIndex(g => g.T <= t) + 1, (t, colourLeft, colourRight));

    public Color ColourAt(double t)
    {
      if (m_grips.Count == 0)
        return Color.Empty;
      if (t <= m_grips[0].T)
        return m_grips[0].Left;
      for (int i = 1; i < m_grips.Count; i++)
      {
        if (t > m_grips[i].T)
          continue;
        double f = (t - m_grips[i - 1].T) / (m_grips[i].T - m_grips[i - 1].T);
        Color a = m_grips[i - 1].Right, b = m_grips[i].Left;
        int Mix(int x, int y) => (int)System.Math.Round(x + (y - x) * f);
        return Color.FromArgb(Mix(a.A, b.A), Mix(a.R, b.R), Mix(a.G, b.G), Mix(a.B, b.B));
      }
      return m_grips[m_grips.Count - 1].Right;
    }
  }
}
