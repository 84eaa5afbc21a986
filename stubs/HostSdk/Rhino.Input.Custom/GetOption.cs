// Stand-in for the host SDK's option-only prompt.
namespace Rhino.Input.Custom
{
  public class GetOption : GetBaseClass
  {
    public GetResult Get()
    {
      var rc = Ask(out _);
      // A word that is no option is not understood; the real prompt asks again.
      while (rc == GetResult.NoResult)
      {
        RhinoApp.WriteLine("Unknown command option.");
        rc = Ask(out _);
      }
      return rc;
    }
  }
}
