// Stand-in for the host SDK's number prompt: a number typed on the command line, within the limits set.
using System.Globalization;

namespace Rhino.Input.Custom
{
  public class GetNumber : GetBaseClass
  {
    double m_lower = double.MinValue, m_upper = double.MaxValue;
    bool m_strictLower, m_strictUpper;

    public void SetLowerLimit(double lowerLimit, bool strictlyGreaterThan)
    {
      m_lower = lowerLimit;
      m_strictLower = strictlyGreaterThan;
    }

    public void SetUpperLimit(double upperLimit, bool strictlyLessThan)
    {
      m_upper = upperLimit;
      m_strictUpper = strictlyLessThan;
    }

    public GetResult Get()
    {
      while (true)
      {
        var rc = Ask(out var answer);
        if (rc != GetResult.NoResult)
          return rc;
        if (!double.TryParse(answer, NumberStyles.Float, CultureInfo.InvariantCulture, out var value))
          RhinoApp.WriteLine("Type a number.");
        else if (value < m_lower || (m_strictLower && value == m_lower) || value > m_upper || (m_strictUpper && value == m_upper))
          RhinoApp.WriteLine("The number is out of range.");
        else
        {
          NumberValue = value;
          return SetResult(GetResult.Number);
        }
      }
    }
  }
}
