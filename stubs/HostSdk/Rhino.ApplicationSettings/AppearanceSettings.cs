// Stand-in for the host SDK's appearance settings: the host runs in English (United States, LCID 1033).
namespace Rhino.ApplicationSettings
{
  public static class AppearanceSettings
  {
    public static int LanguageIdentifier => 1033;
  }
}
