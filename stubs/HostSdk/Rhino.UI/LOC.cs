// Stand-in for the host SDK's localized command names: the host runs in English, so a name is its own translation.
namespace Rhino.UI
{
  public static class LOC
  {
    public static string COMMANDNAME(string english) => english;
  }
}
