// Stand-in for the host SDK's ContentManager: where the host keeps its language content (it runs in English).
namespace Rhino.ContentManager
{
  public static class ContentManager
  {
    public static class RhinoLanguage
    {
      /// <summary>The folder name of the host's language.</summary>
      public static string WinFolder => "en-us";
    }
  }
}
