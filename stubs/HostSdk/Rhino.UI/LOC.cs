// Stand-in for the host SDK's localization shorthand: the host runs in English.
namespace Rhino.UI
{
  public static class LOC
  {
    public static string COMMANDNAME(string english) => english;
  }
}
