// Stand-in for the host SDK's whole-number prompt.
namespace Rhino.Input.Custom
{
  public class GetInteger : GetBaseClass
  {
    int m_number;

    public int Number() => m_number;

    public GetResult Get()
    {
      while (true)
      {
        var rc = Ask(out var answer);
        if (rc != GetResult.NoResult)
          return rc;
        if (int.TryParse(answer, out m_number))
          return SetResult(GetResult.Number);
        RhinoApp.WriteLine("Type a whole number.");
      }
    }
  }
}
