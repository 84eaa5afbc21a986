// Stand-in for the host SDK's number command-line option, with optional limits.
using System.Globalization;

namespace Rhino.Input.Custom
{
  public class OptionDouble : System.IDisposable
  {
    /// <summary>The option holds nothing to free.</summary>
    public void Dispose() { }

    public OptionDouble(double initialValue) : this(initialValue, double.MinValue, double.MaxValue) { }

    public OptionDouble(double initialValue, double lowerLimit, double upperLimit)
    {
      CurrentValue = initialValue;
      // An unset limit is no limit.
      m_lower = lowerLimit == RhinoMath.UnsetValue ? double.MinValue : lowerLimit;
      m_upper = upperLimit == RhinoMath.UnsetValue ? double.MaxValue : upperLimit;
    }

    public OptionDouble(double initialValue, bool setLowerLimit, double limit) : this(initialValue, setLowerLimit ? limit : double.MinValue, setLowerLimit ? double.MaxValue : limit) { }

    readonly double m_lower, m_upper;

    public double CurrentValue { get; set; }

    /// <summary>Takes the value when it is a number within the limits.</summary>
    internal bool TrySet(string text)
    {
      if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var value) || value < m_lower || value > m_upper)
        return false;
      CurrentValue = value;
      return true;
    }

    public override string ToString() => CurrentValue.ToString(CultureInfo.InvariantCulture);
  }
}
