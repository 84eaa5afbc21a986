// Stand-in for the host SDK's whole-number command-line option, with optional limits.
namespace Rhino.Input.Custom
{
  public class OptionInteger
  {
    public OptionInteger(int initialValue) : this(initialValue, int.MinValue, int.MaxValue) { }

    public OptionInteger(int initialValue, bool setLowerLimit, int limit) : this(initialValue, setLowerLimit ? limit : int.MinValue, setLowerLimit ? int.MaxValue : limit) { }

    public OptionInteger(int initialValue, int lowerLimit, int upperLimit)
    {
      CurrentValue = initialValue;
      m_lower = lowerLimit;
      m_upper = upperLimit;
    }


    readonly int m_lower, m_upper;

    public int CurrentValue { get; set; }

    /// <summary>Takes the value when it is a whole number within the limits.</summary>
    internal bool TrySet(string text)
    {
      if (!int.TryParse(text, out var value) || value < m_lower || value > m_upper)
        return false;
      CurrentValue = value;
      return true;
    }

    public override string ToString() => CurrentValue.ToString();

    public void Dispose() { }
  }
}
