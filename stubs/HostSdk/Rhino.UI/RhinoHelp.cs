// Stand-in for the host SDK's help viewer: there is no help browser here, so the topic is named on the command line.
namespace Rhino.UI
{
  public static class RhinoHelp
  {
    public static bool Show(string helpUrl)
    {
      RhinoApp.WriteLine("Help: " + helpUrl);
      return true;
    }
  }
}
