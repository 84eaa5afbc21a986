// Stand-in for the host SDK's whole-number prompt.
namespace Rhino.Input.Custom
{
  public class GetInteger : GetBaseClass
  {
    int m_number;
    int m_lower = int.MinValue, m_upper = int.MaxValue;

    public new int Number() => m_number;

    public void SetLowerLimit(int lowerLimit, bool strictlyGreaterThan) => m_lower = strictlyGreaterThan ? lowerLimit + 1 : lowerLimit;

    public void SetUpperLimit(int upperLimit, bool strictlyLessThan) => m_upper = strictlyLessThan ? upperLimit - 1 : upperLimit;

    bool m_hasDefault;

    /// <summary>An empty answer gives this number (shown after the prompt).</summary>
    public void SetDefaultInteger(int defaultValue)
    {
      m_number = defaultValue;
      m_hasDefault = true;
      SetCommandPromptDefault(defaultValue.ToString());
    }

    public GetResult Get()
    {
      while (true)
      {
        var rc = Ask(out var answer);
        if (m_hasDefault && answer?.Length == 0)
          return SetResult(GetResult.Number);
        if (rc != GetResult.NoResult)
          return rc;
        if (!int.TryParse(answer, out var number))
          RhinoApp.WriteLine("Type a whole number.");
        else if (number < m_lower || number > m_upper)
          RhinoApp.WriteLine("The number is out of range.");
        else
        {
          m_number = number;
          return SetResult(GetResult.Number);
        }
      }
    }
  }
}
