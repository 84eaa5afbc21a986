// Stand-in for the host SDK's localized strings: the host runs in English, so a string is its own translation.
namespace Rhino.UI
{
  public static class LOC
  {
    public static string COMMANDNAME(string english) => english;

    public static string STR(string english) => english;

    public static LocalizeStringPair COMMANDOPTIONNAME(string english) => new LocalizeStringPair(english, english);

    public static LocalizeStringPair COMMANDOPTIONVALUE(string english) => new LocalizeStringPair(english, english);
  }
}
