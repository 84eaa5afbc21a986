// Stand-in for the host SDK's ruler control: a value between its limits, with tick marks (drawn by nothing here).
using System;
using Eto.Forms;

namespace Rhino.UI.Controls
{
  public class Ruler : Drawable
  {
    int m_value;

    public int MinValue { get; set; }

    public int MaxValue { get; set; } = 100;

    public int TickFrequency { get; set; }

    /// <summary>The marked value, kept within the limits.</summary>
    public int Value
    {
      get => m_value;
      set
      {
        var clamped = Math.Max(MinValue, Math.Min(MaxValue, value));
        if (clamped == m_value)
          return;
        m_value = clamped;
        ValueChanged?.Invoke(this, EventArgs.Empty);
      }
    }

    public event EventHandler<EventArgs> ValueChanged;
  }
}
