// Stand-in for the host SDK's option-only prompt (a number too, where numbers are accepted).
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
        // A word that is no option is not understood; the real prompt asks again.
        RhinoApp.WriteLine("Unknown command option.");
      }
    }

    public void AcceptString(bool arg0) { }
  }
}
