// Stand-in for the node editor SDK's animator: moves a value from start to end over a duration, by wall-clock time.
using System;

namespace Grasshopper.GUI
{
  public class GH_Animator<T>
  {
    public delegate T Interpolate(T a, T b, double t);

    readonly T m_start, m_end;
    readonly TimeSpan m_duration;
    readonly Interpolate m_interpolate;
    readonly DateTime m_started = DateTime.Now;

    public GH_Animator(T start, T end, TimeSpan duration, Interpolate interpolate)
    {
      m_start = start;
      m_end = end;
      m_duration = duration;
      m_interpolate = interpolate;
    }

    double Fraction => m_duration.Ticks <= 0 ? 1 : Math.Min(1, (DateTime.Now - m_started).Ticks / (double)m_duration.Ticks);

    public GH_AnimationPhase Phase => Fraction >= 1 ? GH_AnimationPhase.Stopped : GH_AnimationPhase.Running;

    public T CurrentValue() => m_interpolate(m_start, m_end, Fraction);
  }
}
