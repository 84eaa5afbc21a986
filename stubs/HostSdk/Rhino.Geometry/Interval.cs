// Stand-in for the host SDK's interval value: a pair of numbers with its plain arithmetic.
using System;

namespace Rhino.Geometry
{
  public struct Interval
  {
    public double T0, T1;

    public Interval(double t0, double t1) { T0 = t0; T1 = t1; }

    public static Interval Unset => new Interval(RhinoMath.UnsetValue, RhinoMath.UnsetValue);

    public double this[int index]
    {
      get => index == 0 ? T0 : T1;
      set { if (index == 0) T0 = value; else T1 = value; }
    }

    public double Min => Math.Min(T0, T1);
    public double Max => Math.Max(T0, T1);
    public double Mid => 0.5 * (T0 + T1);
    public double Length => T1 - T0;
    public bool IsValid => RhinoMath.IsValidDouble(T0) && RhinoMath.IsValidDouble(T1);
    public bool IsIncreasing => T0 < T1;
    public bool IsDecreasing => T0 > T1;
    public bool IsSingleton => T0 == T1;

    /// <summary>The value at a normalized parameter (0 at T0, 1 at T1).</summary>
    public double ParameterAt(double normalizedParameter) => T0 + normalizedParameter * (T1 - T0);

    /// <summary>The normalized parameter of a value (0 at T0, 1 at T1).</summary>
    public double NormalizedParameterAt(double intervalParameter) => T1 == T0 ? 0 : (intervalParameter - T0) / (T1 - T0);

    public bool IncludesParameter(double t) => t >= Min && t <= Max;

    public void MakeIncreasing() { if (T0 > T1) { var t = T0; T0 = T1; T1 = t; } }

    public void Swap() { var t = T0; T0 = T1; T1 = t; }

    public static bool operator ==(Interval a, Interval b) => a.T0 == b.T0 && a.T1 == b.T1;
    public static bool operator !=(Interval a, Interval b) => !(a == b);

    public override bool Equals(object obj) => obj is Interval i && i == this;
    public override int GetHashCode() => T0.GetHashCode() ^ T1.GetHashCode() * 7;
    public override string ToString() => FormattableString.Invariant($"{T0},{T1}");
  }
}
