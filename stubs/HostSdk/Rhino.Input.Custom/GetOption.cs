// Stand-in for the host SDK's option-only prompt (a number or a word too, where they are accepted).
namespace Rhino.Input.Custom
{
  public class GetOption : GetBaseClass
  {
    public GetResult Get()
    {
      while (true)
      {
        var rc = Ask(out var answer);
        if (rc != GetResult.NoResult)
          return rc;
        if (TakeNumber(answer))
          return SetResult(GetResult.Number);
        if (StringAccepted)
          return SetResult(GetResult.String);
        // A word that is no option is not understood unless strings are accepted; the real prompt asks again.
        RhinoApp.WriteLine("Unknown command option.");
      }
    }
  }
}
